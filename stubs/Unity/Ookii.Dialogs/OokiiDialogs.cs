// Stand-in for Ookii.Dialogs: the app only names its namespace in a using line and calls nothing in it.
namespace Ookii.Dialogs
{
    internal static class NamespaceHolder { }
}
