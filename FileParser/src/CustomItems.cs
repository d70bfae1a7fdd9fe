/*
 * Parses tagged property data from a shared BinaryReader into a tree of CoreItem objects.
 * StructItem does most of the work. It loops over fields until one of these stops it: its byte
 * budget runs out, the stream ends, a field count is reached, or a repeated tag appears. It adds
 * one SaveObject per field to TheStats and hands nested data to ArrayItem, MapItem, TableItem or a
 * recursive StructItem in TheSubs. MapItem and TableItem build one StructItem per entry or row.
 * Every parser advances the same reader, so each one must consume exactly its own bytes for the
 * caller's next read to line up. Tags are indexes into the header name list.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;

namespace FileParser
{
    public class StructItem : CoreItem
    {
        /// <summary>
        /// thelength caps the bytes read from the starting position. substruct is a header index
        /// whose name can select raw-value decoding. statCount limits the number of entries (-1
        /// means no limit). statCounter turns on the stop-on-repeated-tag mode. cattype is only
        /// stored as PropertyType.
        /// </summary>
        public StructItem(int i, BinaryReader reader, BindingList<HeaderItem> header, int thelength, int arrayname, int substruct, int statCount = -1, int cattype = 0, bool statCounter = false) : base(i, arrayname)
        {
            if (Utils.Debugging)
            {
                File.AppendAllText("Log.txt", header[substruct].String + " - Begin " + reader.BaseStream.Position + " \n");
            }

            this.PropertyType = cattype;
            SubStruct = substruct;
            int check;
            int subLength;
            int statQuantity = 0;
            // endSpace is an absolute position: starting at 100 with thelength 40, the loop stops
            // at 140.
            int endSpace = (int)reader.BaseStream.Position + thelength;
            int currentStat = 0;
            bool EndCounter = false;

            // Each pass needs at least 5 bytes left in the stream. With a stream length of 200,
            // the loop stops once the position reaches 196.
            while (reader.BaseStream.Position < endSpace && reader.BaseStream.Position < reader.BaseStream.Length - 4 &&
                ((statCount == -1 || statQuantity < statCount) && !EndCounter))
            {
                if (Utils.Debugging)
                {
                    File.AppendAllText("Log.txt", header[substruct].String + " - Begin " + reader.BaseStream.Position + " \n");
                }

                //Are a struct within a struct?
                switch (header[SubStruct].String)
                {
                    // SubStruct never changes inside the loop. If its name is one of these struct
                    // names, every pass takes this switch and no field tags are read. Each hex
                    // case reads up to thelength bytes at once, clamped by Available, and stores
                    // them as uppercase hex without dashes: bytes 0A 1B become "0A1B". That single
                    // read usually reaches endSpace in one pass.
                    case "Vector2D":
                        TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = SubStruct, PropertyType = SubStruct, Value = BitConverter.ToString(reader.ReadBytes(Available(reader, thelength))).Replace("-", string.Empty) });
                        statQuantity++;
                        continue;
                    case "Color":
                        TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = SubStruct, PropertyType = SubStruct, Value = BitConverter.ToString(reader.ReadBytes(Available(reader, thelength))).Replace("-", string.Empty) });
                        statQuantity++;
                        continue;
                    case "Box":
                        TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = SubStruct, PropertyType = SubStruct, Value = BitConverter.ToString(reader.ReadBytes(Available(reader, thelength))).Replace("-", string.Empty) });
                        statQuantity++;
                        continue;
                    case "VectorMaterialInput":
                        TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = SubStruct, PropertyType = SubStruct, Value = BitConverter.ToString(reader.ReadBytes(Available(reader, thelength))).Replace("-", string.Empty) });
                        statQuantity++;
                        continue;
                    case "ScalarMaterialInput":
                        TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = SubStruct, PropertyType = SubStruct, Value = BitConverter.ToString(reader.ReadBytes(Available(reader, thelength))).Replace("-", string.Empty) });
                        statQuantity++;
                        continue;
                    case "ColorMaterialInput":
                        TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = SubStruct, PropertyType = SubStruct, Value = BitConverter.ToString(reader.ReadBytes(Available(reader, thelength))).Replace("-", string.Empty) });
                        statQuantity++;
                        continue;
                    case "Guid":
                        TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = SubStruct, PropertyType = SubStruct, Value = BitConverter.ToString(reader.ReadBytes(Available(reader, thelength))).Replace("-", string.Empty) });
                        statQuantity++;
                        continue;
                    case "ItemsBitArray":
                        TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = SubStruct, PropertyType = SubStruct, Value = BitConverter.ToString(reader.ReadBytes(Available(reader, thelength))).Replace("-", string.Empty) });
                        statQuantity++;
                        continue;
                    // Reads three floats (12 bytes) per pass, joined with " = ". The continue
                    // re-tests the loop bounds, so thelength 24 yields two entries. Operands are
                    // evaluated left to right, so the text keeps the stored component order.
                    case "Vector":
                        TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = SubStruct, PropertyType = SubStruct, Value = (reader.ReadSingle().ToString() + " = " +
                            reader.ReadSingle().ToString() + " = " + reader.ReadSingle().ToString()) });
                        statQuantity++;
                        continue;
                    // Four floats, so 16 bytes per pass.
                    case "Vector4":
                        TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = SubStruct, PropertyType = SubStruct, Value = (reader.ReadSingle().ToString() + " = " +
                            reader.ReadSingle().ToString() + " = " + reader.ReadSingle().ToString() + " = " + reader.ReadSingle().ToString()) });
                        statQuantity++;
                        continue;
                    // Initializer members run in written order, so Value4 takes the 3 bytes before
                    // Value and Value2 read their floats.
                    case "RichCurveKey":
                        // Reads 3 raw bytes and then two groups of three floats, 27 bytes in all.
                        TheStats.Add(new SaveObject
                        {
                            Index = statQuantity,
                            PropertyName = SubStruct,
                            PropertyType = SubStruct,
                            Value4 = (BitConverter.ToString(reader.ReadBytes(3)).Replace("-", string.Empty)),
                            Value = (reader.ReadSingle().ToString() + " = " + reader.ReadSingle().ToString() + " = " +
                            reader.ReadSingle().ToString()),
                            Value2 = (reader.ReadSingle().ToString() + " = " + reader.ReadSingle().ToString() + " = " +
                            reader.ReadSingle().ToString())
                        });
                        statQuantity++;
                        continue;
                    // Same 12-byte, three-float layout as Vector.
                    case "Rotator":
                        TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = SubStruct, PropertyType = SubStruct, Value = (reader.ReadSingle().ToString() + " = " +
                            reader.ReadSingle().ToString() + " = " + reader.ReadSingle().ToString()) });
                        statQuantity++;
                        continue;
                    // Rotation, LinearColor and Quat each consume four floats, 16 bytes per pass.
                    case "Rotation":
                        TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = SubStruct, PropertyType = SubStruct, Value = (reader.ReadSingle().ToString() + " = " +
                            reader.ReadSingle().ToString() + " = " + reader.ReadSingle().ToString() + " = " + reader.ReadSingle().ToString()) });
                        statQuantity++;
                        continue;
                    case "LinearColor":
                        TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = SubStruct, PropertyType = SubStruct, Value = (reader.ReadSingle().ToString() + " = " +
                            reader.ReadSingle().ToString() + " = " + reader.ReadSingle().ToString() + " = " + reader.ReadSingle().ToString()) });
                        statQuantity++;
                        continue;
                    case "Quat":
                        TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = SubStruct, PropertyType = SubStruct, Value = (reader.ReadSingle().ToString() + " = " +
                            reader.ReadSingle().ToString() + " = " + reader.ReadSingle().ToString() + " = " + reader.ReadSingle().ToString()) });
                        statQuantity++;
                        continue;
                    // When thelength is over 4, three ints are read in initializer order: the
                    // first goes to Value2, the second to Change and the third to Value3. A length
                    // of 4 or less consumes one int and adds an entry with no values.
                    case "GameplayTagContainer":
                        if (thelength > 4)
                        {
                            TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = SubStruct, PropertyType = SubStruct, Value2 = Convert.ToString(reader.ReadInt32()), Change = reader.ReadInt32(), Value3 = Convert.ToString(reader.ReadInt32()) });
                        }
                        else
                        {
                            reader.ReadInt32();
                            TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = SubStruct, PropertyType = SubStruct });
                        }
                        statQuantity++;
                        continue;
                }

                //Standard struct format: It's a bucket entered into array list.
                check = reader.ReadInt32();
                // In counting mode, meeting the first field's tag again means the next entry has
                // begun. The loop ends and the position steps back 4 bytes so the caller reads
                // that tag itself. For example, a map entry whose first field has tag 12 stops
                // when the next 12 appears.
                if (statCounter && currentStat == check)
                {
                    EndCounter = true;
                    reader.BaseStream.Position -= 4;
                }
                else
                {
                    if (Utils.Debugging)
                    {
                        File.AppendAllText("Log.txt", header[check].String + " -Struct " + reader.BaseStream.Position + "\n");
                    }

                    //If initializing basic stat counting
                    if (statCounter && currentStat == 0)
                    {
                        // Stores the first field's name index as the marker for the repeat check
                        // above.
                        currentStat = check;
                    }

                    //Is the buckets end?
                    reader.ReadInt32();

                    //I am None, stop counting, and add ending of file.
                    if (header[check].String == "None")
                    {
                        // A "None" name ends a field list. It is recorded with no value and
                        // nothing more is read for it. Only in counting mode does it stop the
                        // loop; otherwise reading continues toward endSpace.
                        TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = check, PropertyType = check });
                        statQuantity++;
                        if (statCounter)
                        {
                            EndCounter = true;
                        }
                        continue;
                    }

                    // The type name chosen here selects the payload decoder below. If the name
                    // matches no case, no payload is consumed, but statQuantity still advances.
                    int subcheck = reader.ReadInt32();
                    if (Utils.Debugging)
                    {
                        File.AppendAllText("Log.txt", header[subcheck].String + " -Type " + reader.BaseStream.Position + "\n");
                    }

                    reader.ReadInt32();

                    //Stat structure times, find out struct type and how many bytes needed to be read.
                    switch (header[subcheck].String)
                    {
                        // Header after the type: data length, a zero, the element type name, 5
                        // skipped bytes, then the element count. subLength - 4 is passed because
                        // the count int was already taken from the data length.
                        case "ArrayProperty":
                            subLength = reader.ReadInt32();
                            reader.ReadInt32(); //'0'
                            int countUnknown = reader.ReadInt32(); //Element type name.
                            reader.ReadBytes(5);
                            int subcheck2 = reader.ReadInt32();
                            TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = check, PropertyType = subcheck, Change = countUnknown });
                            TheSubs.Add(new ArrayItem(statQuantity, reader, header, subLength - 4, check, countUnknown, subcheck2));
                            break;
                        // Skips 4 bytes, keeps the next int as TheType and skips a byte. Then
                        // comes a length-prefixed string whose length counts a trailing
                        // terminator: length 6 reads 5 chars and then the 1 terminator byte, while
                        // length 0 gives "" and reads nothing more.
                        case "AssetObjectProperty":
                            reader.ReadBytes(4);
                            int assetCheck = reader.ReadInt32();
                            reader.ReadByte();
                            subLength = reader.ReadInt32();
                            TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = check, PropertyType = subcheck, Value = (subLength > 0 ? new string(reader.ReadChars(Available(reader, subLength - 1))) : ""), TheType = assetCheck });
                            if (subLength > 0)
                            {
                                reader.ReadByte();
                            }
                            break;
                        // The value byte comes after 8 header bytes and is followed by one more
                        // byte, which is skipped. The value is stored as text, such as "1".
                        case "BoolProperty":
                            reader.ReadBytes(8);
                            TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = check, PropertyType = subcheck, Value = Convert.ToString(reader.ReadByte()) });
                            reader.ReadByte();
                            break;
                        // intcheck is the payload size. The payload is zero-padded or cut to 8
                        // bytes so BitConverter.ToInt64 can read it: size 1 with byte 05 gives 5,
                        // stored as text in Value. Other sizes go to Change through
                        // Convert.ToInt32, which throws OverflowException for values outside int
                        // range.
                        case "ByteProperty":
                            int intcheck = reader.ReadInt32();
                            reader.ReadInt32();
                            int bytecheck = reader.ReadInt32();
                            reader.ReadBytes(5);
                            byte[] buffer = reader.ReadBytes(Available(reader, intcheck));
                            Array.Resize(ref buffer, 8);
                            if (intcheck == 1)
                            {
                                TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = check, PropertyType = subcheck, Value = Convert.ToString(BitConverter.ToInt64(buffer, 0)), TheType = bytecheck });
                            }
                            else
                            {
                                TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = check, PropertyType = subcheck, Change = Convert.ToInt32(BitConverter.ToInt64(buffer, 0)), TheType = bytecheck });
                            }

                            break;
                        // After 4 skipped bytes, the next int is kept as TheType. One more byte is
                        // skipped, then the float is stored as text.
                        case "FloatProperty":
                            reader.ReadBytes(4);
                            int floatCheck = reader.ReadInt32();
                            reader.ReadByte();
                            TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = check, PropertyType = subcheck, Value = Convert.ToString(reader.ReadSingle()), TheType = floatCheck });
                            break;
                        // The int payload starts after 9 skipped bytes.
                        case "IntProperty":
                            reader.ReadBytes(9);
                            TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = check, PropertyType = subcheck, Value = Convert.ToString(reader.ReadInt32()) });
                            break;
                        // subLength bounds the MapItem, which starts reading right after the key
                        // type index mapCheck.
                        case "MapProperty":
                            subLength = reader.ReadInt32();
                            reader.ReadChars(9);
                            int mapCheck = reader.ReadInt32();
                            TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = check, PropertyType = subcheck, TheType = mapCheck });
                            TheSubs.Add(new MapItem(statQuantity, reader, header, subLength, check, mapCheck));
                            break;
                        case "NameProperty":
                            if (Utils.Debugging)
                            {
                                File.AppendAllText("Log.txt", header[check].String + " -Struct " + reader.BaseStream.Position + "\n");
                            }
                            // subLength is read but the payload has a fixed size. After 5 skipped
                            // bytes, two ints go to Change and then TheType, in initializer order.
                            subLength = reader.ReadInt32();
                            reader.ReadBytes(5);
                            TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = check, PropertyType = subcheck, Change = reader.ReadInt32(), TheType = reader.ReadInt32() });
                            if (Utils.Debugging)
                            {
                                File.AppendAllText("Log.txt", header[check].String + " -Struct " + reader.BaseStream.Position + "\n");
                            }
                            break;
                        case "ObjectProperty":
                            int tabstruct;
                            int tabCount;
                            int catMetaCheck;
                            // A field named "RowStruct" starts a table. Its row struct link and row
                            // count go to TableItem, which reads the rows straight after, passing
                            // the outer thelength rather than a field length.
                            if (header[check].String == "RowStruct")
                            {
                                reader.ReadBytes(9);
                                tabstruct = reader.ReadInt32();
                                reader.ReadInt32();
                                reader.ReadInt32();
                                reader.ReadInt32();
                                tabCount = reader.ReadInt32();

                                // A zero link is stored as null.
                                TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = check, PropertyType = subcheck, Change = (tabstruct != 0 ? tabstruct : (int?)null) });

                                TheSubs.Add(new TableItem(statQuantity, reader, header, thelength, check, tabstruct, tabCount));
                            }
                            else
                            {
                                // Other object fields keep the link int in Change. A positive link
                                // such as 7 also gets the label "LINK TO CATEGORY 7" and TheType
                                // 7. A zero or negative link gets a null label and TheType 0.
                                reader.ReadBytes(9);
                                catMetaCheck = reader.ReadInt32();

                                TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = check, PropertyType = subcheck, Change = catMetaCheck, Value = ((catMetaCheck > 0) ? ("LINK TO CATEGORY " + catMetaCheck.ToString()) : null), TheType = ((catMetaCheck > 0) ? catMetaCheck : 0) });
                            }

                            if (Utils.Debugging)
                            {
                                File.AppendAllText("Log.txt", header[check].String + " -Struct " + reader.BaseStream.Position + "\n");
                            }
                            break;
                        // A negative subLength marks UTF-16 text: -5 reads 5*2-2 = 8 bytes (4
                        // chars) and then 2 terminator bytes. A positive one reads subLength-1
                        // chars and then one terminator byte below. Zero reads nothing.
                        case "StrProperty":
                            reader.ReadBytes(9);
                            subLength = reader.ReadInt32();
                            if (subLength < 0x00)
                            {
                                TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = check, PropertyType = subcheck, Value = Encoding.Unicode.GetString(reader.ReadBytes(Available(reader, subLength * -2 - 2))) });
                                reader.ReadBytes(2);
                            }
                            else
                            {
                                TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = check, PropertyType = subcheck, Value = (subLength > 0 ? new string(reader.ReadChars(Available(reader, subLength - 1))) : "") });
                            }

                            if (subLength > 0)
                            {
                                reader.ReadByte();
                            }
                            break;
                        // countUnknown is reused here for the struct type name. subcheck2 is the
                        // struct name index that the nested StructItem switches on. After these,
                        // 21 characters are skipped. The nested parser reads at most subLength
                        // bytes from the current position.
                        case "StructProperty":
                            subLength = reader.ReadInt32();
                            countUnknown = reader.ReadInt32(); //Type of struct within struct.
                            subcheck2 = reader.ReadInt32();
                            reader.ReadChars(21);
                            TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = check, PropertyType = subcheck, TheType = countUnknown, Change = subcheck2 });
                            TheSubs.Add(new StructItem(statQuantity, reader, header, subLength, check, subcheck2, -1, 0, false));
                            break;
                        // After 9 skipped chars and a save type int, a flag byte of 255 records
                        // "NULLBLANK" and reads nothing more. Otherwise two prefixed strings come
                        // before the text, which follows the same sign rule as StrProperty.
                        case "TextProperty":
                            string name;
                            string inn;
                            string text;
                            reader.ReadChars(9);
                            int saveType = reader.ReadInt32();
                            if (reader.ReadByte() == 255)
                            {
                                TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = check, PropertyType = subcheck, Value = "NULLBLANK" });
                            }
                            else
                            {
                                name = reader.ReadLengthPrefixedString();
                                inn = reader.ReadLengthPrefixedString();

                                subLength = reader.ReadInt32();
                                if (subLength > 0)
                                {
                                    text = new string(reader.ReadChars(Available(reader, subLength - 1)));
                                    reader.ReadByte();
                                }
                                else if (subLength < 0)
                                {
                                    text = Encoding.Unicode.GetString(reader.ReadBytes(Available(reader, subLength * -2 - 2)));
                                    reader.ReadBytes(2);
                                }
                                else
                                {
                                    text = "";
                                }

                                TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = check, PropertyType = subcheck, Value = text, Value2 = name, Value3 = inn, TheType = saveType });
                            }
                            break;
                        // The uint before the skipped byte is kept in Value2, and the one after it
                        // goes to Value.
                        case "UInt32Property":
                            reader.ReadBytes(4);
                            uint uintcheck = reader.ReadUInt32();
                            reader.ReadByte();
                            TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = check, PropertyType = subcheck, Value = Convert.ToString(reader.ReadUInt32()), Value2 = Convert.ToString(uintcheck) });
                            break;
                        case "UInt64Property":
                            // The payload is the 8 bytes that follow 17 skipped ones.
                            reader.ReadBytes(17);
                            TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = check, PropertyType = subcheck, Value = Convert.ToString(reader.ReadUInt64()) });
                            break;

                    }

                    // Counts each tagged field, including ones whose type was not recognised.
                    statQuantity++;
                }
            }

            // If parsing stops exactly 4 bytes before the stream end, a marker entry with only
            // Value set is appended. Any other end position adds nothing.
            if (reader.BaseStream.Position == reader.BaseStream.Length - 4)
            {
                TheStats.Add(new SaveObject { Value = "IGNORE NULLSPACE MARKER IGNORE" });
            }

        }

        /// <summary>
        /// Clamps a requested read to the bytes left in the stream. Asking for 10 with 4 left
        /// returns 4, and a position past the end returns 0.
        /// </summary>
        private static int Available(BinaryReader reader, int count)
        {
            long remaining = reader.BaseStream.Length - reader.BaseStream.Position;
            return count > remaining ? (int)Math.Max(remaining, 0) : count;
        }
    }
    public class MapItem : CoreItem
    {
        //For maps like amenity maps.
        public MapItem(int i, BinaryReader reader, BindingList<HeaderItem> header, int thelength, int tabname, int tabCount) : base(i, tabname)
        {
            if (Utils.Debugging)
            {
                File.AppendAllText("Log.txt", header[tabname].String + " - Map " + reader.BaseStream.Position + " \n");
            }

            int statQuantity = 0;
            // Entries are read only while more than 8 bytes remain before endSpace. A map of
            // length 100 starting at 0 stops adding entries once the position reaches 92.
            int endSpace = (int)reader.BaseStream.Position + thelength;

            // PropertyType becomes the header index of "MapProperty", or -1 when no such name
            // exists.
            PropertyType = header.IndexOf(header.Where(x => x.String == "MapProperty").FirstOrDefault());

            while (reader.BaseStream.Position < endSpace - 8)
            {
                // Each entry is a key name index, a skipped int, then a struct parsed in counting
                // mode with the map's own name as its struct type. That StructItem is given the
                // whole map length. It hands the reader back at the next entry only through the
                // repeat-tag or "None" stop.
                int check = reader.ReadInt32();
                reader.ReadInt32();
                TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = check, PropertyType = tabname, Change = tabname });
                TheSubs.Add(new StructItem(statQuantity, reader, header, thelength, check, tabname, -1, 0, true));
                statQuantity++;
            }
        }
    }
    public class TableItem : CoreItem
    {
        //For tables
        public TableItem(int i, BinaryReader reader, BindingList<HeaderItem> header, int thelength, int tabname, int tabstruct, int tabCount) : base(i, tabname)
        {
            if (Utils.Debugging)
            {
                File.AppendAllText("Log.txt", "\n" + Convert.ToString(reader.BaseStream.Position));
            }

            //Type 11 is TableItem, hopefully we don't break this later.
            PropertyType = 11;

            int statQuantity = 0;

            //Find out if this is a known or unknown number table.
            int CheckKnownName = 0;
            for (int typeIndex = 0; typeIndex < 103; typeIndex++)
            {
                // tabstruct is a negative link: tabstruct * -1 - 1 turns -3 into LinkArray index
                // 2, whose Connection is a header index naming the row struct. Every key from 0 to
                // 102 is tested, and the last one whose list holds that name wins. A match only at
                // key 0 leaves CheckKnownName at 0, which counts as unknown.
                if (SwitchTypes.tabCounts.ContainsKey(typeIndex) && SwitchTypes.tabCounts[typeIndex].Contains(header[ReadFile.LinkArray[tabstruct * -1 - 1].Connection].String))
                {
                    CheckKnownName = typeIndex;
                }
            }


            //I don't know what tab we have, but we donwanna break anything.
            if (CheckKnownName > 0)
            {
                if (Utils.Debugging)
                {
                    File.AppendAllText("Log.txt", header[ReadFile.LinkArray[tabstruct * -1 - 1].Connection].String + " - Known Table " + reader.BaseStream.Position + " \n");
                }

                // Each row starts with a name index and an int count, recorded as the row's entry,
                // followed by a StructItem for the row body. For a known table, the matched key
                // becomes that StructItem's statCount, so key 5 reads at most 5 entries per row.
                for (int row = 0; row < tabCount; row++)
                {
                    int checkname = reader.ReadInt32();
                    int checkcount = reader.ReadInt32();
                    TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = checkname, Value = Convert.ToString(checkcount) });
                    //Everything is a struct, Reader, length, PropertyName, PropertyType, SubStruct, TabCount
                    TheSubs.Add(new StructItem(statQuantity, reader, header, thelength, checkname, tabname, CheckKnownName));
                    statQuantity++;
                }
            }
            else
            {
                if (Utils.Debugging)
                {
                    File.AppendAllText("Log.txt", header[ReadFile.LinkArray[tabstruct * -1 - 1].Connection].String + " - Unknown Table " + reader.BaseStream.Position + " \n");
                }

                // Unknown tables read rows the same way but cap each row at 2 entries.
                for (int row = 0; row < tabCount; row++)
                {
                    int checkname = reader.ReadInt32();
                    int checkcount = reader.ReadInt32();
                    TheStats.Add(new SaveObject { Index = statQuantity, PropertyName = checkname, Value = Convert.ToString(checkcount) });
                    //Everything is a struct, Reader, length, PropertyName, PropertyType, SubStruct, TabCount
                    TheSubs.Add(new StructItem(statQuantity, reader, header, thelength, checkname, tabname, 2));
                    statQuantity++;
                }
            }
        }
    }
}
