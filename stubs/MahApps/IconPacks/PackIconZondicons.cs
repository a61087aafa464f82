// Stand-in for the MahApps.Metro.IconPacks library (MahApps.Metro.IconPacks.PackIconZondicons and
// PackIconZondiconsKind): written from this client's callers.
namespace MahApps.Metro.IconPacks;

public class PackIconZondicons : PackIconBase<PackIconZondiconsKind>
{
}

/// <summary>
/// Only the kinds the client names.
/// </summary>
public enum PackIconZondiconsKind
{
    None,
    Lock
}
