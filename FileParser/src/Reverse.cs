/*
 * Writes parsed package contents back to bytes. OneOutput turns a flat content of hex entries into
 * raw bytes, and StructOutput writes a field list through FieldOutput, which descends via
 * ArrayOutput, MapOutput and TableOutput into nested CoreItems found by matching a stat's Index in
 * TheSubs. Names, types and struct kinds are looked up in the header list passed down unchanged.
 * Each value is built into its own list before its tag, so the size written is the count of bytes
 * produced, and the value is appended after the tag. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace FileParser
{
    /// <summary>
    /// Writes parsed contents back as bytes, in the layout that OneItem and StructItem read, so an
    /// edited value is what the rebuilt file holds. Lengths are counted from what is written, and
    /// bytes the parser skips without keeping are written as zero.
    /// </summary>
    public static class Reverse
    {
        /// <summary>
        /// Compared with each stat's Value by exact text. A stat holding it writes nothing in
        /// FieldOutput, and only the root item's own stats are checked for it, so a marker inside a
        /// nested struct adds no trailing bytes.
        /// </summary>
        private const string Marker = "IGNORE NULLSPACE MARKER IGNORE";

        /// <summary>
        /// Turns each hex entry of a OneItem back into its bytes, in order.
        /// </summary>
        public static List<byte> OneOutput(CoreItem item)
        {
            List<byte> Output = new List<byte>();

            foreach (SaveObject stat in item.TheStats)
            {
                // Each Value is read as pairs of hex digits, so the entries DEADBEEF, 01020304 and
                // ABCD give 4 + 4 + 2 = 10 bytes, joined with no separator or length.
                Output.AddRange(HexOutput(stat.Value));
            }

            return Output;
        }

        /// <summary>
        /// Writes a content's root struct with everything nested in it. The marker stands for the
        /// content's 4 trailing bytes, which are written once, at the very end.
        /// </summary>
        public static List<byte> StructOutput(CoreItem item, BindingList<HeaderItem> header)
        {
            // The trailing bytes must follow every field, so the marker check runs only after the
            // whole tree is written.
            List<byte> Output = FieldOutput(item, header);

            if (item.TheStats.Exists(x => x.Value == Marker))
            {
                // Four zero bytes wherever the marker sits in the list; several markers still add
                // only these 4.
                Output.AddRange(new byte[4]);
            }

            return Output;
        }

        /// <summary>
        /// Writes one CoreItem's stats in order and calls itself for nested structs. The item's
        /// struct kind is tested for every stat: a kind listed in the first switch writes each stat
        /// raw and goes on to the next stat. Any other kind writes a tag of name, zero int, type
        /// and zero int, then the type's size and extra fields, then the value. A property type
        /// with no case gets only its name and type ints.
        /// </summary>
        private static List<byte> FieldOutput(CoreItem item, BindingList<HeaderItem> header)
        {
            List<byte> Output = new List<byte>();

            foreach (SaveObject stat in item.TheStats)
            {
                // Marker stats stand for bytes that StructOutput writes, so they add nothing here.
                if (stat.Value == Marker)
                {
                    continue;
                }

                //Struct kinds that StructItem reads whole.
                switch (header[item.SubStruct].String)
                {
                    case "Vector2D":
                    case "Color":
                    case "Box":
                    case "VectorMaterialInput":
                    case "ScalarMaterialInput":
                    case "ColorMaterialInput":
                    case "Guid":
                    case "ItemsBitArray":
                        // These kinds keep each stat as one hex string, written back byte for
                        // byte; continue leaves the switch and moves to the next stat, skipping
                        // the tag path below.
                        Output.AddRange(HexOutput(stat.Value));
                        continue;
                    case "Vector":
                    case "Vector4":
                    case "Rotator":
                    case "Rotation":
                    case "LinearColor":
                    case "Quat":
                        // Each Value holds floats joined by " = ", so "1.5 = -2.25 = 100" gives
                        // three 4-byte floats, 12 bytes.
                        Output.AddRange(FloatOutput(stat.Value));
                        continue;
                    case "RichCurveKey":
                        // A key is its hex bytes from Value4, then the float lists in Value and
                        // Value2, in that order.
                        Output.AddRange(HexOutput(stat.Value4));
                        Output.AddRange(FloatOutput(stat.Value));
                        Output.AddRange(FloatOutput(stat.Value2));
                        continue;
                    case "GameplayTagContainer":
                        // The short form keeps nothing of its single int.
                        if (stat.Value2 != null)
                        {
                            // The long form is three ints, Value2, Change and Value3, 12 bytes;
                            // the short form is a single zero int of 4 bytes.
                            Output.AddRange(BitConverter.GetBytes(Convert.ToInt32(stat.Value2)));
                            Output.AddRange(BitConverter.GetBytes(stat.Change.Value));
                            Output.AddRange(BitConverter.GetBytes(Convert.ToInt32(stat.Value3)));
                        }
                        else
                        {
                            Output.AddRange(BitConverter.GetBytes(0));
                        }
                        continue;
                }

                // Every tag starts with the name's header index and a zero int, 8 bytes.
                Output.AddRange(BitConverter.GetBytes(stat.PropertyName));
                Output.AddRange(BitConverter.GetBytes(0));

                // A name of None ends the field list, so it has only those 8 bytes and no type,
                // size or value.
                if (header[stat.PropertyName].String == "None")
                {
                    continue;
                }

                Output.AddRange(BitConverter.GetBytes(stat.PropertyType));
                Output.AddRange(BitConverter.GetBytes(0));

                // The nested CoreItem holding this field's contents shares the stat's Index; Find
                // gives null when none matches, and only the array, map, struct and row-table
                // cases use it.
                CoreItem sub = item.TheSubs.Find(x => x.Index == stat.Index);
                List<byte> Value = new List<byte>();

                switch (header[stat.PropertyType].String)
                {
                    case "ArrayProperty":
                        Value = ArrayOutput(sub, header);
                        // The size covers the element count written just below as well as the
                        // elements, hence the +4: two IntProperty elements are 8 bytes of Value
                        // and a size of 12.
                        Output.AddRange(BitConverter.GetBytes(Value.Count + 4));
                        Output.AddRange(BitConverter.GetBytes(0));
                        Output.AddRange(BitConverter.GetBytes(stat.Change.Value));
                        Output.AddRange(new byte[5]);
                        // The count is the number of element stats in the nested item at write
                        // time, so added or removed elements are counted.
                        Output.AddRange(BitConverter.GetBytes(sub.TheStats.Count));
                        break;
                    case "AssetObjectProperty":
                        Value = AsciiOutput(stat.Value);
                        // The size is the whole length-prefixed string, prefix and null included:
                        // "abc" is 4 + 3 + 1 = 8.
                        Output.AddRange(BitConverter.GetBytes(Value.Count));
                        Output.AddRange(BitConverter.GetBytes(stat.TheType));
                        Output.Add(0);
                        break;
                    case "BoolProperty":
                        // A bool has no size: 8 zero bytes stand where size and zero int go, and
                        // the value byte, parsed from decimal text such as "1", follows with a
                        // zero byte; text that is not a number from 0 to 255 makes Convert.ToByte
                        // throw.
                        Output.AddRange(new byte[8]);
                        Value.Add(Convert.ToByte(stat.Value));
                        Value.Add(0);
                        break;
                    case "ByteProperty":
                        // A value kept as text was one byte long, one kept in Change eight.
                        if (stat.Value != null)
                        {
                            Value.Add(Convert.ToByte(stat.Value));
                        }
                        else
                        {
                            Value.AddRange(BitConverter.GetBytes((long)stat.Change.Value));
                        }
                        // The size follows from the branch that ran, 1 or 8, and the value goes
                        // after the TheType int and 5 zero bytes.
                        Output.AddRange(BitConverter.GetBytes(Value.Count));
                        Output.AddRange(BitConverter.GetBytes(0));
                        Output.AddRange(BitConverter.GetBytes(stat.TheType));
                        Output.AddRange(new byte[5]);
                        break;
                    case "FloatProperty":
                        // A fixed size of 4, then TheType where most kinds put a zero int, then
                        // one zero byte.
                        Output.AddRange(BitConverter.GetBytes(4));
                        Output.AddRange(BitConverter.GetBytes(stat.TheType));
                        Output.Add(0);
                        // Convert.ToSingle parses with the current culture, the same one
                        // Convert.ToString uses when a float is edited, so text written in that
                        // culture reads back.
                        Value.AddRange(BitConverter.GetBytes(Convert.ToSingle(stat.Value)));
                        break;
                    case "IntProperty":
                        // Text outside the int range makes Convert.ToInt32 throw; "1234567" still
                        // takes 4 bytes, so the size is 4.
                        Value.AddRange(BitConverter.GetBytes(Convert.ToInt32(stat.Value)));
                        Output.AddRange(PlainHeader(Value.Count));
                        break;
                    case "MapProperty":
                        Value = MapOutput(sub, header);
                        // The size counts only the entries from MapOutput; 9 zero bytes and the
                        // TheType int come between it and them.
                        Output.AddRange(BitConverter.GetBytes(Value.Count));
                        Output.AddRange(new byte[9]);
                        Output.AddRange(BitConverter.GetBytes(stat.TheType));
                        break;
                    case "NameProperty":
                        // Value is the Change int and the TheType int, so the size counts both.
                        Value.AddRange(BitConverter.GetBytes(stat.Change.Value));
                        Value.AddRange(BitConverter.GetBytes(stat.TheType));
                        Output.AddRange(PlainHeader(Value.Count));
                        break;
                    case "ObjectProperty":
                        // The size is 4 for the link alone; for a row table, the table header and
                        // rows written below fall outside it.
                        Output.AddRange(PlainHeader(4));
                        // A null Change writes 0.
                        Output.AddRange(BitConverter.GetBytes(stat.Change ?? 0));
                        // A table follows its link with three skipped ints and its row count.
                        if (header[stat.PropertyName].String == "RowStruct")
                        {
                            Output.AddRange(new byte[12]);
                            // The row count comes from the nested item's stats, so added or
                            // removed rows are counted.
                            Output.AddRange(BitConverter.GetBytes(sub.TheStats.Count));
                            Value = TableOutput(sub, header);
                        }
                        break;
                    case "StrProperty":
                        // The size includes TextOutput's length prefix and null: "First" is 4 + 5
                        // + 1 = 10 bytes.
                        Value = TextOutput(stat.Value);
                        Output.AddRange(PlainHeader(Value.Count));
                        break;
                    case "StructProperty":
                        // Nested fields come from this same method, so their length is known
                        // before the struct's tag, which holds TheType, the Change int and 21 zero
                        // bytes.
                        Value = FieldOutput(sub, header);
                        Output.AddRange(BitConverter.GetBytes(Value.Count));
                        Output.AddRange(BitConverter.GetBytes(stat.TheType));
                        Output.AddRange(BitConverter.GetBytes(stat.Change.Value));
                        Output.AddRange(new byte[21]);
                        break;
                    case "TextProperty":
                        // NULLBLANK keeps no type; its flag byte of 255 ends the value.
                        if (stat.Value2 == null)
                        {
                            // The int 0 and the 255 byte give this form a size of 5.
                            Value.AddRange(BitConverter.GetBytes(0));
                            Value.Add(255);
                        }
                        else
                        {
                            // A typed text is TheType, a zero byte and three length-prefixed
                            // strings in the order Value2, Value3, Value.
                            Value.AddRange(BitConverter.GetBytes(stat.TheType));
                            Value.Add(0);
                            Value.AddRange(TextOutput(stat.Value2));
                            Value.AddRange(TextOutput(stat.Value3));
                            Value.AddRange(TextOutput(stat.Value));
                        }
                        Output.AddRange(PlainHeader(Value.Count));
                        break;
                    case "UInt32Property":
                        Output.AddRange(BitConverter.GetBytes(4));
                        // Value2 is written as an unsigned int where most kinds put a type.
                        Output.AddRange(BitConverter.GetBytes(Convert.ToUInt32(stat.Value2)));
                        Output.Add(0);
                        Value.AddRange(BitConverter.GetBytes(Convert.ToUInt32(stat.Value)));
                        break;
                    case "UInt64Property":
                        Output.AddRange(BitConverter.GetBytes(8));
                        // Size 8 and 13 zero bytes make 17 bytes before the 8-byte value.
                        Output.AddRange(new byte[13]);
                        Value.AddRange(BitConverter.GetBytes(Convert.ToUInt64(stat.Value)));
                        break;
                }

                // The value goes after its tag, which needed the value's length first; for a type
                // with no case it is empty.
                Output.AddRange(Value);
            }

            return Output;
        }

        /// <summary>
        /// The array's elements; a struct array first gets its header, whose element size is the
        /// size of all the elements written.
        /// </summary>
        private static List<byte> ArrayOutput(CoreItem item, BindingList<HeaderItem> header)
        {
            List<byte> Output = new List<byte>();

            // item.PropertyType is the element type; a struct array is one header followed by
            // every element's fields.
            if (header[item.PropertyType].String == "StructProperty")
            {
                List<byte> Elements = new List<byte>();
                foreach (SaveObject stat in item.TheStats)
                {
                    // Each element's fields come from the nested item with the element stat's
                    // Index, written before the header so their total length is known.
                    Elements.AddRange(FieldOutput(item.TheSubs.Find(x => x.Index == stat.Index), header));
                }

                SaveObject first = item.TheStats.FirstOrDefault();
                // The header takes its name and TheType from the first element; an empty array
                // falls back to the item's own name and 0, with an element size of 0.
                Output.AddRange(BitConverter.GetBytes(first != null ? first.PropertyName : item.PropertyName));
                Output.AddRange(BitConverter.GetBytes(0));
                Output.AddRange(BitConverter.GetBytes(item.PropertyType));
                Output.AddRange(BitConverter.GetBytes(0));
                Output.AddRange(BitConverter.GetBytes(Elements.Count));
                Output.AddRange(BitConverter.GetBytes(first != null ? first.TheType : 0));
                // SubStruct, the struct kind's header index, then 21 zero bytes.
                Output.AddRange(BitConverter.GetBytes(item.SubStruct));
                Output.AddRange(new byte[21]);
                Output.AddRange(Elements);
                return Output;
            }

            // Other element types are written bare, with no tags or sizes; a type with no case
            // contributes no bytes, though FieldOutput still counts its stats.
            foreach (SaveObject stat in item.TheStats)
            {
                switch (header[item.PropertyType].String)
                {
                    case "AssetObjectProperty":
                        Output.AddRange(AsciiOutput(stat.Value));
                        break;
                    case "BoolProperty":
                        // One byte per bool, parsed from decimal text.
                        Output.Add(Convert.ToByte(stat.Value));
                        break;
                    case "ByteProperty":
                        Output.AddRange(BitConverter.GetBytes(stat.Change.Value));
                        Output.AddRange(BitConverter.GetBytes(0));
                        break;
                    case "FloatProperty":
                        Output.AddRange(BitConverter.GetBytes(Convert.ToSingle(stat.Value)));
                        break;
                    case "IntProperty":
                        Output.AddRange(BitConverter.GetBytes(Convert.ToInt32(stat.Value)));
                        break;
                    case "NameProperty":
                        Output.AddRange(BitConverter.GetBytes(stat.Change.Value));
                        // Value2 holds a number kept as text, written as an int after the Change
                        // value.
                        Output.AddRange(BitConverter.GetBytes(Convert.ToInt32(stat.Value2)));
                        break;
                    case "ObjectProperty":
                        Output.AddRange(BitConverter.GetBytes(stat.Change.Value));
                        break;
                    case "StrProperty":
                        Output.AddRange(TextOutput(stat.Value));
                        break;
                    case "TextProperty":
                        // Same layout as FieldOutput's typed TextProperty value.
                        Output.AddRange(BitConverter.GetBytes(stat.TheType));
                        Output.Add(0);
                        Output.AddRange(TextOutput(stat.Value2));
                        Output.AddRange(TextOutput(stat.Value3));
                        Output.AddRange(TextOutput(stat.Value));
                        break;
                }
            }

            return Output;
        }

        /// <summary>
        /// Each entry's name, a skipped int, then its struct.
        /// </summary>
        private static List<byte> MapOutput(CoreItem item, BindingList<HeaderItem> header)
        {
            List<byte> Output = new List<byte>();

            foreach (SaveObject stat in item.TheStats)
            {
                // Each key is the entry stat's name index, and its struct comes from the nested
                // item sharing the entry's Index.
                Output.AddRange(BitConverter.GetBytes(stat.PropertyName));
                Output.AddRange(BitConverter.GetBytes(0));
                Output.AddRange(FieldOutput(item.TheSubs.Find(x => x.Index == stat.Index), header));
            }

            return Output;
        }

        /// <summary>
        /// Each row's name and count, then its fields.
        /// </summary>
        private static List<byte> TableOutput(CoreItem item, BindingList<HeaderItem> header)
        {
            List<byte> Output = new List<byte>();

            foreach (SaveObject stat in item.TheStats)
            {
                Output.AddRange(BitConverter.GetBytes(stat.PropertyName));
                // The row's count is kept as decimal text in Value and written as an int.
                Output.AddRange(BitConverter.GetBytes(Convert.ToInt32(stat.Value)));
                Output.AddRange(FieldOutput(item.TheSubs.Find(x => x.Index == stat.Index), header));
            }

            return Output;
        }

        /// <summary>
        /// The 9 bytes before a plain value: its size, a zero and a zero byte.
        /// </summary>
        private static List<byte> PlainHeader(int size)
        {
            List<byte> Output = new List<byte>();
            // Used by the Int, Name, Object, Str and Text property cases.
            Output.AddRange(BitConverter.GetBytes(size));
            Output.AddRange(new byte[5]);
            return Output;
        }

        /// <summary>
        /// A length-prefixed string: single-byte when every character is ASCII, else UTF-16 with a
        /// negative length; both count their null. An empty string is a length of 0.
        /// </summary>
        private static List<byte> TextOutput(string value)
        {
            List<byte> Output = new List<byte>();

            // ReadLengthPrefixedString returns "" for a length of 0, so nothing follows it.
            if (value.Length == 0)
            {
                Output.AddRange(BitConverter.GetBytes(0));
            }
            else if (value.All(c => c < 128))
            {
                // Reached only when every character is below 128, so Encoding.ASCII keeps each
                // one: "alpha" becomes length 6, 5 bytes and a null, 10 bytes.
                Output.AddRange(AsciiOutput(value));
            }
            else
            {
                // The length counts UTF-16 code units plus the null, so "grüß" gives -5, 8 bytes
                // of text and 2 null bytes; ReadLengthPrefixedString reads back -5 * -2 - 2 = 8
                // bytes.
                Output.AddRange(BitConverter.GetBytes(-(value.Length + 1)));
                Output.AddRange(Encoding.Unicode.GetBytes(value));
                Output.AddRange(new byte[2]);
            }

            return Output;
        }

        /// <summary>
        /// A single-byte string whose length counts its null.
        /// </summary>
        private static List<byte> AsciiOutput(string value)
        {
            List<byte> Output = new List<byte>();
            // Encoding.ASCII writes '?' for any character above 127; TextOutput sends only
            // all-ASCII text here.
            Output.AddRange(BitConverter.GetBytes(value.Length + 1));
            Output.AddRange(Encoding.ASCII.GetBytes(value));
            Output.Add(0);
            return Output;
        }

        /// <summary>
        /// Floats joined by " = ", read back with the culture that wrote them.
        /// </summary>
        private static List<byte> FloatOutput(string value)
        {
            List<byte> Output = new List<byte>();

            // " = " is matched as a whole; empty parts are kept, so text like "1.5 = " passes ""
            // to Convert.ToSingle, which throws.
            foreach (string number in value.Split(new[] { " = " }, StringSplitOptions.None))
            {
                // Parsed with the current culture, so a culture with a comma decimal separator
                // reads its own "1,5".
                Output.AddRange(BitConverter.GetBytes(Convert.ToSingle(number)));
            }

            return Output;
        }

        /// <summary>
        /// Turns pairs of hex digits, in either case, into bytes: "ABCD" gives 0xAB, 0xCD. Length /
        /// 2 drops an odd last digit, so "ABC" gives only 0xAB, and a pair that is not hex makes
        /// Convert.ToByte throw.
        /// </summary>
        private static byte[] HexOutput(string value)
        {
            byte[] Output = new byte[value.Length / 2];

            for (int c = 0; c < Output.Length; c++)
            {
                Output[c] = Convert.ToByte(value.Substring(c * 2, 2), 16);
            }

            return Output;
        }
    }
}
