// Stand-in for the MahApps.Metro.IconPacks library (MahApps.Metro.IconPacks.PackIconOcticons and
// PackIconOcticonsKind): written from this client's callers.
namespace MahApps.Metro.IconPacks;

public class PackIconOcticons : PackIconBase<PackIconOcticonsKind>
{
}

/// <summary>
/// Only the kinds the client names.
/// </summary>
public enum PackIconOcticonsKind
{
    None,
    BellFill,
    Flame
}
