// Sub-namespaces that only `using` lines name: a namespace exists in C# only when it holds a type.
namespace CommonLib.Popup { internal static class NamespaceMarker { } }
namespace CommonLib.Views { internal static class NamespaceMarker { } }
namespace CommonLib.WaitForUnity { internal static class NamespaceMarker { } }
namespace CommonLib.EventMessages_GameObject { internal static class NamespaceMarker { } }
namespace CommonLib.WaitForResult { internal static class NamespaceMarker { } }
namespace CommonLib.AsyncTask { internal static class NamespaceMarker { } }
namespace CommonLib.Async.AsyncOperations { internal static class NamespaceMarker { } }
namespace CommonLib.InspectorButtons { internal static class NamespaceMarker { } }
namespace CommonLib.Parsers { internal static class NamespaceMarker { } }
namespace CommonLib.SmartFox { internal static class NamespaceMarker { } }
