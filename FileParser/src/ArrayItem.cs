/*
 * Parses one array property from a reader positioned at its payload, turning each element into
 * SaveObject rows in TheStats and, for struct arrays, also into StructItem children in TheSubs.
 * The element type's name is looked up in the shared header name list by index, and that name
 * picks the decoding branch. Struct arrays are read until the payload's end, which is worked out
 * from the start position plus thelength. Every other type reads exactly arraycount elements. Each
 * element's Index is its position in the array, starting at 0.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace FileParser
{
    public class ArrayItem : CoreItem
    {
        public ArrayItem(int i, BinaryReader reader, BindingList<HeaderItem> header, int thelength, int arrayname, int arraytype, int arraycount) : base(i, arrayname)
        {
            // Debug output is appended to Log.txt in the working directory and records the array's
            // name and the stream position where the payload starts.
            if (Utils.Debugging)
            {
                File.AppendAllText("Log.txt", header[arrayname].String + " - Array " + reader.BaseStream.Position.ToString() + " \n");
            }

            int startpoint = (int)reader.BaseStream.Position;

            int t_len, subcount = 0, pos;
            // begin is the absolute end of the payload, not its start. For example, a payload at
            // position 1000 with thelength 300 gives 1300.
            int begin = startpoint + thelength;

            PropertyType = arraytype;

            // The header list is indexed by arraytype, so arraytype must be a valid index into it.
            switch (header[arraytype].String)
            {
                case "StructProperty":
                    
                    // This overwrites the local arrayname with an index read from the stream, and
                    // that index is what the element rows get. The base constructor has already
                    // stored the caller's value in PropertyName.
                    arrayname = reader.ReadInt32();
                    reader.ReadInt32();
                    reader.ReadInt32();
                    reader.ReadInt32();
                    // t_len is handed to every StructItem below as its length.
                    t_len = reader.ReadInt32();
                    int thetype = reader.ReadInt32();

                    // pos is stored in SubStruct, passed to each StructItem and copied into each
                    // row's Change.
                    pos = reader.ReadInt32();
                    SubStruct = pos;

                    // ReadChars skips 21 characters, not a byte count, so the bytes consumed
                    // depend on the reader's encoding.
                    reader.ReadChars(21);

                    // Elements are read while the position is more than four bytes short of the
                    // payload's end, so this loop leaves the payload's last four bytes unread. The
                    // loop only ends if each StructItem moves the reader forward.
                    while (reader.BaseStream.Position < (begin - 4))
                    {
                        TheStats.Add(new SaveObject { Index = subcount, PropertyName = arrayname, PropertyType = arraytype, Change = pos, TheType = thetype });

                        // The row and the StructItem built for one element share the same
                        // subcount, which ties them together by position.
                        TheSubs.Add(new StructItem(subcount, reader, header, t_len, pos, pos, -1, 0, true));

                        subcount++;
                    }

                    break;
                default:

                    // With arraycount 0 nothing is read, and the reader stays right after the
                    // header.
                    if (arraycount != 0)
                    {

                        for (int o = 0; o < arraycount; o++, subcount++)
                        {
                            // The type name is looked up again for each element, but it never
                            // changes inside the loop.
                            switch (header[arraytype].String)
                            {
                                case "AssetObjectProperty":

                                    // t_len counts a trailing terminator. The code reads t_len - 1
                                    // characters and then one more byte, so one byte is consumed
                                    // even when t_len is 0 or negative. For example, t_len 5 gives
                                    // a 4-character value and then one extra byte.
                                    t_len = reader.ReadInt32();
                                    TheStats.Add(new SaveObject { Index = subcount, PropertyName = arrayname, PropertyType = arraytype, Value = (t_len > 0) ? new string(reader.ReadChars(t_len - 1)) : "" });
                                    reader.ReadByte();
                                    break;
                                case "BoolProperty":

                                    // The byte is stored as decimal text, so 1 becomes "1".
                                    TheStats.Add(new SaveObject { Index = subcount, PropertyName = arrayname, PropertyType = arraytype, Value = Convert.ToString(reader.ReadByte()) });
                                    break;
                                case "ByteProperty":

                                    // Each element takes eight bytes: the first int goes into
                                    // Change, and the second is read and dropped.
                                    TheStats.Add(new SaveObject { Index = subcount, PropertyName = arrayname, PropertyType = arraytype, Change = reader.ReadInt32() });
                                    reader.ReadInt32();
                                    break;

                                case "FloatProperty":

                                    TheStats.Add(new SaveObject { Index = subcount, PropertyName = arrayname, PropertyType = arraytype, Value = Convert.ToString(reader.ReadSingle()) });
                                    break;

                                case "IntProperty":

                                    TheStats.Add(new SaveObject { Index = subcount, PropertyName = arrayname, PropertyType = arraytype, Value = Convert.ToString(reader.ReadInt32()) });
                                    break;

                                case "NameProperty":

                                    // The first int goes into Change, and the second is stored as
                                    // text in Value2.
                                    TheStats.Add(new SaveObject { Index = subcount, PropertyName = arrayname, PropertyType = arraytype, Change = reader.ReadInt32(), Value2 = Convert.ToString(reader.ReadInt32()) });
                                    break;
                                case "ObjectProperty":

                                    int pointm = reader.ReadInt32();
                                    // Only positive values are marked with Value "LINK TO
                                    // CATEGORY" and copied into TheType. Zero or negative values
                                    // leave Value null and TheType 0.
                                    TheStats.Add(new SaveObject { Index = subcount, PropertyName = arrayname, PropertyType = arraytype, Change = pointm, Value = ((pointm) > 0) ? "LINK TO CATEGORY" : null, TheType = (pointm > 0) ? pointm : 0 });
                                    break;
                                case "StrProperty":

                                    TheStats.Add(new SaveObject { Index = subcount, PropertyName = arrayname, PropertyType = arraytype, Value = reader.ReadLengthPrefixedString() });
                                    break;
                                case "TextProperty":

                                    int typeo = reader.ReadInt32();
                                    reader.ReadByte();

                                    // Object initializers run in written order, so the first
                                    // string read goes into Value2, the second into Value3 and the
                                    // third into Value.
                                    TheStats.Add(new SaveObject { Index = subcount, PropertyName = arrayname, PropertyType = arraytype, Value2 = reader.ReadLengthPrefixedString(), Value3 = reader.ReadLengthPrefixedString(), Value = reader.ReadLengthPrefixedString(), TheType = typeo });

                                    break;
                                default:

                                    // An unknown type name reads nothing, so the element adds no
                                    // row and the stream does not move.
                                    break;
                            }
                        }
                    }
                    break;
            }
        }
    }
}
