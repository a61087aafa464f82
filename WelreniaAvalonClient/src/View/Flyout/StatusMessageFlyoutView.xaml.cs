/*
 * Flyout control whose StatusMessage dependency property passes each new value to the view model
 * taken from its DataContext, which then opens or clears the flyout.
 */
using System.Windows;

namespace Welrenia.Avalon.Client.View.Flyout;

public partial class StatusMessageFlyoutView : MahApps.Metro.Controls.Flyout
{
	public static readonly DependencyProperty StatusMessageProperty = DependencyProperty.Register("StatusMessage", typeof(string), typeof(StatusMessageFlyoutView), new PropertyMetadata(null, StatusMessagePropertyChangedCallback));

	public string StatusMessage
	{
		get
		{
			return (string)base.GetValue(StatusMessageProperty);
		}
		set
		{
			base.SetValue(StatusMessageProperty, value);
		}
	}

	public StatusMessageFlyoutViewModel Model { get; }

	public StatusMessageFlyoutView()
	{
		this.InitializeComponent();
		this.Model = this.DataContext as StatusMessageFlyoutViewModel;
	}

	/// <summary>
	/// Runs on every change of the property, including changes made by bindings; the value is read
	/// back from the control rather than taken from the event arguments.
	/// </summary>
	private static void StatusMessagePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		StatusMessageFlyoutView messageFlyoutView = d as StatusMessageFlyoutView;
		if (messageFlyoutView != null)
		{
			messageFlyoutView.Model.StatusMessage = messageFlyoutView.StatusMessage;
		}
	}
}
