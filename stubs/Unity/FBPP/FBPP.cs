// Stand-in for FBPP (file based player prefs): the app only names its namespace in a using line and calls nothing in it.
namespace FBPP
{
    internal static class NamespaceHolder { }
}
