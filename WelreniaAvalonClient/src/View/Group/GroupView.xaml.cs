/*
 * Code-behind for a user control whose content is defined entirely in XAML.
 */
using System.Windows.Controls;

namespace Welrenia.Avalon.Client.View.Group
{
    public partial class GroupView : UserControl
    {
        public GroupView()
        {
            InitializeComponent();
        }
    }
}
