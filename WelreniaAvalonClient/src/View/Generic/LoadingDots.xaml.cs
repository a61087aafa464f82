/*
 * A user control that exposes two dependency properties for its XAML to bind: DotSize, with a
 * default of 7, and IsActiveRing, with a default of false.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welrenia.Avalon.Client.View.Generic;

public partial class LoadingDots : UserControl
{
    /// <summary>
    /// The registered names must match the CLR wrappers, because XAML and bindings call GetValue
    /// and SetValue directly and skip the wrappers' code.
    /// </summary>
    public static readonly DependencyProperty IsActiveRingProperty = DependencyProperty.Register("IsActiveRing",
        typeof(bool), typeof(LoadingDots), new PropertyMetadata(false));

    public static readonly DependencyProperty DotSizeProperty =
        DependencyProperty.Register("DotSize", typeof(int), typeof(LoadingDots), new PropertyMetadata(7));

    public LoadingDots()
    {
        InitializeComponent();
    }

    public int DotSize
    {
        get => (int)GetValue(DotSizeProperty);
        set => SetValue(DotSizeProperty, value);
    }
    public bool IsActiveRing
    {
        get => (bool)GetValue(IsActiveRingProperty);
        set => SetValue(IsActiveRingProperty, value);
    }
}
