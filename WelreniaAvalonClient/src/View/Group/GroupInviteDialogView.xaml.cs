/*
 * Code-behind for a user control hosted as a dialog. It takes its view model from the DataContext
 * set in XAML, gives that model a reference back to this view, and exposes a ModalDialogView
 * dependency property that defaults to null.
 */
using System.Windows;
using System.Windows.Controls;
using Welrenia.Avalon.Client.View.Dialog;

namespace Welrenia.Avalon.Client.View.Group;

/// <summary>
/// Interaction logic for GroupInviteDialogView.xaml
/// </summary>
public partial class GroupInviteDialogView : UserControl, ISupportDialog
{
	public GroupInviteDialogViewModel Model { get;}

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

	public static readonly DependencyProperty ModalDialogViewProperty = DependencyProperty.Register("ModalDialogView", typeof(ModalDialogView), typeof(GroupInviteDialogView), new PropertyMetadata(null));

	public GroupInviteDialogView()
	{
		InitializeComponent();
		// The XAML must set DataContext to a GroupInviteDialogViewModel before this point;
		// otherwise Model is null and the next line throws a NullReferenceException. Model is
		// get-only, so this constructor is the only place it can be assigned.
		Model = base.DataContext as GroupInviteDialogViewModel;
		Model.View = this;
	}
}
