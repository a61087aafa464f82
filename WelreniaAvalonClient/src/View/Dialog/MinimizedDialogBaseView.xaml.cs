/*
 * Takes its MinimizedDialogBaseViewModel from the DataContext that its XAML sets, gives that model
 * a back-reference to the view, and calls OnVisibleLoaded whenever the view loads while visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Welrenia.Avalon.Client.View.Dialog;

public partial class MinimizedDialogBaseView : UserControl
{
    public MinimizedDialogBaseViewModel Model { get; }

    public MinimizedDialogBaseView()
    {
        InitializeComponent();
        Loaded += OnLoaded;
        Model = DataContext as MinimizedDialogBaseViewModel;
        Model.View = this;
    }

    private void OnLoaded(Object sender, RoutedEventArgs e)
    {
        if (IsVisible)
        {
            Model.OnVisibleLoaded();
        }
    }
}
