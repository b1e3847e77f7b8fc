// Stand-in for Michsky's Modern UI Pack: the app only names its namespace in a using line and calls nothing in it.
namespace Michsky.UI.ModernUIPack
{
    internal static class NamespaceHolder { }
}
