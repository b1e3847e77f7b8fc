// Namespaces that only `using` lines name (PuzzleOptionHandler.cs): a namespace exists in C# only when it holds a type.
namespace UI.Animation { internal static class ViewsNamespaceMarker { } }
namespace UI.Scene0 { internal static class ViewsNamespaceMarker { } }
