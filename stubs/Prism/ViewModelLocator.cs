// Stand-in for the Prism library (Prism.Mvvm.ViewModelLocator): written from this client's callers.
using System.Windows;

namespace Prism.Mvvm;

/// <summary>
/// Attached property that sets a view's DataContext to its view model as soon as it is set to
/// true, which happens while the view's InitializeComponent runs.
/// </summary>
public static class ViewModelLocator
{
    public static readonly DependencyProperty AutoWireViewModelProperty =
        DependencyProperty.RegisterAttached("AutoWireViewModel", typeof(bool?), typeof(ViewModelLocator),
            new PropertyMetadata(null, AutoWireViewModelChanged));

    public static bool? GetAutoWireViewModel(DependencyObject obj)
    {
        return (bool?)obj.GetValue(AutoWireViewModelProperty);
    }

    public static void SetAutoWireViewModel(DependencyObject obj, bool? value)
    {
        obj.SetValue(AutoWireViewModelProperty, value);
    }

    private static void AutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if ((bool?)e.NewValue == true)
        {
            ViewModelLocationProvider.AutoWireViewModelChanged(d, (view, viewModel) =>
            {
                if (view is FrameworkElement element)
                {
                    element.DataContext = viewModel;
                }
            });
        }
    }
}
