using System;

namespace FileParser
{
    /// <summary>
    /// One name-table entry: its text and the 4-byte code that follows it.
    /// </summary>
    public class HeaderItem : UpdateClass
    {
        public string String { get; set; }
        public uint Code { get; set; }

        public HeaderItem(string a, uint b)
        {
            this.String = a;
            this.Code = b;
        }
    }
}
