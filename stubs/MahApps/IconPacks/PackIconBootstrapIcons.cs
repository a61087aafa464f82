// Stand-in for the MahApps.Metro.IconPacks library (MahApps.Metro.IconPacks.PackIconBootstrapIcons and
// PackIconBootstrapIconsKind): written from this client's callers.
namespace MahApps.Metro.IconPacks;

public class PackIconBootstrapIcons : PackIconBase<PackIconBootstrapIconsKind>
{
}

/// <summary>
/// Only the kinds the client names.
/// </summary>
public enum PackIconBootstrapIconsKind
{
    None,
    PersonFill
}
