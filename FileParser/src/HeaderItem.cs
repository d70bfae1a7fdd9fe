/*
 * Pairs a name string with a 32-bit unsigned code; parsers look names up by list index.
 */
using System;

namespace FileParser
{
    public class HeaderItem : UpdateClass
    {
        public string String { get; set; }
        public uint Code { get; set; }

        public HeaderItem(string name, uint code)
        {
            this.String = name;
            this.Code = code;
        }
    }
}
