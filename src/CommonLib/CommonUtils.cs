/*
 * Shared callback delegate types, plus conversion between strings and UTF-8 bytes.
 */
using System.Text;

namespace CommonLib
{
    public class CommonUtils
    {
        public delegate void GenericCallback();
        public delegate void GenericCallbackWithData(object data);

        public static string byteArrayToString(byte[] data)
        {
            // Invalid UTF-8 bytes decode to the replacement character instead of throwing.
            return Encoding.UTF8.GetString(data);
        }

        public static byte[] stringToByteArray(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }
    }
}
