// Namespace that only a `using` line names (MessageID.cs); the declaration alone makes it exist.
namespace Abstraction
{
}
