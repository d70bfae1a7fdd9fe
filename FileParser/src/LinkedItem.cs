namespace FileParser
{
    public class LinkedItem : UpdateClass
    {
        public int Base { get; set; }
        public int Class { get; set; }
        public int Link { get; set; }
        public int Connection { get; set; }
        public int Numeric { get; set; }
        public int B { get; set; }
        public int D { get; set; }

        /// <summary>
        /// Arguments map out of order: c goes to Class, e to Link and f to Connection. TableItem
        /// follows Connection into the name table.
        /// </summary>
        public LinkedItem(int a, int b, int c, int d, int e, int f, int g)
        {
            this.Base = a;
            this.B = b;
            this.Class = c;
            this.D = d;
            this.Link = e;
            this.Connection = f;
            this.Numeric = g;
        }
    }
}
