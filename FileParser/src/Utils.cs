using System;
using System.IO;
using System.Text;

namespace FileParser
{
    public static class Utils
    {
        /// <summary>
        /// When true, the readers append their steps to Log.txt.
        /// </summary>
        public static bool Debugging;

        /// <summary>
        /// Reads an int length and then the text: a positive length counts single-byte characters
        /// with a null, a negative one UTF-16 characters with a 2-byte null. The null is dropped.
        /// </summary>
        public static string ReadLengthPrefixedString(this BinaryReader reader)
        {
            int length = reader.ReadInt32();

            if (length > 0)
            {
                string text = new string(reader.ReadChars(length - 1));
                reader.ReadByte();
                return text;
            }
            if (length < 0)
            {
                string text = Encoding.Unicode.GetString(reader.ReadBytes(length * -2 - 2));
                reader.ReadBytes(2);
                return text;
            }
            return "";
        }
    }
}
