// Namespace that only a `using` line names (MoveRecorder.cs): a namespace exists in C# only when it holds a type.
namespace Chess.Game { internal static class ViewsNamespaceMarker { } }
