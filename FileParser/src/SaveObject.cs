/*
 * Holds one parsed value row: name and type indices, up to four text values, an optional Change
 * number and TheType. Each item reader fills these fields differently.
 */
using System;

namespace FileParser
{
    public class SaveObject
    {
        public int Index { get; set; }
        public int PropertyName { get; set; }
        public int PropertyType { get; set; }
        public string Value { get; set; }
        public string Value2 { get; set; }
        public string Value3 { get; set; }
        public string Value4 { get; set; }
        public int? Change { get; set; }
        public int TheType { get; set; }
    }
}
