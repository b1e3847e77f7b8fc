// Namespace that only a `using` line names (FullTournamentCheatDetectionDataRow.cs): a namespace exists in C# only when it holds a type.
namespace ClientCommon { internal static class ViewsNamespaceMarker { } }
