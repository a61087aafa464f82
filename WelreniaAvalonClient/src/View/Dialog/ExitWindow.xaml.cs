/*
 * A Yes/No window that Prism's dialog service can host. Each IDialogWindow member forwards to the
 * matching inherited Window member. The two button handlers store a ButtonResult in Result and
 * then close the window. A single left press on the handled element drags the window. If the
 * window is visible when it loads, it is activated through CommonWindowUtil.GlobalActivate after a
 * short delay. Closing the window any other way leaves Result unchanged, which is null unless it
 * was set earlier.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Welrenia.Avalon.Client.Util;
using MahApps.Metro.Controls;
using Prism.Services.Dialogs;

namespace Welrenia.Avalon.Client.View.Dialog
{
    public partial class ExitWindow : MetroWindow, IDialogWindow
    {
        public ExitWindow()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        public IDialogResult Result { get; set; }

        /// <summary>
        /// These explicit implementations let Prism set the content, owner, data context and style,
        /// show or close the window, and hook its events through the interface alone.
        /// </summary>
        object IDialogWindow.Content { get => Content; set => Content = value; }

        void IDialogWindow.Close()
        {
            Close();
        }

        Window IDialogWindow.Owner { get => Owner; set => Owner = value; }

        void IDialogWindow.Show()
        {
            Show();
        }

        bool? IDialogWindow.ShowDialog()
        {
            return ShowDialog();
        }

        object IDialogWindow.DataContext { get => DataContext; set => DataContext = value; }
        event RoutedEventHandler IDialogWindow.Loaded
        {
            add => Loaded += value;
            remove => Loaded -= value;
        }

        event EventHandler IDialogWindow.Closed
        {
            add => Closed += value;
            remove => Closed -= value;
        }

        event System.ComponentModel.CancelEventHandler IDialogWindow.Closing
        {
            add => Closing += value;
            remove => Closing -= value;
        }

        Style IDialogWindow.Style { get => Style; set => Style = value; }

        /// <summary>
        /// The handler is async void because it is an event handler. The empty catch stops an
        /// exception from escaping, since an exception leaving an async void method is rethrown on
        /// the dispatcher rather than returned to a caller.
        /// </summary>
        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only a window that is visible when Loaded fires gets activated, and only after
                // the 500 ms wait.
                if (IsVisible)
                {
                    await Task.Delay(500);
                    CommonWindowUtil.GlobalActivate(this);
                }
            }
            catch (Exception)
            {
            }
        }


        private void NoButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Result tells the dialog caller which button closed the window. It is set before
            // Close, because Closed already hands it to the caller.
            Result = new DialogResult(ButtonResult.No);
            Close();
        }

        private void YesButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            Result = new DialogResult(ButtonResult.Yes);
            Close();
        }

        private void UIElement_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws InvalidOperationException unless the left button is down, so it runs
            // only on a single left press. Double clicks, with a ClickCount of 2, pass through
            // untouched.
            if (e.ClickCount == 1 && e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
