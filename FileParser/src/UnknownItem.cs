/*
 * Pairs a category number with an index value, both kept as settable integer properties.
 */
using System;

namespace FileParser
{
    public class UnknownItem : UpdateClass
    {
        public int Category { get; set; }
        public int Index { get; set; }

        public UnknownItem(int cat, int index)
        {
            this.Category = cat;
            this.Index = index;
        }
    }
}
