/*
 * Copies column widths from one DataGrid to another. The attached property is set on the source
 * grid and names the target grid. Once it is set, each layout pass of the source writes every
 * source column's ActualWidth into the target column at the same index.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welrenia.Avalon.Client.View.About
{
	public class DataGridWidthSyncronizerBehavior
	{
		public static readonly DependencyProperty SyncronizeWidthWithProperty = DependencyProperty.RegisterAttached("SyncronizeWidthWith", typeof(DataGrid), typeof(DataGridWidthSyncronizerBehavior), new UIPropertyMetadata(null, SyncronizeWidthWithChanged));

		public static void SetSyncronizeWidthWith(DependencyObject target, DataGrid value)
		{
			target.SetValue(SyncronizeWidthWithProperty, value);
		}

		public static DataGrid GetSyncronizeWidthWith(DependencyObject target)
		{
			return (DataGrid)target.GetValue(SyncronizeWidthWithProperty);
		}

		private static void SyncronizeWidthWithChanged(DependencyObject obj, DependencyPropertyChangedEventArgs dpargs)
		{
			// Only a DataGrid can act as the source. On any other element the property is stored
			// but nothing is wired up.
			DataGrid sourceDataGrid = obj as DataGrid;
			if (sourceDataGrid == null) { return; }

			var targetDataGridObject = sourceDataGrid.GetValue(SyncronizeWidthWithProperty);
			DataGrid targetDataGrid = targetDataGridObject as DataGrid;
			if (targetDataGrid == null) { return; }

			sourceDataGrid.LayoutUpdated -= LayoutUpdatedHandler;
			sourceDataGrid.LayoutUpdated += LayoutUpdatedHandler;

			void LayoutUpdatedHandler(object sender, System.EventArgs e)
			{
				// Widths are not copied while the source is hidden or shows no headers, so the
				// target keeps the widths it was given last.
				if (sourceDataGrid == null || !sourceDataGrid.IsVisible || sourceDataGrid.HeadersVisibility == DataGridHeadersVisibility.None) { return; }
				// Only the shorter column list is walked. For example, a source with 5 columns and
				// a target with 3 copies widths for indexes 0 to 2 only.
				for (int i = 0; i < sourceDataGrid.Columns.Count && i < targetDataGrid.Columns.Count; i++)
				{
					targetDataGrid.Columns[i].Width = sourceDataGrid.Columns[i].ActualWidth;
				}
			}
		}
	}
}
