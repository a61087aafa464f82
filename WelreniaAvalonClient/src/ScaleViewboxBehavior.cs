/*
 * Scales an element like Viewbox content by copying the Viewbox child's transform into the
 * element's LayoutTransform on Loaded and again on every Viewbox SizeChanged. It uses the bound
 * SelectedViewbox first, then the nearest ancestor Viewbox; for a ContextMenu or ToolTip it
 * searches upward from the placement target instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MahApps.Metro.Controls;
using Microsoft.Xaml.Behaviors;

namespace Welrenia.Avalon.Client;

public class ScaleViewboxBehavior : Behavior<FrameworkElement>
{
    /// <summary>
    /// Read only in the Loaded handler, so a change after a Viewbox has been found has no effect.
    /// </summary>
    public static readonly DependencyProperty SelectedViewboxProperty =
        DependencyProperty.Register("SelectedViewbox", typeof(Viewbox), typeof(ScaleViewboxBehavior), new PropertyMetadata(null));

    private Viewbox _viewBox;

    public Viewbox SelectedViewbox
    {
        get => (Viewbox)GetValue(SelectedViewboxProperty);
        set => SetValue(SelectedViewboxProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.Loaded += AssociatedObjectOnLoaded;
    }

    private void TryHandleChange()
    {
        try
        {
            if (_viewBox != null)
            {
                var containerVisual = (ContainerVisual)VisualTreeHelper.GetChild(_viewBox, 0);
                // Assigns the same transform object, so the element takes the Viewbox scale
                // factor; any exception is swallowed and the previous value is kept.
                AssociatedObject.LayoutTransform = containerVisual.Transform;
            }
        }
        catch (Exception e)
        {
        }
    }

    protected override void OnDetaching()
    {
        // Unhooks the handler so a Viewbox that outlives this behavior stops calling it.
        if (_viewBox != null)
            _viewBox.SizeChanged -= ViewBoxOnSizeChanged;

        base.OnDetaching();
    }

    private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs e)
    {
        _viewBox = SelectedViewbox ?? AssociatedObject.TryFindParent<Viewbox>();

        // Context menus and tooltips open in a separate popup tree with no Viewbox ancestor, so
        // the search starts from the element they are placed on.
        if (_viewBox == null)
            _viewBox = AssociatedObject switch
            {
                ContextMenu menu => menu.PlacementTarget.TryFindParent<Viewbox>(),
                ToolTip tooltip => tooltip.PlacementTarget.TryFindParent<Viewbox>(),
                _ => _viewBox
            };

        if (_viewBox != null)
        {
            _viewBox.SizeChanged += ViewBoxOnSizeChanged;
            TryHandleChange();
            // Loaded stays hooked until a Viewbox is found, so later loads keep searching.
            AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
        }
    }

    private void ViewBoxOnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        TryHandleChange();
    }
}
