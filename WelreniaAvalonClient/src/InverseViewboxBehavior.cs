/*
 * Keeps an element at its natural size inside a Viewbox: on Loaded it finds the nearest ancestor
 * Viewbox, sets the element's LayoutTransform to the inverse of that Viewbox's child transform,
 * and reapplies it on every Viewbox SizeChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MahApps.Metro.Controls;
using Microsoft.Xaml.Behaviors;

namespace Welrenia.Avalon.Client;

public class InverseViewboxBehavior : Behavior<FrameworkElement>
{
    private Viewbox _viewBox;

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
                // Throws when the child is missing or not a ContainerVisual; the catch leaves the
                // previous LayoutTransform in place. A transform that cannot be inverted gives
                // null and clears it.
                var containerVisual = (ContainerVisual)VisualTreeHelper.GetChild(_viewBox, 0);
                AssociatedObject.LayoutTransform = (Transform)containerVisual.Transform.Inverse;
            }
        }
        catch (Exception e)
        {
        }
    }

    protected override void OnDetaching()
    {
        if (_viewBox != null)
            _viewBox.SizeChanged -= ViewBoxOnSizeChanged;

        base.OnDetaching();
    }

    private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs e)
    {
        _viewBox = AssociatedObject.TryFindParent<Viewbox>();

        if (_viewBox != null)
        {
            _viewBox.SizeChanged += ViewBoxOnSizeChanged;
            TryHandleChange();
            // Loaded is unhooked only after a Viewbox is found, so a later Loaded searches again
            // when none exists yet.
            AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
        }
    }

    private void ViewBoxOnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        TryHandleChange();
    }
}
