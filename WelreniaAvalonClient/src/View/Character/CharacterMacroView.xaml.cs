using System.Windows;
using System.Windows.Controls;

namespace Welrenia.Avalon.Client.View.Character;

/// <summary>
/// Interaction logic for CharacterMacroView.xaml
/// </summary>
public partial class CharacterMacroView : UserControl
{
    public CharacterMacroView()
    {
        InitializeComponent();
        // AutoWireViewModel sets DataContext while InitializeComponent runs.
        Model = DataContext as CharacterMacroViewModel;
        IsVisibleChanged += OnIsVisibleChanged;
    }

    public CharacterMacroViewModel Model { get; }

    private async void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // The sequences are reloaded each time the macro view is shown.
        if (IsVisible && Model != null)
            await Model.CmdRefreshSequencesCommand();
    }
}
