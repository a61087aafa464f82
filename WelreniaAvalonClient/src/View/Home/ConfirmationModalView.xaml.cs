using System.Windows;

namespace Welrenia.Avalon.Client.View.Home;

/// <summary>
/// A modal notice with one button, shown in its own window so it outlives the main window (it is
/// shown after a logout).
/// </summary>
public partial class ConfirmationModalView : Window
{
    public ConfirmationModalView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Blocks until the button is pressed or the window is closed.
    /// </summary>
    public void ShowModal(string title, string message, string buttonText)
    {
        Title = title;
        MessageTextBlock.Text = message;
        ConfirmButton.Content = buttonText;
        ShowDialog();
    }

    private void ConfirmButton_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
    }
}
