/*
 * A GridView that, each time a row is prepared, pins each column to its rendered width and then
 * resets it to NaN (auto), so WPF re-measures columns for new content.
 */
using System.Windows.Controls;

namespace Welrenia.Avalon.Client.View.Arena;

public class AutoSizedGridView : GridView
{
    protected override void PrepareItem(ListViewItem item)
    {
        UpdateColumns();
        base.PrepareItem(item);
    }

    public void UpdateColumns()
    {
        foreach (var column in Columns)
        {
            if (double.IsNaN(column.Width) ||
                column.Width < column.ActualWidth)
                column.Width = column.ActualWidth;

            column.Width = double.NaN;
        }
    }
}
