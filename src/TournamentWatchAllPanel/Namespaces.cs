// Namespace that only a `using` line names (TournamentWinnersDisplay.cs): a namespace exists in C# only when it holds a type.
namespace TournamentLobby { internal static class ViewsNamespaceMarker { } }
