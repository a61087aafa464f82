/*
 * Holds two XAML behaviors. FocusOnVisibleBehavior moves keyboard and logical focus to its element
 * after the element loads or becomes visible, and selects all text when the element is a TextBox.
 * BindableSelectedItemBehavior mirrors a TreeView's selected item into a bindable dependency
 * property. When that property is set to a TreeViewItem, the item is marked as selected.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace Welrenia.Avalon.Client.View.About
{
	public class FocusOnVisibleBehavior : Behavior<FrameworkElement>
	{
		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.IsVisibleChanged += AssociatedObjectOnIsVisibleChanged;
			AssociatedObject.Loaded += AssociatedObjectOnLoaded;
		}

		/// <summary>
		/// Does nothing when the sender is not a FrameworkElement or is not visible, so an
		/// IsVisibleChanged to hidden leaves focus alone. Any exception raised while focusing is
		/// swallowed.
		/// </summary>
		private static async Task UpdateFocus(object sender)
		{
			try
			{
				if (sender is FrameworkElement element && element.IsVisible)
				{
					// Visibility is checked only before this 100 ms wait, not again after it.
					await Task.Delay(100);

					// Invoking an async lambda returns a Task, and awaiting it runs the focus
					// calls on the application's UI thread.
					await Application.Current.Dispatcher.Invoke(async () =>
					{
						Keyboard.Focus(element);
						element.Focus();
						FocusManager.SetFocusedElement(element, element);

						// For a TextBox, the existing text is selected so that typing replaces it.
						if (element is TextBox textBox)
						{
							textBox.SelectAll();
						}
					});
				}
			}
			catch
			{
			}
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();
			AssociatedObject.IsVisibleChanged -= AssociatedObjectOnIsVisibleChanged;
			AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
		}

		private async void AssociatedObjectOnLoaded(object sender, RoutedEventArgs e)
		{
			await UpdateFocus(sender);
		}

		private async void AssociatedObjectOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			await UpdateFocus(sender);
		}
	}

	public class BindableSelectedItemBehavior : Behavior<TreeView>
	{
		public static readonly DependencyProperty SelectedItemProperty =
			DependencyProperty.Register("SelectedItem", typeof(object), typeof(BindableSelectedItemBehavior),
			                            new UIPropertyMetadata(null, OnSelectedItemChanged));

		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.SelectedItemChanged += OnTreeViewSelectedItemChanged;
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();
			if (AssociatedObject != null)
			{
				AssociatedObject.SelectedItemChanged -= OnTreeViewSelectedItemChanged;
			}
		}

		/// <summary>
		/// A selection made in the tree writes the dependency property, which in turn runs
		/// OnSelectedItemChanged with the new item.
		/// </summary>
		private void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			SelectedItem = e.NewValue;
		}

		public object SelectedItem
		{
			get { return GetValue(SelectedItemProperty); }
			set { SetValue(SelectedItemProperty, value); }
		}

		private static void OnSelectedItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			// Only a TreeViewItem value changes the tree's selection. A plain data item is stored
			// in the property but selects nothing.
			TreeViewItem tvItem = e.NewValue as TreeViewItem;
			if (tvItem != null)
			{
				tvItem.SetValue(TreeViewItem.IsSelectedProperty, true);
			}
		}
	}
}
