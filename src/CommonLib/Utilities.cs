/*
 * Forwards GetTimeDifference unchanged to the global Utilities class.
 */
namespace CommonLib
{
    public static class Utilities
    {
        public static long GetTimeDifference(string localStoreName)
        {
            // Inside CommonLib, plain Utilities would name this class and call itself, so global::
            // is needed.
            return global::Utilities.GetTimeDifference(localStoreName);
        }
    }
}
