// Stand-in for the MahApps.Metro.IconPacks library (MahApps.Metro.IconPacks.PackIconRPGAwesome and
// PackIconRPGAwesomeKind): written from this client's callers.
namespace MahApps.Metro.IconPacks;

public class PackIconRPGAwesome : PackIconBase<PackIconRPGAwesomeKind>
{
}

/// <summary>
/// Only the kinds the client names.
/// </summary>
public enum PackIconRPGAwesomeKind
{
    None,
    FireFlower
}
