// Stand-in for the MahApps.Metro library (MahApps.Metro.Controls.Flyout): written from this client's
// callers.
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls;

/// <summary>
/// Content docked to one edge (Position) that is shown only while IsOpen is true.
/// </summary>
public class Flyout : ContentControl
{
    public static readonly DependencyProperty PositionProperty =
        DependencyProperty.Register(nameof(Position), typeof(Position), typeof(Flyout),
            new PropertyMetadata(Position.Left, (d, e) => ((Flyout)d).UpdateAlignment()));

    public static readonly DependencyProperty IsOpenProperty =
        DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(Flyout),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, IsOpenPropertyChanged));

    public static readonly RoutedEvent IsOpenChangedEvent =
        EventManager.RegisterRoutedEvent(nameof(IsOpenChanged), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Flyout));

    static Flyout()
    {
        VisibilityProperty.OverrideMetadata(typeof(Flyout), new FrameworkPropertyMetadata(Visibility.Collapsed));
    }

    public Flyout()
    {
        UpdateAlignment();
    }

    public event RoutedEventHandler IsOpenChanged
    {
        add => AddHandler(IsOpenChangedEvent, value);
        remove => RemoveHandler(IsOpenChangedEvent, value);
    }

    public Position Position
    {
        get => (Position)GetValue(PositionProperty);
        set => SetValue(PositionProperty, value);
    }

    public bool IsOpen
    {
        get => (bool)GetValue(IsOpenProperty);
        set => SetValue(IsOpenProperty, value);
    }

    private static void IsOpenPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var flyout = (Flyout)d;
        flyout.SetCurrentValue(VisibilityProperty, (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed);
        flyout.RaiseEvent(new RoutedEventArgs(IsOpenChangedEvent, flyout));
    }

    private void UpdateAlignment()
    {
        var position = Position;
        SetCurrentValue(HorizontalAlignmentProperty, position == Position.Left ? HorizontalAlignment.Left
            : position == Position.Right ? HorizontalAlignment.Right : HorizontalAlignment.Stretch);
        SetCurrentValue(VerticalAlignmentProperty, position == Position.Bottom ? VerticalAlignment.Bottom : VerticalAlignment.Stretch);
    }
}
