/*
 * Code-behind for a user control hosted as a dialog. After the XAML loads, it takes its view model
 * from DataContext and exposes a ModalDialogView dependency property that defaults to null.
 */
using System.Windows;
using System.Windows.Controls;
using Welrenia.Avalon.Client.View.Dialog;
using Welrenia.Avalon.Communication.DataObject.DTO.Draft;

namespace Welrenia.Avalon.Client.View.Group;

/// <summary>
/// Interaction logic for AskGroupReadyView.xaml
/// </summary>
public partial class AskGroupReadyView : UserControl, ISupportDialog
{
	public AskGroupReadyViewModel Model { get; set; }

	public ModalDialogView ModalDialogView
	{
		get
		{
			return (ModalDialogView)GetValue(ModalDialogViewProperty);
		}
		set
		{
			SetValue(ModalDialogViewProperty, value);
		}
	}

	public static readonly DependencyProperty ModalDialogViewProperty = DependencyProperty.Register("ModalDialogView", typeof(ModalDialogView), typeof(AskGroupReadyView), new PropertyMetadata(null));

	public AskGroupReadyView()
	{
		InitializeComponent();
		// This reads DataContext only once, right after InitializeComponent. Model is null unless
		// the XAML sets an AskGroupReadyViewModel, and later DataContext changes do not update it.
		Model = base.DataContext as AskGroupReadyViewModel;
	}
}
