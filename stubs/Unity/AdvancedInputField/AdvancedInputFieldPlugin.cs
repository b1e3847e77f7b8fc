// Stand-in for Advanced Input Field: the app only names its namespace AdvancedInputFieldPlugin in a using line and calls nothing in it.
namespace AdvancedInputFieldPlugin
{
    internal static class NamespaceHolder { }
}
