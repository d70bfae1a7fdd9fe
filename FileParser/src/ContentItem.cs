/*
 * Wraps the byte slice of one category and parses it according to its type code. Types 41, 9, 1
 * and 0 are read as a single OneItem. Every other type is read as a StructItem covering the whole
 * slice, with the header index of "None" as both its name and struct index. Each parse gets its
 * own stream over the slice, so reader positions start at 0.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;

namespace FileParser
{
    public class ContentItem
    {
        public byte[] Bytes;
        public List<CoreItem> TheSubs { get; set; }
        public List<SaveObject> TheStats { get; set; }

        public ContentItem(int i, byte[] bytes, int cattype, BindingList<HeaderItem> HeaderArray, string fileName)
        {
            this.Bytes = bytes;
            this.TheSubs = new List<CoreItem>();
            this.TheStats = new List<SaveObject>();
            // Header index of the first "None" name, or -1 when no such name exists.
            int noneIndex = HeaderArray.IndexOf(HeaderArray.Where(x => x.String == "None").FirstOrDefault());

            switch (cattype)
            {
                case 41:
                case 9:
                    using (MemoryStream ms = new MemoryStream(bytes))
                    using (BinaryReader Reader = new BinaryReader(ms))
                    {
                        this.TheSubs.Add(new OneItem(i, Reader, HeaderArray, bytes.Length, noneIndex, cattype));
                    }
                    break;
                default:
                    if (cattype != 1 && cattype != 0)
                    {
                        using (MemoryStream ms = new MemoryStream(bytes))
                        using (BinaryReader Reader = new BinaryReader(ms))
                        {
                            try
                            {
                                this.TheSubs.Add(new StructItem(i, Reader, HeaderArray, bytes.Length, noneIndex, noneIndex, -1, cattype, false));
                            }
                            catch
                            {
                                // When the StructItem parse fails, the file name and type code are
                                // appended to Log.txt, and this category keeps an empty TheSubs.
                                File.AppendAllText("Log.txt", fileName + cattype + "\n\n");
                            }
                        }
                    }
                    else
                    {
                        using (MemoryStream ms = new MemoryStream(bytes))
                        using (BinaryReader Reader = new BinaryReader(ms))
                        {
                            this.TheSubs.Add(new OneItem(i, Reader, HeaderArray, bytes.Length, noneIndex, cattype));
                        }
                    }

                    break;
            }
        }
    }
}
