using System;
using System.Reflection;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.IO.Compression;

using FileParser;

namespace Vehicle_Trunks
{
    class Program
    {
        public static ReadFile CoreData;
        /// <summary>
        /// Steam and Epic share this path, so choices 2 and 3 target the same folder.
        /// </summary>
        public static string SteamDir = $"{Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)}\\StateOfDecay2\\Saved\\";
        public static string EpicDir = $"{Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)}\\StateOfDecay2\\Saved\\";
        public static string WindowsDir = $"{Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)}\\Packages\\Microsoft.Dayton_8wekyb3d8bbwe\\LocalCache\\Local\\StateOfDecay2\\Saved\\";
        public static string trunkSpace;
        public static string DirChoice;

        public static bool overwrite = false;
        static void Main(string[] args)
        {
            // Runs first so the resolver is registered before any FileParser type has to be
            // loaded.
            EmbeddedLibsResolver.Init();

            Console.WriteLine("Which Version of the game are you modding? (Type Number)\n\t1. Windows\n\t2. Steam\n\t3. Epic\n");
            Console.Write("--> ");
            string readline;
            while (true)
            {
                readline = Console.ReadLine();
                switch (readline)
                {
                    case "1":
                        DirChoice = WindowsDir;
                        break;
                    case "2":
                        DirChoice = SteamDir;
                        break;
                    case "3":
                        DirChoice = EpicDir;
                        break;
                    default:
                        Console.Write("--> ");
                        continue;
                }
                break;
            }
            Console.WriteLine("Do you wish to install the mod or delete the installed files? (Type Number)\n\t1. Install\n\t2. Remove");
            Console.Write("--> ");
            while (true)
            {
                readline = Console.ReadLine();
                if (readline == "1")
                    break;
                else if (readline == "2")
                {
                    // Exit ends the process here, so the install steps below never run after a
                    // removal.
                    Uninstall("OriginalAssets");
                    Console.WriteLine("Mod removed. Quitting application.");
                    Console.ReadKey();
                    Environment.Exit(0);
                }
                else
                    Console.Write("--> ");
            }
            Console.WriteLine("How many slots would you like in your car trunks?");
            Console.Write("--> ");
            trunkSpace = Console.ReadLine();
            try
            {
                // Input starting with '*' multiplies each trunk's existing size, and anything else
                // replaces it. The parse only validates; its result is discarded. Empty input
                // makes trunkSpace[0] throw, so it lands in the catch and quits too.
                if (trunkSpace[0] == '*')
                    Convert.ToInt32(trunkSpace.Substring(1));
                else
                    Convert.ToInt32(trunkSpace);
            }
            catch
            {
                Console.WriteLine("That is not a number. Quitting application.");
                Console.ReadKey();
                Environment.Exit(0);
            }

            cycleFiles("OriginalAssets");
            Console.WriteLine("The Vehicle Trunk storage mod has now been moved to the correct directory. Press any key to exit");
            Console.ReadKey();
        }

        static void Debug<T>(T word)
        {
            Console.WriteLine(Convert.ToString(word));
            Console.ReadKey();
        }

        static void cycleFiles(string dir)
        {
            string origin = DirChoice + "Cooked\\WindowsNoEditor\\StateOfDecay2\\Content\\Art\\Driveables\\";

            string[] PathArray = Directory.GetDirectories(dir);
            string[] FileArray = Directory.GetFiles(dir).Where(x => x.ToLower().EndsWith(".uasset")).ToArray();

            if (FileArray.Length != 0)
            {
                for (int i = 0; i < FileArray.Length; i++)
                {
                    // Substring(15) drops the leading "OriginalAssets\" (14 letters plus the
                    // separator), leaving the path relative to Driveables. This only holds while
                    // the walk starts at the relative folder "OriginalAssets".
                    string loadPath = origin + FileArray[i].Substring(15);
                    bool cancel = false;
                    // With "a" chosen once, no later file prompts. The existing file is removed
                    // just before copying.
                    if (File.Exists(loadPath) && (!overwrite))
                    {
                        Console.WriteLine($"Error: {FileArray[i].Substring(15)} - This file already exists. Pick an letter:\n\to: overwrite old file\n\ta: overwrite all old files\n\ts: skip this file");
                        Console.Write("-->");
                        while (true)
                        {
                            string input = Console.ReadLine();
                            switch (input)
                            {
                                case "o":
                                    // File.Copy without an overwrite flag throws if the target
                                    // exists, so "o" must delete it first.
                                    File.Delete(loadPath);
                                    break;
                                case "a":
                                    overwrite = true;
                                    break;
                                case "s":
                                    cancel = true;
                                    break;
                                default:
                                    Console.Write("--> ");
                                    continue;
                            }
                            break;
                        }
                    }
                    if (!cancel)
                    {
                        // CreateDirectory also builds any missing parent folders.
                        if (!Directory.Exists(loadPath.Remove(loadPath.LastIndexOf('\\'))))
                        {
                            Directory.CreateDirectory(loadPath.Remove(loadPath.LastIndexOf('\\')));
                        }
                        // Needed for the "a" path, which only sets the flag and does not delete.
                        if (File.Exists(loadPath) && overwrite)
                            File.Delete(loadPath);


                        File.Copy(FileArray[i], loadPath);
                        CoreData = new ReadFile(loadPath);
                        // Gives -1 when the first sub-entry has no "InventorySize" stat. The
                        // copied file is then kept with its size unchanged.
                        int CurStatPosition = CoreData.ContentArray[1].TheSubs[0].TheStats.FindIndex(y => ReadFile.HeadArray[y.PropertyName].String == "InventorySize");
                        if ( CurStatPosition != -1)
                        {
                            // Multiply mode: a stored InventorySize of "12" with input "*3"
                            // becomes "36".
                            if (trunkSpace[0] == '*')
                                CoreData.ContentArray[1].TheSubs[0].TheStats[CurStatPosition].Value = Convert.ToString(Convert.ToInt32(CoreData.ContentArray[1].TheSubs[0].TheStats[CurStatPosition].Value) * Convert.ToInt32(trunkSpace.Substring(1)));
                            else
                                CoreData.ContentArray[1].TheSubs[0].TheStats[CurStatPosition].Value = trunkSpace;
                        }
                        new BuildFile(CoreData, loadPath);
                    }
                    cancel = false;
                }
            }
            // Files in a folder are handled before its subfolders, depth first.
            if (PathArray.Length != 0)
            {
                for (int i = 0; i < PathArray.Length; i++)
                {
                    cycleFiles(PathArray[i]);
                }
            }
        }

        private static bool IsDirectoryEmpty(string path)
        {
            // Stops after the first entry instead of listing the whole folder.
            using (IEnumerator<string> e = Directory.EnumerateFileSystemEntries(path).GetEnumerator())
                return !e.MoveNext();
        }
        /// <summary>
        /// Climbs upward deleting empty folders and stops at the first ancestor that still has any
        /// entry.
        /// </summary>
        private static void ClearPath(string dir)
        {
            if (IsDirectoryEmpty(dir))
            {
                Directory.Delete(dir);
                ClearPath(Directory.GetParent(dir).ToString());
            }
        }
        static void Uninstall(string dir)
        {
            string origin = DirChoice + "Cooked\\WindowsNoEditor\\StateOfDecay2\\Content\\Art\\Driveables\\";

            string[] PathArray = Directory.GetDirectories(dir);
            string[] FileArray = Directory.GetFiles(dir).Where(x => x.ToLower().EndsWith(".uasset")).ToArray();
            for (int i = 0; i < FileArray.Length; i++)
            {
                // Only targets whose names match a file under OriginalAssets are removed. Other
                // files in the mod folder stay.
                if (File.Exists(origin + FileArray[i].Substring(15)))
                {
                    File.Delete(origin + FileArray[i].Substring(15));
                    // Prunes folders left empty by the deletion.
                    ClearPath(Directory.GetParent(origin + FileArray[i].Substring(15)).ToString());
                }
            }
            for (int i = 0; i < PathArray.Length; i++)
            {
                Uninstall(PathArray[i]);
            }
        }

    }

    class EmbeddedLibsResolver
    {
        public static void Init()
        {
            var assemblies = new Dictionary<string, Assembly>();
            Assembly thisAssembly = Assembly.GetExecutingAssembly();

            // Every embedded resource ending in ".dll" is loaded eagerly, keyed by its full
            // resource name.
            foreach (var dll in thisAssembly.GetManifestResourceNames().Where(n => n.EndsWith(".dll", StringComparison.InvariantCultureIgnoreCase)))
            {
                using (Stream stream = thisAssembly.GetManifestResourceStream(dll))
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        stream.CopyTo(ms);
                        assemblies.Add(dll, Assembly.Load(ms.ToArray()));
                    }
                }
            }

            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                var assemblyName = new AssemblyName(e.Name);
                var name = assemblyName.Name + ".dll";
                // A match needs the resource name to equal the simple assembly name plus ".dll".
                // Returning null lets normal resolution report the failure.
                if (!assemblies.ContainsKey(name))
                    return null;
                return assemblies[name];
            };
        }
    }
}
