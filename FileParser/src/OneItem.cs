/*
 * CoreItem is the shared base for parsed items: an index, a list of SaveObject rows, child items
 * and the name and type indices. OneItem reads thelength bytes in four-byte chunks and stores each
 * chunk as uppercase hex text in its own row. A shorter final chunk is added when thelength is not
 * a multiple of four, so 10 bytes give two 8-digit rows and one 4-digit row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace FileParser
{
    public class CoreItem
    {
        public int Index { get; set; }
        public List<SaveObject> TheStats { get; set; }
        public List<CoreItem> TheSubs { get; set; }
        public int PropertyName { get; set; }
        public int PropertyType { get; set; }
        public int ArrayType { get; set; }
        public int SubStruct { get; set; }

        public CoreItem(int i, int arrayname)
        {
            Index = i;
            TheStats = new List<SaveObject>();
            TheSubs = new List<CoreItem>();
            PropertyName = arrayname;
        }
    }
    public class OneItem : CoreItem
    {
        public OneItem(int i, BinaryReader reader, BindingList<HeaderItem> header, int thelength, int arrayname, int cattype) : base(i, arrayname)
        {
            PropertyType = cattype;

            for (int o = 0; o < thelength / 4; o++)
            {
                TheStats.Add(new SaveObject { PropertyName = arrayname, PropertyType = arrayname, Value = (BitConverter.ToString(reader.ReadBytes(4)).Replace("-", string.Empty)) });
            }

            if (thelength % 4 != 0)
            {
                TheStats.Add(new SaveObject { PropertyName = arrayname, PropertyType = arrayname, Value = BitConverter.ToString(reader.ReadBytes(thelength % 4)).Replace("-", string.Empty) });
            }
        }
    }
}
