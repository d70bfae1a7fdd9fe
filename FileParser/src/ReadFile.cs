using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;

namespace FileParser
{
    /// <summary>
    /// Loads a whole package file into memory and splits it into names, links, categories, type
    /// indexes, strings and contents. Bytes is set to null when the magic check fails.
    /// </summary>
    public class ReadFile : UpdateClass
    {
        //General Variables
        public byte[] Bytes;
        public int LinkOffset;
        public int CatOffset;
        public int IntOffset;
        public int StringOffset;
        public int StringEnd;
        public int ContentOffset;
        public int TrailerOffset;

        //Lists
        public static BindingList<HeaderItem> HeadArray { get; set; }
        /// <summary>
        /// HeadArray and LinkArray are static, so loading another file replaces the tables that
        /// TableItem reads.
        /// </summary>
        public static List<LinkedItem> LinkArray { get; set; }
        public List<CategoryItem> CatArray { get; set; }
        public List<UnknownItem> IntArray { get; set; }
        public List<StringItem> StringArray { get; set; }
        public List<ContentItem> ContentArray { get; set; }

        public ReadFile(string fileName)
        {
            Bytes = File.ReadAllBytes(fileName);

            //Ensure file is a uasset of some kind via header magic bytes.
            if (BitConverter.ToInt32(this.Bytes, 0) != -1641380927)
            {
                this.Bytes = null;
                return;
            }

            //Header Section
            ContentOffset = BitConverter.ToInt32(this.Bytes, 24); //Size of Entire File, data at Entry N

            //Section 1 Length '157' - Length of section 1
            int HeaderCount = BitConverter.ToInt32(this.Bytes, 41);

            //Section 1 'Offset 201' - Location of first section
            int HeaderOffset = BitConverter.ToInt32(this.Bytes, 45);

            //Section 2 Length '11' - Length of Third section, Category Indexes, Not set until '155'
            int CatCount = BitConverter.ToInt32(this.Bytes, 57);

            //Section 2 Offset '61' - Location of third section, Category Indexes, Not set until '155'
            this.CatOffset = BitConverter.ToInt32(this.Bytes, 61);

            //Section 2 other 'Offset 1689' - unknown, not set until '157'
            int LinkCount = BitConverter.ToInt32(this.Bytes, 65);

            //Section 3 'Offset 2118' - Location of second section, Attributes & Category information, not set until '153'
            this.LinkOffset = BitConverter.ToInt32(this.Bytes, 69);

            //Section 3 'Offset 61' - Location of fourth section, data ktyes and unknown indexes, not set until '155'
            this.IntOffset = BitConverter.ToInt32(this.Bytes, 73);

            //Section 4 'Length 305' - Length of second section, Attributes & Category information, not set until '153'
            int StringCount = BitConverter.ToInt32(this.Bytes, 77);

            //Section 4 'Offset 131' - Location of fourth section, data types and unknown indexes, not set until '155'
            this.StringOffset = BitConverter.ToInt32(this.Bytes, 81);

            //Section 5 'Offset 14' - Subsection of 2 sections, discovered on '153' - Same as offset 410
            int UnknownInt3 = BitConverter.ToInt32(this.Bytes, 109); //Count of items in section 5, discovered with pos 761 file.

            //Unknown, but seemingly set always to '92' into '103' - Subsection of 2 sections, discovered on '153' - Same as offset 418. Len of previous string chunk?
            int UnknownInt4 = BitConverter.ToInt32(this.Bytes, 113);

            //Section 5 'Offset 8217?' - Chunk of data with double useages of 1:1 numbers, starts at end of file for sections 4 and 7, discovered at 155
            StringEnd = BitConverter.ToInt32(this.Bytes, 165);

            //Section 6 'Offset 8672' Next section after SECTION 5
            this.TrailerOffset = BitConverter.ToInt32(this.Bytes, 169);

            //Ensure file is a uasset of some kind via header magic bytes.
            if (BitConverter.ToInt32(this.Bytes, this.TrailerOffset) != -1641380927)
            {
                this.Bytes = null;
                return;
            }

            //Header Collection
            int HeaderPosition = HeaderOffset;
            // Each name entry has a length, the text, and a 4-byte code. A negative length means
            // UTF-16: -n takes 2n bytes with a 2-byte null, e.g. -3 gives a 4-byte string and a
            // 14-byte entry.
            HeadArray = new BindingList<HeaderItem>();

            for (int i = 0; i < HeaderCount; i++)
            {
                int check = BitConverter.ToInt32(this.Bytes, HeaderPosition);
                if (check < 0x00)
                {
                    HeadArray.Add(new HeaderItem(Encoding.Unicode.GetString(this.Bytes, HeaderPosition + 4, (check * -2) - 2), BitConverter.ToUInt32(this.Bytes, HeaderPosition + (check * -2) + 4)));
                    HeaderPosition += (check * -2) + 8;
                }
                else
                {
                    HeadArray.Add(new HeaderItem(Encoding.ASCII.GetString(this.Bytes, HeaderPosition + 4, check - 1), BitConverter.ToUInt32(this.Bytes, HeaderPosition + check + 4)));
                    HeaderPosition += check + 8;
                }
            }

            //Main Section Collection (Event Values interchange here.)
            HeaderPosition = LinkOffset;
            LinkArray = new List<LinkedItem>();

            // The count read at offset 65 gives the number of 28-byte link records.
            for (int i = 0; i < LinkCount; i++)
            {
                int Base = BitConverter.ToInt32(this.Bytes, HeaderPosition);
                int B = BitConverter.ToInt32(this.Bytes, HeaderPosition + 4);
                int Class = BitConverter.ToInt32(this.Bytes, HeaderPosition + 8);
                int D = BitConverter.ToInt32(this.Bytes, HeaderPosition + 12);
                int Link = BitConverter.ToInt32(this.Bytes, HeaderPosition + 16);
                int Connection = BitConverter.ToInt32(this.Bytes, HeaderPosition + 20);
                int Numeric = BitConverter.ToInt32(this.Bytes, HeaderPosition + 24);
                LinkArray.Add(new LinkedItem(Base, B, Class, D, Link, Connection, Numeric));
                HeaderPosition += 28;
            }

            //Catagory Collection? I am really not sure about this section.
            HeaderPosition = CatOffset;
            this.CatArray = new List<CategoryItem>();

            for (int i = 0; i < CatCount; i++)
            {
                int Neg1 = BitConverter.ToInt32(this.Bytes, HeaderPosition);
                int Neg2 = BitConverter.ToInt32(this.Bytes, HeaderPosition + 4);
                int Pos1 = BitConverter.ToInt32(this.Bytes, HeaderPosition + 8);
                int Pos2 = BitConverter.ToInt32(this.Bytes, HeaderPosition + 12);
                int Unknown1 = BitConverter.ToInt32(this.Bytes, HeaderPosition + 16);
                // Bytes 20 to 23 hold two 16-bit values.
                int Type = BitConverter.ToInt16(this.Bytes, HeaderPosition + 20);
                int Unknown2 = BitConverter.ToInt16(this.Bytes, HeaderPosition + 22);
                int Length = BitConverter.ToInt32(this.Bytes, HeaderPosition + 24);
                int Start = BitConverter.ToInt32(this.Bytes, HeaderPosition + 28);
                int J = BitConverter.ToInt32(this.Bytes, HeaderPosition + 32);
                int K = BitConverter.ToInt32(this.Bytes, HeaderPosition + 36);
                int L = BitConverter.ToInt32(this.Bytes, HeaderPosition + 40);
                int M = BitConverter.ToInt32(this.Bytes, HeaderPosition + 44);
                int N = BitConverter.ToInt32(this.Bytes, HeaderPosition + 48);
                int O = BitConverter.ToInt32(this.Bytes, HeaderPosition + 52);
                int P = BitConverter.ToInt32(this.Bytes, HeaderPosition + 56);
                int Q = BitConverter.ToInt32(this.Bytes, HeaderPosition + 60);
                int Negative = BitConverter.ToInt32(this.Bytes, HeaderPosition + 64);
                int Unknown3 = BitConverter.ToInt32(this.Bytes, HeaderPosition + 68);

                this.CatArray.Add(new CategoryItem(Neg1, Neg2, Pos1, Pos2, Unknown1, Type, Unknown2, Length, Start, J, K, L, M, N, O, P, Q, Negative, Unknown3));
                HeaderPosition += 72;
            }

            //Do Data Types, 
            int TypeNum = (StringOffset - IntOffset) / 4;
            HeaderPosition = IntOffset;
            IntArray = new List<UnknownItem>();

            //No Idea what I am doing, but I think this is correct. Im not sure what this information does for us?
            int TypeRemain = 0;
            int TypeCatCount = 0;

            // The section is a run of groups. Each group has a count followed by that many
            // indexes, and every index is tagged with its group number starting at 1.
            for (int i = 0; i < TypeNum; i++)
            {
                if (TypeRemain == 0)
                {
                    TypeRemain = BitConverter.ToInt32(this.Bytes, HeaderPosition);
                    TypeCatCount++;
                }
                else
                {
                    int TypeIndex = BitConverter.ToInt32(this.Bytes, HeaderPosition);
                    IntArray.Add(new UnknownItem(TypeCatCount, TypeIndex));
                    TypeRemain--;
                }
                HeaderPosition += 4;
            }

            //All string values, we are gonna use em all.
            HeaderPosition = StringOffset;
            StringArray = new List<StringItem>();

            for (int i = 0; i < StringCount; i++)
            {
                int StringLen = BitConverter.ToInt32(this.Bytes, HeaderPosition);
                // Strings here are ASCII with their length counting a null terminator. A length of
                // 0 makes GetString throw.
                StringArray.Add(new StringItem(Encoding.ASCII.GetString(this.Bytes, HeaderPosition + 4, StringLen - 1)));
                HeaderPosition += StringLen + 4;
            }

            //Contents, might have to do an interpreter for these.
            HeaderPosition = ContentOffset;
            ContentArray = new List<ContentItem>();

            for (int i = 0; i < CatCount; i++)
            {
                //We dont care about local space, we care about global. CatArray[i].Start
                byte[] intValues;
                // Categories outside the file raise an error before any copy takes place.
                if (CatArray[i].Start < 0 || CatArray[i].Length < 0 || CatArray[i].Start > this.Bytes.Length - CatArray[i].Length)
                {
                    throw new InvalidDataException("Category " + i + " lies outside the file.");
                }
                intValues = new byte[CatArray[i].Length];
                Buffer.BlockCopy(this.Bytes, this.CatArray[i].Start, intValues, 0, intValues.Length);
                ContentArray.Add(new ContentItem(i, intValues, CatArray[i].Type, HeadArray, fileName));
            }
        }
    }
}
