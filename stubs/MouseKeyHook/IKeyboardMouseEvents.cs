// Stand-in for the Gma.System.MouseKeyHook library (Gma.System.MouseKeyHook.IKeyboardMouseEvents):
// written from this client's callers.
namespace Gma.System.MouseKeyHook;

/// <summary>
/// A global keyboard and mouse hook; the client declares one but never creates it.
/// </summary>
public interface IKeyboardMouseEvents : global::System.IDisposable
{
}
