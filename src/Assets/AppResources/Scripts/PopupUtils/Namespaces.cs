// Namespace that only a `using` line names (BasePopup.cs): a namespace exists in C# only when it holds a type.
namespace Http { internal static class ViewsNamespaceMarker { } }
