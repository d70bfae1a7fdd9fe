/*
 * Builds a save file from parsed data and writes it to disk. Each section (names, links, category
 * table, per-category index lists, strings and content blobs) is first put into its own byte list
 * so its size is known. The category table then uses those sizes to record each content blob's
 * absolute offset. The first 185 bytes of the loaded file are copied and patched with the new
 * section offsets and counts. Everything is then written in a fixed order, ending with a four-byte
 * trailer. Names and links come from static lists on ReadFile, and the rest comes from the
 * FileData instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace FileParser
{
    public class BuildFile
    {
        public BuildFile(ReadFile FileData, string filePath)
        {
            #region Names

            List<byte> Headers = new List<byte>();

            for (int i = 0; i < ReadFile.HeadArray.Count; i++)
			{
                HeaderItem header = ReadFile.HeadArray[i];
                // Each name is written as its length plus one, its ASCII bytes, a zero terminator
                // and then its Code. For example, "None" becomes the int 5, four ASCII bytes and a
                // zero byte, followed by the Code.
                Headers.AddRange(BitConverter.GetBytes(header.String.Length + 1));
                Headers.AddRange(Encoding.ASCII.GetBytes(header.String));
                Headers.Add(0);
                Headers.AddRange(BitConverter.GetBytes(header.Code));
            }

            #endregion

            #region Links

            List<byte> Links = new List<byte>();

            // Each link writes its seven fields in this fixed order, and each field's byte width
            // comes from its declared type.
            for (int i = 0; i < ReadFile.LinkArray.Count; i++)
            {
                Links.AddRange(BitConverter.GetBytes(ReadFile.LinkArray[i].Base));
                Links.AddRange(BitConverter.GetBytes(ReadFile.LinkArray[i].B));
                Links.AddRange(BitConverter.GetBytes(ReadFile.LinkArray[i].Class));
                Links.AddRange(BitConverter.GetBytes(ReadFile.LinkArray[i].D));
                Links.AddRange(BitConverter.GetBytes(ReadFile.LinkArray[i].Link));
                Links.AddRange(BitConverter.GetBytes(ReadFile.LinkArray[i].Connection));
                Links.AddRange(BitConverter.GetBytes(ReadFile.LinkArray[i].Numeric));
            }

            #endregion

            #region Catint

            List<byte> CatInts = new List<byte>();

            int x = 0;
            int index = 0;
            int count = 0;
            int countto = 0;

            // For each category in turn, the output holds a count of its IntArray entries followed
            // by their Index values. Entries are taken from IntArray in order by a single running
            // index, so IntArray must already be grouped by Category in ascending order starting
            // at 1.
            while (x < FileData.CatArray.Count)
            {
                // Categories are numbered from 1 here, while x counts from 0.
                count = FileData.IntArray.FindAll(y => y.Category == x + 1).Count;

                CatInts.AddRange(BitConverter.GetBytes(count));

                countto += count;

                while (index < countto)
                {
                    CatInts.AddRange(BitConverter.GetBytes(FileData.IntArray[index].Index));
                    index++;
                }

                x++;
            }

            #endregion

            #region Strings

            List<byte> Strings = new List<byte>();

            for (int i = 0; i < FileData.StringArray.Count; i++)
            {
                StringItem Item = FileData.StringArray[i];
                // Strings use the same layout as names (length plus one, ASCII bytes, zero
                // terminator) but have no code after them.
                Strings.AddRange(BitConverter.GetBytes(Item.String.Length + 1));
                Strings.AddRange(Encoding.ASCII.GetBytes(Item.String));
                Strings.Add(0);
            }

            #endregion

            List<List<byte>> Contents = new List<List<byte>>();

            for (int i = 0; i < FileData.ContentArray.Count; i++)
            {
                List<byte> Content = new List<byte>();

                // Only the first sub-item is serialized. Types 9, 41, 0 and 1 go through OneOutput
                // and all others through StructOutput. Contents with no sub-items are written back
                // as their stored bytes.
                if (FileData.ContentArray[i].TheSubs.Count != 0)
                {
                    switch (FileData.ContentArray[i].TheSubs[0].PropertyType)
                    {
                        case 9:	case 41:
                        case 0: case 1:
                            Content.AddRange(Reverse.OneOutput(FileData.ContentArray[i].TheSubs[0]));
                            break;
                        default:
                            Content.AddRange(Reverse.StructOutput(FileData.ContentArray[i].TheSubs[0], ReadFile.HeadArray));
                            break;
                    }
                }
                else
                {
                    Content.AddRange(FileData.ContentArray[i].Bytes);
                }

                Contents.Add(Content);
            }


            #region Categories

            List<byte> Categories = new List<byte>();

            // 189 is the 185-byte file header plus the four zero bytes written just before the
            // contents. The formula assumes each category entry takes 72 bytes, so a change to the
            // entry layout must also change this number.
            int Offset = 189 + Headers.Count + Links.Count + CatInts.Count + Strings.Count + (FileData.CatArray.Count * 72);

            for (int i = 0; i < FileData.CatArray.Count; i++)
            {
                Categories.AddRange(BitConverter.GetBytes(FileData.CatArray[    i].Neg1));
                Categories.AddRange(BitConverter.GetBytes(FileData.CatArray[    i].Neg2));
                Categories.AddRange(BitConverter.GetBytes(FileData.CatArray[    i].Pos1));
                Categories.AddRange(BitConverter.GetBytes(FileData.CatArray[    i].Pos2));
                Categories.AddRange(BitConverter.GetBytes(FileData.CatArray[    i].Unknown1));
                Categories.AddRange(BitConverter.GetBytes((short)FileData.CatArray[    i].Type));
                Categories.AddRange(BitConverter.GetBytes((short)FileData.CatArray[    i].Unknown2));
                // Each entry records the size of its content blob and its absolute start. Offset
                // then moves forward by that size, so the blobs are laid out back to back in
                // category order.
                Categories.AddRange(BitConverter.GetBytes(Contents[i].Count));
                Categories.AddRange(BitConverter.GetBytes(Offset));
                Categories.AddRange(BitConverter.GetBytes(0L));
                Categories.AddRange(BitConverter.GetBytes(0L));
                Categories.AddRange(BitConverter.GetBytes(0L));
                Categories.AddRange(BitConverter.GetBytes(0L));
                Categories.AddRange(BitConverter.GetBytes(FileData.CatArray[i].Negative));
                Categories.AddRange(BitConverter.GetBytes(FileData.CatArray[i].Unknown3));

                Offset += Contents[i].Count;
            }

            #endregion

            byte[] FileHeader = new byte[185];

            // The new header starts as a copy of the first 185 bytes of the loaded file, so any
            // slot not patched below keeps its original value.
            Buffer.BlockCopy(FileData.Bytes, 0, FileHeader, 0, 185);

            // reported tracks the running file size in write order. Each patched slot gets the
            // offset where a section ends. For example, 400 bytes of names put 585 into slot 69.
            int reported = 185;

            Buffer.BlockCopy(BitConverter.GetBytes(reported + Headers.Count), 0, FileHeader, 69, 4); // headers
            reported += Headers.Count;

            Buffer.BlockCopy(BitConverter.GetBytes(reported + Links.Count), 0, FileHeader, 61, 4); // links
            reported += Links.Count;

            Buffer.BlockCopy(BitConverter.GetBytes(reported + Categories.Count), 0, FileHeader, 73, 4); // categories
            reported += Categories.Count;

            Buffer.BlockCopy(BitConverter.GetBytes(reported + CatInts.Count), 0, FileHeader, 81, 4); // int lists
            reported += CatInts.Count;

            Buffer.BlockCopy(BitConverter.GetBytes(reported + Strings.Count), 0, FileHeader, 165, 4); // text list
            reported += Strings.Count;

            // Adding 4 skips the zero block written before the contents, so this value is where
            // the first content blob starts.
            Buffer.BlockCopy(BitConverter.GetBytes(reported + 4), 0, FileHeader, 24, 4); // assets
            for (int i = 0; i < Contents.Count; i++)
            {
                reported += Contents[i].Count;
            }

            // This value is the end of the last content blob, which is where the trailer int is
            // written.
            Buffer.BlockCopy(BitConverter.GetBytes(reported + 4), 0, FileHeader, 169, 4); // trailer
            // Slots 41 and 113 both get the name count, and slots 57 and 109 both get the category
            // count.
            Buffer.BlockCopy(BitConverter.GetBytes(ReadFile.HeadArray.Count), 0, FileHeader, 41, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(FileData.CatArray.Count), 0, FileHeader, 57, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(ReadFile.LinkArray.Count), 0, FileHeader, 65, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(FileData.StringArray.Count), 0, FileHeader, 77, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(FileData.CatArray.Count), 0, FileHeader, 109, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(ReadFile.HeadArray.Count), 0, FileHeader, 113, 4);

            // filePath must contain a backslash. If it has none, LastIndexOf returns -1 and Remove
            // throws.
            if (!Directory.Exists(filePath.Remove(filePath.LastIndexOf('\\'))))
            {
                Directory.CreateDirectory(filePath.Remove(filePath.LastIndexOf('\\')));
            }

            // FileMode.Create replaces any existing file at filePath.
            using (BinaryWriter writer = new BinaryWriter(File.Open(filePath, FileMode.Create)))
            {
                writer.Write(FileHeader);
                writer.Write(Headers.ToArray());
                writer.Write(Links.ToArray());
                writer.Write(Categories.ToArray());
                writer.Write(CatInts.ToArray());
                writer.Write(Strings.ToArray());

                writer.Write(new byte[4]);

                for (int i = 0; i < Contents.Count; i++)
                {
                    writer.Write(Contents[i].ToArray());
                }

                // The file ends with this fixed four-byte value, at the position stored in header
                // slot 169.
                writer.Write(BitConverter.GetBytes(-1641380927));
            }
        }
    }
}
