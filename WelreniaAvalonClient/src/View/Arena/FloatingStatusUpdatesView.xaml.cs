/*
 * Code-behind that takes its FloatingStatusUpdatesViewModel from the DataContext set up in XAML
 * and gives that model a reference back to this view.
 */
using System.Windows.Controls;

namespace Welrenia.Avalon.Client.View.Arena;

/// <summary>
///     Interaction logic for FloatingStatusUpdatesView.xaml
/// </summary>
public partial class FloatingStatusUpdatesView {
    public FloatingStatusUpdatesView() {
        InitializeComponent();
        Model      =  DataContext as FloatingStatusUpdatesViewModel;
        Model.View =  this;
    }

    public FloatingStatusUpdatesViewModel Model { get; set; }
}
