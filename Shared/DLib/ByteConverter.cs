/*
 * Converts strings, ints, longs, doubles and dates to a byte form whose first byte tags the type,
 * and reads such forms back into the typed value. Each ToByteArray overload passes its raw bytes
 * to Tagged, which prepends the tag; FromByteArray switches on that tag and checks the length.
 */
using System;
using System.Text;

namespace DLibCommon
{
    /// <summary>
    /// Converts values to the byte form DLib rows carry and back. The first byte names the type,
    /// so the stored value keeps it.
    /// </summary>
    public static class ByteConverter
    {
        /// <summary>
        /// Tag values written as the first byte; FromByteArray returns null for any other tag.
        /// </summary>
        private const byte TYPE_STRING = 1;
        private const byte TYPE_INT = 2;
        private const byte TYPE_INT64 = 3;
        private const byte TYPE_DOUBLE = 4;
        private const byte TYPE_DATETIME = 5;

        public static byte[] ToByteArray(string value)
        {
            return Tagged(TYPE_STRING, Encoding.UTF8.GetBytes(value));
        }

        public static byte[] ToByteArray(int value)
        {
            return Tagged(TYPE_INT, BitConverter.GetBytes(value));
        }

        public static byte[] ToByteArray(Int64 value)
        {
            return Tagged(TYPE_INT64, BitConverter.GetBytes(value));
        }

        public static byte[] ToByteArray(double value)
        {
            return Tagged(TYPE_DOUBLE, BitConverter.GetBytes(value));
        }

        public static byte[] ToByteArray(DateTime value)
        {
            // Only Ticks is stored, so a date read back has DateTimeKind Unspecified.
            return Tagged(TYPE_DATETIME, BitConverter.GetBytes(value.Ticks));
        }

        /// <summary>
        /// The value a byte form holds; null for bytes that are not one.
        /// </summary>
        public static object FromByteArray(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return null;
            }
            switch (bytes[0])
            {
                case TYPE_STRING: return Encoding.UTF8.GetString(bytes, 1, bytes.Length - 1);
                // A tag plus four bytes: ToByteArray(7) gives 2,7,0,0,0 on a little-endian
                // machine; any other length gives null.
                case TYPE_INT: return bytes.Length == 5 ? (object)BitConverter.ToInt32(bytes, 1) : null;
                case TYPE_INT64: return bytes.Length == 9 ? (object)BitConverter.ToInt64(bytes, 1) : null;
                case TYPE_DOUBLE: return bytes.Length == 9 ? (object)BitConverter.ToDouble(bytes, 1) : null;
                case TYPE_DATETIME: return bytes.Length == 9 ? (object)new DateTime(BitConverter.ToInt64(bytes, 1)) : null;
                default: return null;
            }
        }

        /// <summary>
        /// Builds a new array one byte longer, with the tag at index 0 and the data after it.
        /// </summary>
        private static byte[] Tagged(byte type, byte[] data)
        {
            byte[] result = new byte[data.Length + 1];
            result[0] = type;
            Buffer.BlockCopy(data, 0, result, 1, data.Length);
            return result;
        }
    }
}
