// Namespace that only a `using` line names (TournamentInfoEditPanel.cs): a namespace exists in C# only when it holds a type.
namespace Common { internal static class ViewsNamespaceMarker { } }
