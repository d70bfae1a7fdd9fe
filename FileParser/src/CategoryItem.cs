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
        public int Type { get; set; }
        public int Unknown2 { get; set; }
        public int Length { get; set; }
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
        /// Arguments map out of order: h goes to Length, i to Start, and r and s to Negative and
        /// Unknown3. ReadFile uses Start and Length to copy content.
        /// </summary>
        public CategoryItem(int a, int b, int c, int d, int e, int f, int g, int h, int i, int j, int k, int l, int m, int n, int o, int p, int q, int r, int s)
        {
            this.Neg1 = a;
            this.Neg2 = b;
            this.Pos1 = c;
            this.Pos2 = d;
            this.Unknown1 = e;
            this.Type = f;
            this.Unknown2 = g;
            this.Length = h;
            this.Start = i;
            this.J = j;
            this.K = k;
            this.L = l;
            this.M = m;
            this.N = n;
            this.O = o;
            this.P = p;
            this.Q = q;
            this.Negative = r;
            this.Unknown3 = s;
        }
    }
}
