// Stand-in for the MahApps.Metro.IconPacks library (MahApps.Metro.IconPacks.PackIconBase and
// PackIconBase<TKind>): written from this client's callers.
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.IconPacks;

/// <summary>
/// An icon control; which glyph it stands for is its Kind. The icon paths are not included, so
/// drawing is left to the template that shows it.
/// </summary>
public abstract class PackIconBase : Control
{
}

public abstract class PackIconBase<TKind> : PackIconBase
{
    public static readonly DependencyProperty KindProperty =
        DependencyProperty.Register(nameof(Kind), typeof(TKind), typeof(PackIconBase<TKind>), new PropertyMetadata(default(TKind)));

    public TKind Kind
    {
        get => (TKind)GetValue(KindProperty);
        set => SetValue(KindProperty, value);
    }
}
