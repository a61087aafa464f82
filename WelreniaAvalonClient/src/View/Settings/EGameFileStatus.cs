/*
 * Status values for a game file: unknown, missing, out of date, version match or patch removal.
 */
namespace Welrenia.Avalon.Client.View.Settings;

public enum EGameFileStatus
{
    Unknown,
    Missing,
    OutOfDate,
    VersionMatch,
    RemovePatch
}
