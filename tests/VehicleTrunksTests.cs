/*
 * Runs the built Vehicle_Trunks.exe end to end. Run starts it under mono in a temporary working
 * folder holding copies of the OriginalAssets packages, feeds scripted answers on standard input
 * and returns what it printed. Installed then reads every .uasset left under the temporary HOME
 * back through ReadFile to get each InventorySize. xUnit makes a new instance per test, so each
 * test gets its own folders, deleted in Dispose. One test reads the exe's metadata instead of
 * running it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using FileParser;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the built Vehicle_Trunks.exe under Mono as its user does, with a copy of the stand-in
    /// packages as its OriginalAssets and a temporary HOME as the game's local data.
    /// </summary>
    public class VehicleTrunksTests : IDisposable
    {
        static readonly DirectoryInfo Output = new DirectoryInfo(AppContext.BaseDirectory);
        /// <summary>
        /// From an output folder such as tests/bin/Debug/&lt;framework&gt;, four Parents reach the
        /// folder above tests, and Output.Parent.Name is the configuration, so the exe is taken
        /// from the same configuration's net48 build.
        /// </summary>
        static readonly string Root = Output.Parent.Parent.Parent.Parent.FullName;
        static readonly string Exe = Path.Combine(Root, "Vehicle_Trunks", "bin", Output.Parent.Name, "net48", "Vehicle_Trunks.exe");

        readonly string Home = Directory.CreateTempSubdirectory("trunks-home").FullName;
        readonly string Work = Directory.CreateTempSubdirectory("trunks-work").FullName;

        public VehicleTrunksTests()
        {
            Directory.CreateDirectory(Path.Combine(Work, "OriginalAssets"));
            foreach (string file in Directory.GetFiles(Path.Combine(Root, "stubs", "OriginalAssets")))
            {
                File.Copy(file, Path.Combine(Work, "OriginalAssets", Path.GetFileName(file)));
            }
            // Keeps HOME itself when the removal prunes the folders above the mod.
            File.WriteAllText(Path.Combine(Home, "keep"), "");
        }

        public void Dispose()
        {
            Directory.Delete(Home, true);
            Directory.Delete(Work, true);
        }

        string Run(string answers)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Exe + "\"") { WorkingDirectory = Work, RedirectStandardInput = true, RedirectStandardOutput = true };
            start.Environment["HOME"] = Home;
            // Asks Mono to map Windows-style paths, which the program may use, onto the real file
            // system.
            start.Environment["MONO_IOMAP"] = "all";
            // Without XDG_DATA_HOME, Mono places local application data under HOME, so installs
            // land in the temporary folder.
            start.Environment.Remove("XDG_DATA_HOME");
            using (Process process = Process.Start(start))
            {
                // Output is read while answers are written, so a full output pipe cannot stall the
                // program.
                var output = process.StandardOutput.ReadToEndAsync();
                process.StandardInput.Write(answers);
                // Closing input lets the program see the end of the answers.
                process.StandardInput.Close();
                // A prompt that asks again at the end of input never returns.
                if (!process.WaitForExit(60000))
                {
                    process.Kill();
                }
                // After a kill the output stream ends, so this returns whatever was printed by
                // then.
                return output.Result;
            }
        }

        /// <summary>
        /// The InventorySize of each installed package, by its path.
        /// </summary>
        Dictionary<string, string> Installed()
        {
            // The ReadFile is built before Find runs, so the static HeadArray belongs to that same
            // package when InventorySize is looked up.
            return Directory.GetFiles(Home, "*.uasset", SearchOption.AllDirectories).ToDictionary(path => path, path =>
                new ReadFile(path).ContentArray[1].TheSubs[0].TheStats.Find(x => ReadFile.HeadArray[x.PropertyName].String == "InventorySize").Value);
        }

        [Fact]
        public void InstallingSetsEverySizeUnderTheStoreVersionsFolder()
        {
            // Every installed package must hold 40, the last answer.
            Run("9\n1\n3\n1\n40\n");

            Dictionary<string, string> sizes = Installed();
            Assert.Equal(new[] { "Pickup.uasset", "Van.uasset" }, sizes.Keys.Select(Path.GetFileName).OrderBy(x => x));
            Assert.All(sizes, x => Assert.Contains("LocalCache", x.Key));
            Assert.All(sizes.Values, x => Assert.Equal("40", x));
        }

        [Fact]
        public void InstallingWithAMultiplierMultipliesEachOwnSize()
        {
            Run("2\n1\n*3\n");

            Dictionary<string, string> sizes = Installed();
            Assert.All(sizes.Keys, x => Assert.DoesNotContain("LocalCache", x));
            // Sizes are multiplied per package, so 36 and 60 mean Pickup and Van held 12 and 20
            // before.
            Assert.Equal("36", sizes.Single(x => x.Key.EndsWith("Pickup.uasset")).Value);
            Assert.Equal("60", sizes.Single(x => x.Key.EndsWith("Van.uasset")).Value);
        }

        [Fact]
        public void AnExistingTargetIsOverwrittenOrSkippedAsAnswered()
        {
            Run("3\n1\n40\n");
            // "a" overwrites the first and every later one without asking.
            Run("3\n1\n50\na\n");
            Assert.Equal(new[] { "50", "50" }, Installed().Values);

            // An unknown answer asks again; "s" skips the first, "o" overwrites the second.
            Run("3\n1\n60\nx\ns\no\n");
            // Sorted because which file was skipped depends on the order the program visits them.
            Assert.Equal(new[] { "50", "60" }, Installed().Values.OrderBy(x => x));
        }

        [Fact]
        public void RemovingDeletesTheInstalledFilesAndTheirEmptyFolders()
        {
            Run("2\n1\n40\n");
            string output = Run("2\n2\n");

            Assert.Contains("Mod removed. Quitting application.", output);
            // No Saved folder may remain anywhere under HOME after the removal.
            Assert.Empty(Directory.GetDirectories(Home, "Saved", SearchOption.AllDirectories));
            Assert.True(File.Exists(Path.Combine(Home, "keep")));
        }

        [Theory]
        [InlineData("many")]
        [InlineData("")]
        public void ASlotCountThatIsNotANumberInstallsNothing(string answer)
        {
            string output = Run("2\n1\n" + answer + "\n");

            Assert.Contains("That is not a number. Quitting application.", output);
            // No package may be installed at all when the count is rejected.
            Assert.Empty(Directory.GetFiles(Home, "*.uasset", SearchOption.AllDirectories));
        }

        [Fact]
        public void TheExeCarriesFileParserAsAResource()
        {
            // PEReader reads the manifest without loading the assembly, and each resource name is
            // checked for FileParser.dll.
            using (PEReader pe = new PEReader(File.OpenRead(Exe)))
            {
                MetadataReader metadata = pe.GetMetadataReader();
                Assert.Contains("FileParser.dll", metadata.ManifestResources.Select(x => metadata.GetString(metadata.GetManifestResource(x).Name)));
            }
        }
    }
}
