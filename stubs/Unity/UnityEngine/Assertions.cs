// Stand-in for UnityEngine.Assertions: only a using line names it.
namespace UnityEngine.Assertions
{
    internal static class Assert { }
}
