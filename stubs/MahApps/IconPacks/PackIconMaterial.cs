// Stand-in for the MahApps.Metro.IconPacks library (MahApps.Metro.IconPacks.PackIconMaterial and
// PackIconMaterialKind): written from this client's callers.
namespace MahApps.Metro.IconPacks;

public class PackIconMaterial : PackIconBase<PackIconMaterialKind>
{
}

/// <summary>
/// Only the kinds the client names; other numbers, such as (PackIconMaterialKind)2115, are valid
/// values too.
/// </summary>
public enum PackIconMaterialKind
{
    None,
    AccountGroup,
    AccountPlusOutline,
    Exit,
    SwapHorizontal,
    Update
}
