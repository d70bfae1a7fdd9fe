/*
 * Wraps one decoded string so it can be held in lists.
 */
using System;

namespace FileParser
{
    public class StringItem : UpdateClass
    {
        public string String { get; set; }
        public StringItem(string name)
        {
            this.String = name;
        }
    }
}
