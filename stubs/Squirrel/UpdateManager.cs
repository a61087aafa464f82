// Stand-in for the Squirrel library (Squirrel.UpdateManager): written from this client's callers.
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Squirrel;

/// <summary>
/// Updates an app installed in the installer's layout: the app runs from {root}/app-{version}/
/// and {root}/Update.exe exists. Releases come from the feed {url}/RELEASES; an update is the
/// newest full package above the running version, unpacked into {root}/app-{version}/.
/// </summary>
public class UpdateManager : IDisposable
{
    private readonly string _url;
    private readonly HttpClient _http = new HttpClient();

    public UpdateManager(string urlOrPath)
    {
        _url = urlOrPath.TrimEnd('/');
    }

    public bool IsInstalledApp => RootDirectory != null;

    /// <summary>
    /// The install root when this app runs from an installed layout, else null.
    /// </summary>
    internal static string RootDirectory
    {
        get
        {
            var appDirectory = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            var isInstalled = appDirectory.Name.StartsWith("app-", StringComparison.OrdinalIgnoreCase)
                && appDirectory.Parent != null
                && File.Exists(Path.Combine(appDirectory.Parent.FullName, "Update.exe"));
            return isInstalled ? appDirectory.Parent.FullName : null;
        }
    }

    /// <summary>
    /// The installed version, or else the entry assembly's version.
    /// </summary>
    internal static SemanticVersion CurrentVersion()
    {
        var version = Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(0, 0);
        return InstalledVersion() ?? new SemanticVersion(version.Major, version.Minor, Math.Max(version.Build, 0));
    }

    /// <summary>
    /// The version in the name of the app-{version} folder, or null when not installed.
    /// </summary>
    public SemanticVersion CurrentlyInstalledVersion()
    {
        return InstalledVersion();
    }

    /// <summary>
    /// Downloads and unpacks the newest release above the running one, reporting 0-100. Returns
    /// null when the app is not installed or the feed has nothing newer.
    /// </summary>
    public async Task<ReleaseEntry> UpdateApp(Action<int> progress = null)
    {
        progress?.Invoke(0);
        var current = CurrentlyInstalledVersion();
        if (current == null)
        {
            return null;
        }

        var feed = await _http.GetStringAsync(_url + "/RELEASES");
        var newest = feed.Split('\n')
            .Select(ReleaseEntry.ParseReleaseEntry)
            .Where(entry => entry != null && !entry.IsDelta && entry.Version > current)
            .OrderByDescending(entry => entry.Version)
            .FirstOrDefault();
        if (newest == null)
        {
            progress?.Invoke(100);
            return null;
        }

        progress?.Invoke(10);
        var package = await _http.GetByteArrayAsync(_url + "/" + Uri.EscapeDataString(newest.Filename));
        if (!string.Equals(Convert.ToHexString(SHA1.HashData(package)), newest.SHA1, StringComparison.OrdinalIgnoreCase))
        {
            throw new InvalidDataException($"{newest.Filename} does not match the SHA1 in the feed.");
        }

        progress?.Invoke(70);
        var root = RootDirectory;
        Directory.CreateDirectory(Path.Combine(root, "packages"));
        await File.WriteAllBytesAsync(Path.Combine(root, "packages", newest.Filename), package);
        Unpack(package, Path.Combine(root, "app-" + newest.Version));
        progress?.Invoke(100);
        return newest;
    }

    /// <summary>
    /// Starts this executable again, from the newest installed app-{version} folder when there is
    /// one, with the same arguments, and exits this process.
    /// </summary>
    public static void RestartApp()
    {
        var exe = Environment.ProcessPath;
        var root = RootDirectory;
        if (root != null)
        {
            var exeName = Path.GetFileName(exe);
            var newest = Directory.GetDirectories(root, "app-*")
                .Select(folder => (Folder: folder, Version: ParseAppFolder(folder)))
                .Where(app => app.Version != null && File.Exists(Path.Combine(app.Folder, exeName)))
                .OrderByDescending(app => app.Version)
                .FirstOrDefault();
            if (newest.Folder != null)
            {
                exe = Path.Combine(newest.Folder, exeName);
            }
        }

        Process.Start(exe, Environment.GetCommandLineArgs().Skip(1));
        Environment.Exit(0);
    }

    public void Dispose()
    {
        _http.Dispose();
    }

    /// <summary>
    /// Copies the package's lib/{framework}/ files into the folder.
    /// </summary>
    private static void Unpack(byte[] package, string folder)
    {
        using var zip = new ZipArchive(new MemoryStream(package));
        foreach (var entry in zip.Entries.Where(e => e.FullName.StartsWith("lib/") && e.Name.Length > 0))
        {
            var parts = entry.FullName.Split('/');
            if (parts.Length < 3)
            {
                continue;
            }

            var target = Path.Combine(folder, Path.Combine(parts.Skip(2).ToArray()));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            entry.ExtractToFile(target, true);
        }
    }

    private static SemanticVersion InstalledVersion()
    {
        return RootDirectory != null ? ParseAppFolder(AppContext.BaseDirectory) : null;
    }

    /// <summary>
    /// "{root}/app-1.2.3" gives 1.2.3; any other folder name gives null.
    /// </summary>
    private static SemanticVersion ParseAppFolder(string folder)
    {
        var name = Path.GetFileName(folder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
        return name.StartsWith("app-", StringComparison.OrdinalIgnoreCase)
            && SemanticVersion.TryParse(name.Substring("app-".Length), out var version)
                ? version
                : null;
    }
}
