/*
 * Code-behind for a password prompt that exposes the entered password and a watermark text as
 * string dependency properties, so markup and callers can bind to them. Each PasswordBox change
 * overwrites PasswordResponse with the box's full current text. ViewModel is captured once from
 * the DataContext as it stands right after InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welrenia.Avalon.Client.View.Dialog.Content
{
    /// <summary>
    ///     Interaction logic for PasswordDialogContent.xaml
    /// </summary>
    public partial class PasswordDialogContent
    {
        /// <summary>
        /// Defaults to null, so the response stays null until the first change event.
        /// </summary>
        public static readonly DependencyProperty PasswordResponseProperty = DependencyProperty.Register(nameof(PasswordResponse), typeof(string), typeof(PasswordDialogContent), new PropertyMetadata(null));

        public static readonly DependencyProperty PasswordWatermarkProperty = DependencyProperty.Register(nameof(PasswordWatermark), typeof(string), typeof(PasswordDialogContent), new PropertyMetadata(null));

        public PasswordDialogContent()
        {
            InitializeComponent();
            // Null unless the markup itself assigns a PasswordDialogContentViewModel; later
            // DataContext changes do not update this get-only property.
            ViewModel = DataContext as PasswordDialogContentViewModel;
        }

        public string PasswordResponse
        {
            get => (string) GetValue(PasswordResponseProperty);
            set => SetValue(PasswordResponseProperty, value);
        }

        public string PasswordWatermark
        {
            get => (string) GetValue(PasswordWatermarkProperty);
            set => SetValue(PasswordWatermarkProperty, value);
        }

        public PasswordDialogContentViewModel ViewModel { get; }

        /// <summary>
        /// PasswordBox.Password is not bindable, so the typed text is copied into PasswordResponse.
        /// </summary>
        private void PasswordBox_OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            // The sender must be a PasswordBox, otherwise the cast throws.
            PasswordResponse = ((PasswordBox)sender).Password;
        }
    }
}
