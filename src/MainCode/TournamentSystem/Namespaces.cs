// Namespaces that only `using` lines name (TournamentResultPopup.cs, TournamentPrizeInfoView.cs): a namespace exists in C# only when it holds a type.
namespace DataContracts { internal static class ViewsNamespaceMarker { } }
namespace TournamentSystemContracts { internal static class ViewsNamespaceMarker { } }
namespace ExtensionMethods { internal static class ViewsNamespaceMarker { } }
