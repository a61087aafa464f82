/*
 * Code-behind for the log window: it takes its view model from the DataContext set in XAML, links
 * the model back to the window, disposes the model on close and switches auto-scroll from mouse
 * input.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using MahApps.Metro.Controls;

namespace Welrenia.Avalon.Client.View.Logs
{
    /// <summary>
    /// Interaction logic for LogWindow.xaml
    /// </summary>
    public partial class LogWindow : MetroWindow, IDisposable, IMultiView
    {
        public LogWindowViewModel Model { get; }

        public LogWindow()
        {
            InitializeComponent();

            Closed += OnClosed;

            // The DataContext must be a LogWindowViewModel; otherwise Model is null and the next
            // line throws.
            Model = DataContext as LogWindowViewModel;

            Model.View = this;
        }

        public void Dispose()
        {
            Model?.Dispose();
        }

        private void OnClosed(Object sender, EventArgs e)
        {
            Dispose();
        }

        private void UIElement_OnPreviewMouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
        {
            if ((e.OriginalSource is System.Windows.Shapes.Rectangle))
            {
                Model.IsAutoScrolling = false;
            }
        }

        private void LocalLogDataGrid_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (sender is ScrollViewer scrollViewer)
            {
                var tolerance = Math.Abs(scrollViewer.ExtentHeight - scrollViewer.ViewportHeight - scrollViewer.VerticalOffset);
                // Auto-scroll stays on only for a downward wheel step within 10 units of the
                // bottom. For example, extent 1000, viewport 300 and offset 695 give 5, so it
                // stays on, while any upward step turns it off.
                Model.IsAutoScrolling = e.Delta < 0 && (int)tolerance < 10;
            }
        }
    }
}
