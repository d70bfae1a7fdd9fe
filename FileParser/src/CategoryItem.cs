/*
 * Holds one 72-byte category record as ReadFile decodes it. ContentItem is then built from the
 * bytes this record points at, and Type chooses how those bytes are parsed.
 */
using System;

namespace FileParser
{
    public class CategoryItem : UpdateClass
    {
        public int Neg1 { get; set; }
        public int Neg2 { get; set; }
        public int Pos1 { get; set; }
        public int Pos2 { get; set; }
        public int Unknown1 { get; set; }
        /// <summary>
        /// Read from a 16-bit value at record offset 20. ContentItem sends types 0, 1, 9 and 41 to
        /// OneItem and every other type to StructItem.
        /// </summary>
        public int Type { get; set; }
        public int Unknown2 { get; set; }
        public int Length { get; set; }
        /// <summary>
        /// This is an absolute file offset, not one relative to the content section. ReadFile
        /// throws when Start or Length would reach outside the file.
        /// </summary>
        public int Start { get; set; }
        public int Negative { get; set; }
        public int Unknown3 { get; set; }
        public int J { get; set; }
        public int K { get; set; }
        public int L { get; set; }
        public int M { get; set; }
        public int N { get; set; }
        public int O { get; set; }
        public int P { get; set; }
        public int Q { get; set; }

        /// <summary>
        /// ReadFile uses Start and Length to copy content.
        /// </summary>
        public CategoryItem(int neg1, int neg2, int pos1, int pos2, int unknown1, int type, int unknown2, int length, int start, int j, int k, int l, int m, int n, int o, int p, int q, int negative, int unknown3)
        {
            this.Neg1 = neg1;
            this.Neg2 = neg2;
            this.Pos1 = pos1;
            this.Pos2 = pos2;
            this.Unknown1 = unknown1;
            this.Type = type;
            this.Unknown2 = unknown2;
            this.Length = length;
            this.Start = start;
            this.J = j;
            this.K = k;
            this.L = l;
            this.M = m;
            this.N = n;
            this.O = o;
            this.P = p;
            this.Q = q;
            this.Negative = negative;
            this.Unknown3 = unknown3;
        }
    }
}
