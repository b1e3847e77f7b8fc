// Stand-in for SimpleJSON: the app only names its namespace in a using line (src/Assets/Create/ProfileViewPopUp.cs) and parses nothing with it.
namespace SimpleJSON
{
    internal static class NamespaceHolder { }
}
