// Stand-in for the Squirrel library (Squirrel.IAppTools): written from this client's callers.
namespace Squirrel;

/// <summary>
/// Helpers handed to the SquirrelAwareApp callbacks.
/// </summary>
public interface IAppTools
{
    void CreateShortcutForThisExe(ShortcutLocation location);

    void RemoveShortcutForThisExe(ShortcutLocation location);

    void SetProcessAppUserModelId();
}
