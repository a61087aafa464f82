// Stand-in for the Squirrel library (the IAppTools implementation handed to SquirrelAwareApp
// callbacks): written from this client's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Squirrel;

/// <summary>
/// Shortcuts (.lnk, made through the WScript.Shell COM object) and the AppUserModelID exist on
/// Windows only; elsewhere these calls do nothing. An installed app's shortcuts start it through
/// Update.exe --processStart, so they keep working after an update; otherwise they point at this
/// executable.
/// </summary>
internal sealed class AppTools : IAppTools
{
    private static string ExeName => Path.GetFileName(Environment.ProcessPath);

    public void CreateShortcutForThisExe(ShortcutLocation location)
    {
        if (!OperatingSystem.IsWindows())
        {
            return;
        }

        var root = UpdateManager.RootDirectory;
        foreach (var path in GetShortcutPaths(location))
        {
            dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
            dynamic link = shell.CreateShortcut(path);
            link.TargetPath = root != null ? Path.Combine(root, "Update.exe") : Environment.ProcessPath;
            link.Arguments = root != null ? $"--processStart \"{ExeName}\"" : string.Empty;
            link.WorkingDirectory = AppContext.BaseDirectory;
            link.IconLocation = Environment.ProcessPath;
            link.Save();
        }
    }

    public void RemoveShortcutForThisExe(ShortcutLocation location)
    {
        foreach (var path in GetShortcutPaths(location))
        {
            File.Delete(path);
        }
    }

    public void SetProcessAppUserModelId()
    {
        if (!OperatingSystem.IsWindows())
        {
            return;
        }

        var appName = Path.GetFileName(UpdateManager.RootDirectory ?? Path.GetFileNameWithoutExtension(ExeName));
        SetCurrentProcessExplicitAppUserModelID($"com.squirrel.{appName}.{Path.GetFileNameWithoutExtension(ExeName)}");
    }

    private static IEnumerable<string> GetShortcutPaths(ShortcutLocation location)
    {
        var name = Path.GetFileNameWithoutExtension(ExeName) + ".lnk";
        if (location.HasFlag(ShortcutLocation.StartMenu))
        {
            yield return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), name);
        }

        if (location.HasFlag(ShortcutLocation.Desktop))
        {
            yield return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), name);
        }
    }

    [DllImport("shell32.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
    private static extern void SetCurrentProcessExplicitAppUserModelID(string appId);
}
