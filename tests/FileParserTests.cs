/*
 * Checks the parser and writer against a sample package: what reading yields, that reading and
 * building give back the same bytes, that edited values survive a rebuild, that damaged files give
 * no bytes, and what the log holds. Two cases feed StructItem bytes written by hand. Field and Sub
 * resolve names through ReadFile.HeadArray, so they reflect the most recently read file.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using FileParser;
using Xunit;

// ReadFile keeps its name and link tables in static fields, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class FileParserTests
    {
        /// <summary>
        /// The sample is looked up in a Data folder beside the test assembly.
        /// </summary>
        static readonly string Sample = Path.Combine(AppContext.BaseDirectory, "Data", "Sample.uasset");

        /// <summary>
        /// Finds the first stat whose name index resolves to the given name in the static
        /// HeadArray; null when none does.
        /// </summary>
        static SaveObject Field(CoreItem item, string name)
        {
            return item.TheStats.Find(x => ReadFile.HeadArray[x.PropertyName].String == name);
        }

        /// <summary>
        /// The nested item holding a field's contents shares the field's Index; a missing field
        /// makes this throw.
        /// </summary>
        static CoreItem Sub(CoreItem item, string name)
        {
            return item.TheSubs.Find(x => x.Index == Field(item, name).Index);
        }

        /// <summary>
        /// One line per stat with every kept value, then each nested item depth-first, so equal
        /// dumps mean equal parsed trees.
        /// </summary>
        static string Dump(CoreItem item)
        {
            return string.Join("\n", item.TheStats.Select(s => $"{s.Index}|{s.PropertyName}|{s.PropertyType}|{s.Value}|{s.Value2}|{s.Value3}|{s.Value4}|{s.Change}|{s.TheType}")
                .Concat(item.TheSubs.Select(Dump)));
        }

        // BuildFile cuts the folder at the last backslash.
        static string Target(string name)
        {
            // A new GUID folder per call keeps each written file apart from those of earlier runs.
            return Path.Combine(Path.GetTempPath(), "FileParserTests-" + Guid.NewGuid()) + "\\" + name + ".uasset";
        }

        [Fact]
        public void ReadingAPackageGivesItsParts()
        {
            ReadFile file = new ReadFile(Sample);
            // The first nested item of the second content is the root struct the field checks use.
            CoreItem root = file.ContentArray[1].TheSubs[0];

            Assert.Equal("/Game/Tests/Sample", ReadFile.HeadArray[0].String);
            Assert.Equal(2, ReadFile.LinkArray.Count);
            Assert.Equal(new[] { 9, 5, 7, 6 }, file.CatArray.Select(x => x.Type));
            Assert.Equal(new[] { 1, 1, 3, 4 }, file.IntArray.Select(x => x.Category));
            Assert.Equal(new[] { "First", "Second string" }, file.StringArray.Select(x => x.String));
            // The first content keeps each entry as a hex string, in file order.
            Assert.Equal(new[] { "DEADBEEF", "01020304", "ABCD" }, file.ContentArray[0].TheSubs[0].TheStats.Select(x => x.Value));
            Assert.Equal("4", Field(root, "Seats").Value);
            Assert.Equal("Fa\u00e7ade \u00fcber", Field(root, "Motto").Value);
            // NULLBLANK is the kept Value of a TextProperty that Reverse writes as an int 0 and a
            // 255 byte.
            Assert.Equal("NULLBLANK", Field(root, "Empty").Value);
            Assert.Equal("1.5 = -2.25 = 100", Sub(root, "Location").TheStats[0].Value);
            Assert.Equal(new[] { "alpha", "gr\u00fc\u00df" }, Sub(root, "Words").TheStats.Select(x => x.Value));
            Assert.Equal(2, Sub(root, "Wheels").TheSubs.Count);
            Assert.Equal("150", Field(Sub(root, "Parts").TheSubs[0], "Power").Value);
            // The third content's RowStruct field holds one nested item per row.
            Assert.Equal(new[] { "10", "25" }, Sub(file.ContentArray[2].TheSubs[0], "RowStruct").TheSubs.Select(x => Field(x, "Reward").Value));
            // The struct that fails keeps only its raw bytes.
            Assert.Empty(file.ContentArray[3].TheSubs);
        }

        /// <summary>
        /// The header has the kind at index 0, "Name" at 1 and "StrProperty" at 2, so hand-written
        /// ints 1 and 2 resolve to them; the last argument is the field limit, -1 for none.
        /// </summary>
        static StructItem Struct(string kind, int statCount, Action<BinaryWriter> write)
        {
            var header = new BindingList<HeaderItem> { new HeaderItem(kind, 0), new HeaderItem("Name", 0), new HeaderItem("StrProperty", 0) };
            var ms = new MemoryStream();
            write(new BinaryWriter(ms));
            ms.Position = 0;
            return new StructItem(0, new BinaryReader(ms), header, 1000, 0, 0, statCount);
        }

        [Fact]
        public void EachCurveKeyCountsAndATruncatedUtf16StringIsKept()
        {
            // Two keys and 4 trailing bytes; a field limit of 1 stops after the first key.
            Action<BinaryWriter> keys = w => w.Write(new byte[2 * 27 + 4]);
            // 2 * 27 + 4 = 58 zero bytes; both keys must come out with indexes 0 and 1.
            Assert.Equal(new[] { 0, 1 }, Struct("RichCurveKey", -1, keys).TheStats.Where(x => x.Value4 != null).Select(x => x.Index));
            Assert.Single(Struct("RichCurveKey", 1, keys).TheStats);

            // A UTF-16 string of 4 chars and its null, cut after "Ab".
            StructItem cut = Struct("Root", -1, w => { w.Write(1); w.Write(0); w.Write(2); w.Write(0); w.Write(new byte[9]); w.Write(-5); w.Write(Encoding.Unicode.GetBytes("Ab")); });
            Assert.Equal("Ab", cut.TheStats[0].Value);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AFileThatIsNotAPackageHasNoBytes(bool atTheEnd)
        {
            byte[] bytes = File.ReadAllBytes(Sample);
            // Inverts every bit of either the first byte or the byte at the offset given by the
            // int stored at offset 169.
            bytes[atTheEnd ? BitConverter.ToInt32(bytes, 169) : 0] ^= 0xFF;
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, bytes);

            // A null Bytes is how the reader answers a file that is not a package.
            Assert.Null(new ReadFile(path).Bytes);
        }

        [Fact]
        public void ReadingAndBuildingWritesTheSameBytes()
        {
            string path = Target("Same");
            new BuildFile(new ReadFile(Sample), path);

            // Equal bytes mean every size was counted and every skipped region rebuilt as zero
            // exactly as in the sample.
            Assert.Equal(File.ReadAllBytes(Sample), File.ReadAllBytes(path));
        }

        [Fact]
        public void EditedValuesAreWrittenAndTheRestKept()
        {
            ReadFile file = new ReadFile(Sample);
            CoreItem root = file.ContentArray[1].TheSubs[0];
            // These edits grow strings and change a float, so every size and offset after them
            // must be recounted on write.
            Field(root, "Seats").Value = "1234567";
            Field(root, "Title").Value = "A title much longer than the old one";
            // Written with the current culture, which is the one the writer parses with.
            Field(root, "Speed").Value = Convert.ToString(-3.75f);
            Sub(root, "Words").TheStats[0].Value = "alphabet soup";
            Field(Sub(root, "Seat"), "Fabric").Value = "leather";

            string path = Target("Edited");
            new BuildFile(file, path);
            ReadFile back = new ReadFile(path);

            Assert.Equal("A title much longer than the old one", Field(back.ContentArray[1].TheSubs[0], "Title").Value);
            // Whole dumps of every content are compared, so the edits read back as set and nothing
            // else moved.
            for (int i = 0; i < file.ContentArray.Count; i++)
            {
                Assert.Equal(string.Join("\n", file.ContentArray[i].TheSubs.Select(Dump)), string.Join("\n", back.ContentArray[i].TheSubs.Select(Dump)));
            }
            // The struct that fails to parse is rewritten from its raw bytes unchanged.
            Assert.Equal(file.ContentArray[3].Bytes, back.ContentArray[3].Bytes);
        }

        [Fact]
        public void AStructThatFailsIsLoggedAndDebuggingTracesTheReaders()
        {
            // Log.txt is relative to the current directory; File.Delete does nothing when it is
            // missing.
            File.Delete("Log.txt");
            new ReadFile(Sample);
            // Without Debugging the log holds only the failing struct's entry, which starts with
            // the file's path.
            Assert.Equal(Sample + "6\n\n", File.ReadAllText("Log.txt"));

            Utils.Debugging = true;
            try
            {
                new ReadFile(Sample);
            }
            finally
            {
                // Debugging is static, so it is reset even when the read throws, keeping later
                // tests untraced.
                Utils.Debugging = false;
            }
            string log = File.ReadAllText("Log.txt");
            Assert.Contains("Wheels - Array", log);
            Assert.Contains("Parts - Map", log);
            Assert.Contains("ExperienceReward - Known Table", log);
        }
    }
}
