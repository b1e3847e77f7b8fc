/*
 * Typed wrappers over PlayerPrefs, with every key prefixed by NAME_PREFIX. Bools are stored as
 * ints 1 and 0, and longs as decimal strings. Each getter returns 0, false or "" for a missing
 * key. Set the prefix before the first read or write, since changing it points every call at
 * different keys. Store and read a key with the same type.
 */
using UnityEngine;

namespace CommonLib
{
    public static class LocalStorageUtils
    {
        // Key prefix, so that stage and production data stay apart
        public static string NAME_PREFIX { get; set; } = "";

        public static void storeLocally(string key, string value)
        {
            PlayerPrefs.SetString(NAME_PREFIX + key, value);
        }

        public static void storeLocally(string key, bool value)
        {
            // The reader treats any non-zero value as true, not only 1.
            PlayerPrefs.SetInt(NAME_PREFIX + key, value ? 1 : 0);
        }

        public static void storeLocally(string key, int value)
        {
            PlayerPrefs.SetInt(NAME_PREFIX + key, value);
        }

        public static void storeLocally(string key, long value)
        {
            // PlayerPrefs ints are 32-bit, so a long goes in as text: 5000000000 is stored as
            // "5000000000".
            PlayerPrefs.SetString(NAME_PREFIX + key, value.ToString());
        }

        public static void storeLocally(string key, float value)
        {
            PlayerPrefs.SetFloat(NAME_PREFIX + key, value);
        }

        public static string getStringValue(string key)
        {
            return PlayerPrefs.GetString(NAME_PREFIX + key, "");
        }

        public static bool getBooleanValue(string key)
        {
            return PlayerPrefs.GetInt(NAME_PREFIX + key, 0) != 0;
        }

        public static int getIntValue(string key)
        {
            return PlayerPrefs.GetInt(NAME_PREFIX + key, 0);
        }

        public static long getLongValue(string key)
        {
            // A missing key parses "0", while a key holding non-numeric text makes long.Parse
            // throw a FormatException.
            return long.Parse(PlayerPrefs.GetString(NAME_PREFIX + key, "0"));
        }

        public static float getFloatValue(string key)
        {
            return PlayerPrefs.GetFloat(NAME_PREFIX + key, 0f);
        }

        public static bool hasEntry(string key)
        {
            return PlayerPrefs.HasKey(NAME_PREFIX + key);
        }

        public static void clearData(string key)
        {
            // Only the prefixed key is deleted, so the same name under another prefix is left
            // alone.
            PlayerPrefs.DeleteKey(NAME_PREFIX + key);
        }
    }
}
