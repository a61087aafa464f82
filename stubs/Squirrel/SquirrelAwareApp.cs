// Stand-in for the Squirrel library (Squirrel.SquirrelAwareApp): written from this client's callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Squirrel;

public static class SquirrelAwareApp
{
    /// <summary>
    /// The installer starts the app with "--squirrel-install|updated|obsolete|uninstall version":
    /// the matching callback runs (if given) and the process exits. Otherwise onEveryRun runs,
    /// with firstRun true for "--squirrel-firstrun".
    /// </summary>
    public static void HandleEvents(
        Action<SemanticVersion, IAppTools> onInitialInstall = null,
        Action<SemanticVersion, IAppTools> onAppUpdate = null,
        Action<SemanticVersion, IAppTools> onAppObsoleted = null,
        Action<SemanticVersion, IAppTools> onAppUninstall = null,
        Action<SemanticVersion, IAppTools, bool> onEveryRun = null)
    {
        var args = Environment.GetCommandLineArgs().Skip(1).ToArray();
        var tools = new AppTools();
        var hooks = new Dictionary<string, Action<SemanticVersion, IAppTools>>
        {
            ["--squirrel-install"] = onInitialInstall,
            ["--squirrel-updated"] = onAppUpdate,
            ["--squirrel-obsolete"] = onAppObsoleted,
            ["--squirrel-uninstall"] = onAppUninstall
        };

        if (args.Length > 0 && hooks.TryGetValue(args[0], out var hook))
        {
            var version = args.Length > 1 ? SemanticVersion.Parse(args[1]) : UpdateManager.CurrentVersion();
            hook?.Invoke(version, tools);
            Environment.Exit(0);
        }

        onEveryRun?.Invoke(UpdateManager.CurrentVersion(), tools, args.Length > 0 && args[0] == "--squirrel-firstrun");
    }
}
