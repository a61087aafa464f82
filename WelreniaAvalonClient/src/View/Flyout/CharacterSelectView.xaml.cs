/*
 * Code-behind for the character-select flyout: after its XAML loads, the control keeps the
 * CharacterSelectViewModel from its DataContext, and an empty subclass supplies a typed binding
 * proxy.
 */
using Welrenia.Avalon.Client.Extensions;
using System.Windows.Controls;

namespace Welrenia.Avalon.Client.View.Flyout;

public class CharacterSelectViewModelBindingProxy : TypedBindingProxy<CharacterSelectViewModel>
{
}

/// <summary>
/// Interaction logic for CharacterSelectView.xaml
/// </summary>
public partial class CharacterSelectView : UserControl
{
#region Public Properties

	public CharacterSelectViewModel Model { get; set; }

#endregion

	public CharacterSelectView()
	{
		InitializeComponent();

		this.Model = this.DataContext as CharacterSelectViewModel;
	}
}
