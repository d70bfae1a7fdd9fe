/*
 * Holds one 28-byte link record. Its seven ints are in the same order as the constructor's
 * parameters, which is the order ReadFile reads them.
 */
namespace FileParser
{
    public class LinkedItem : UpdateClass
    {
        public int Base { get; set; }
        public int Class { get; set; }
        public int Link { get; set; }
        /// <summary>
        /// TableItem reaches this record through a negative reference, where -1 selects the first
        /// link.
        /// </summary>
        public int Connection { get; set; }
        public int Numeric { get; set; }
        public int B { get; set; }
        public int D { get; set; }

        /// <summary>
        /// TableItem follows Connection into the name table.
        /// </summary>
        public LinkedItem(int @base, int b, int @class, int d, int link, int connection, int numeric)
        {
            this.Base = @base;
            this.B = b;
            this.Class = @class;
            this.D = d;
            this.Link = link;
            this.Connection = connection;
            this.Numeric = numeric;
        }
    }
}
