/*
 * Pairs a tree of topics with a scrolling list of document sections and keeps the two in step both
 * ways. On first load each tree item is linked to a section resource, the section links back to
 * its tree item, and the view model receives the top-level sections plus every tagged element
 * inside them. Scrolling selects the first element whose top strip is in view and selects its tree
 * item. Clicking a tree item scrolls its section to the top. Two model flags stop each direction
 * from triggering the other. AboutViewModel holds that shared state and expands or collapses the
 * view's tree through a back-reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using Welrenia.Avalon.Client.View.Character;
using Prism.Mvvm;

namespace Welrenia.Avalon.Client.View.About
{
    /// <summary>
    /// Interaction logic for AboutView.xaml
    /// </summary>
    public partial class AboutView
    {
        /// <summary>
        /// The list's ScrollViewer, found on first load and reused both for scroll tracking and for
        /// scrolling to a clicked topic.
        /// </summary>
        private ScrollViewer _scrollViewer;
        /// <summary>
        /// Set once the tree has top-level items, so later Loaded events neither subscribe the
        /// handlers again nor rebuild the model's collections.
        /// </summary>
        private bool hasLoaded;

        public AboutView()
        {
            InitializeComponent();
            // Model is only set when the XAML has already assigned an AboutViewModel as
            // DataContext; a context assigned later is not picked up here.
            Model = DataContext as AboutViewModel;
            if (Model != null)
            {
                // The back-reference lets the model's expand and collapse commands walk this
                // view's tree.
                Model.View = this;
            }
        }

        public AboutViewModel Model { get; set; }

        /// <summary>
        /// Walks the tree depth-first and lazily. Each matching child is yielded before its own
        /// descendants, and the walk also continues below children that don't match.
        /// </summary>
        public IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            IEnumerable<DependencyObject> childObjects = TreeHelper.GetChildObjects(depObj, false);
            foreach (DependencyObject child in childObjects)
            {
                if (child != null && child is T)
                {
                    yield return (T)child;
                }

                foreach (T childOfChild in FindVisualChildren<T>(child))
                {
                    yield return childOfChild;
                }
            }
        }
        
        /// <summary>
        /// Flattens the tree in pre-order, so a parent always comes before its children. Only
        /// entries that are TreeViewItem containers are included.
        /// </summary>
        public IEnumerable<TreeViewItem> GetAllTree()
        {
            return TreeView.Items.OfType<TreeViewItem>().SelectMany(GetAllTreeChildren);
        }

        public IEnumerable<TreeViewItem> GetAllTreeChildren(TreeViewItem treeItem)
        {
            // Yielding the item before recursing gives the pre-order that GetAllTree relies on.
            yield return treeItem;

            foreach (TreeViewItem viewItem in treeItem.Items.OfType<TreeViewItem>())
            {
                foreach (TreeViewItem viewItem2 in GetAllTreeChildren(viewItem)) yield return viewItem2;
            }
        } 


        //Get a doc to each item on tree item
        private IEnumerable<FrameworkElement> GetAllChildren(TreeViewItem treeItem)
        {
            // Yields the tagged elements under this item's section (the Tag linked in
            // ListView_OnLoaded), then those under each child's section, recursing into child tree
            // items. The section element itself is not yielded, because FindVisualChildren starts
            // from its children.
            if (treeItem.Tag is FrameworkElement item)
            {
                var descendants = FindVisualChildren<FrameworkElement>(item).ToList();
                // Only elements with a Tag are kept; those are the ones that can map back to a
                // tree item.
                foreach (var item1 in descendants.Where(o => o.Tag != null))
                {
                    yield return item1;
                }
            }

            foreach (var child in treeItem.Items.OfType<FrameworkElement>())
            {
                if (child.Tag is FrameworkElement item1)
                {
                    var descendants = FindVisualChildren<FrameworkElement>(item1).ToList();
                    foreach (var item2 in descendants.Where(o => o.Tag != null))
                    {
                        yield return item2;
                    }

                }

                if (child is TreeViewItem tree)
                {
                    foreach (var frameworkElement in GetAllChildren(tree))
                    {
                        yield return frameworkElement;
                    }
                }
            }
        }



        /// <summary>
        /// Picks the element nearest the top of the viewport and mirrors it into the tree.
        /// Candidates are tested in order: top-level sections first, then nested elements. The
        /// first one whose 20-pixel-tall, full-width top strip (after Utils.Deflate with a 5-pixel
        /// Thickness) overlaps the viewport wins. For example, with a 600-pixel viewport, a section
        /// whose top sits at -100 is skipped and one whose top sits at 350 is chosen.
        /// </summary>
        private void SelectNearest(ScrollViewer scrollViewer)
        {
            try
            {
                // Union keeps first-seen order and drops repeats, so each element is tested once
                // and DocumentItems entries are tested before AllDocumentElements.
                Model.SelectedItem = Model.DocumentItems.Union(Model.AllDocumentElements).FirstOrDefault(o =>
                {
                    // Select an element that is visible, and site at the top - magnet
                    try
                    {
                        // This is the size of the meta element
                        var childSize = new Size(scrollViewer.RenderSize.Width, 20);

                        // Get the size of the meta element
                        var transformedBounds = o.TransformToAncestor(scrollViewer).TransformBounds(new Rect(new Point(0, 0), childSize));

                        // Get the container size
                        var visibleArea = new Rect(new Point(0, 0), scrollViewer.RenderSize);

                        // TransformToAncestor throws when the element is not under the scroll
                        // viewer. The catch below treats that case as not visible, so the search
                        // simply moves on.
                        return visibleArea.IntersectsWith(Utils.Deflate(transformedBounds, new Thickness(5)));
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                });

                if (Model.SelectedItem != null)
                {
                    if (Model.SelectedItem is FrameworkElement element)
                    {
                        if (element.Tag is TreeViewItem tagItem)
                        {
                            // Only the nearest parent TreeViewItem is expanded, so a topic nested
                            // two or more levels deep can stay hidden.
                            var tryFindParent = TreeHelper.TryFindParent<TreeViewItem>(tagItem);
                            if (tryFindParent != null)
                            {
                                tryFindParent.IsExpanded = true;
                            }

                            tagItem.IsExpanded = true;

                            // IsScrollChanging brackets the selection. Setting IsSelected raises
                            // the tree's selection handler, which must return early instead of
                            // scrolling back to the item.
                            Model.IsScrollChanging = true;
                            Model.SelectedTreeItem = tagItem;
                            tagItem.IsSelected = true;
                            Model.IsScrollChanging = false;
                        }
                    }
                }
            }
            catch (Exception _)
            {
                // ignored
            }
        }

        private void ListView_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the view is reloaded; this guard makes the setup run
            // once.
            if (hasLoaded)
                return;

            if (sender is ListBox listView)
            {
                if (_scrollViewer == null)
                {
                    _scrollViewer = TreeHelper.FindChild<ScrollViewer>(listView, null);
                }

                // The hasLoaded guard keeps these handlers from being attached more than once.
                _scrollViewer.ScrollChanged += ScrollViewerOnScrollChanged;
                listView.ItemContainerGenerator.StatusChanged += ItemContainerGeneratorOnStatusChanged;
            }

            // Each topic gets the section keyed by its name, and the section points back at its
            // topic, which scroll tracking selects.
            foreach (var treeViewItem in GetAllTree())
            {
                // The ??= keeps a Tag already set in XAML. Otherwise it looks up the resource
                // named after the item, so a "Rules" item takes "RulesSection". If no such
                // resource exists, the Tag stays null.
                treeViewItem.Tag ??= TryFindResource(treeViewItem.Name + "Section");
                // The back-link from section to tree item is what SelectNearest and the click
                // handler use to match the two sides.
                if (treeViewItem.Tag is FrameworkElement section)
                    section.Tag = treeViewItem;
            }

            // Get the parent elements
            var items = TreeView.Items.OfType<TreeViewItem>().Select(o => o.Tag as FrameworkElement).ToList();

            if (items != null && items.Any())
            {
                // hasLoaded is only set when the tree has top-level items, so with an empty tree a
                // later Loaded repeats the whole setup.
                hasLoaded = true;
            }

            // Set the data source

            var elements =
                TreeView.Items.OfType<TreeViewItem>().SelectMany(GetAllChildren)
                    .OrderByDescending(o => o is GroupBox).ToList();

            // OrderByDescending is stable, so GroupBox elements move to the front while everything
            // else keeps its tree order; SelectNearest therefore tests group boxes before other
            // tagged elements.
            Model.AllDocumentElements = new System.Collections.Generic.List<FrameworkElement>(elements);

            // The two properties get separate collections with the same top-level sections, so
            // changing one does not change the other.
            Model.VisibleDocuments = new System.Collections.ObjectModel.ObservableCollection<FrameworkElement>(items);
            Model.DocumentItems = new System.Collections.ObjectModel.ObservableCollection<FrameworkElement>(items);
        }

        private void ItemContainerGeneratorOnStatusChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Scroll events are ignored while IsClickChanging is set, so the programmatic scroll from
        /// a click does not select a different topic.
        /// </summary>
        private void ScrollViewerOnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Handle the scroll tracking
            if (sender is ScrollViewer scrollViewer)
            {
                if (Model.IsClickChanging)
                    return;

                SelectNearest(scrollViewer);
            }
        }

        /// <summary>
        /// Tree selection handler that scrolls the chosen topic's section into view.
        /// </summary>
        private async void ListView_OnSelectionChanged(object sender,
            RoutedPropertyChangedEventArgs<object> routedPropertyChangedEventArgs)
        {
            // Returns early when SelectNearest made the selection, so scroll tracking does not
            // trigger a second scroll.
            if (Model.IsScrollChanging)
                return;

            Model.SelectedTreeItem = routedPropertyChangedEventArgs.NewValue;

            ThreadUtil.InvokeIfNecessary(async () =>
            {
                // The lookup matches by the element's Tag, which the load step set to the owning
                // tree item.
                var item =
                    Model.DocumentItems.Union(Model.AllDocumentElements).FirstOrDefault(o => o.Tag == Model.SelectedTreeItem);

                // Scroll to the item
                if (item != null)
                {
                    Model.IsClickChanging = true;

                    try
                    {
                        Model.SelectedItem = item;

                        // Get the size of the meta element
                        var transformedBounds = item.TransformToAncestor(_scrollViewer).TransformBounds(new Rect(new Point(0, 0),
                            item.RenderSize));

                        // The transformed Top is the item's position relative to the viewport.
                        // Adding the current offset gives its absolute offset in the content: at
                        // offset 300, an item 120 below the top scrolls to 420 and lands at the
                        // top.
                        _scrollViewer.ScrollToVerticalOffset(transformedBounds.Top +
                                                             _scrollViewer.VerticalOffset);
                    }
                    catch (InvalidOperationException)
                    {
                        // The element is not under the ScrollViewer, so there is nothing to scroll to.
                    }
                    finally
                    {
                        // The flag stays set for 500 ms after the scroll so the ScrollChanged
                        // events it raises are ignored. Because it sits in finally, the flag also
                        // resets when the transform fails.
                        await Task.Delay(500);
                        Model.IsClickChanging = false;
                    }
                }
            });
        }
    }

    /// <summary>
    /// State shared with AboutView: the section collections, the current selections on both sides,
    /// and the two flags that stop scroll tracking and click scrolling from feeding back into each
    /// other.
    /// </summary>
    public class AboutViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private Prism.Commands.DelegateCommand _collapseAll;
        private Prism.Commands.DelegateCommand _expandAll;
        private System.Collections.ObjectModel.ObservableCollection<FrameworkElement> documentItems =
            new System.Collections.ObjectModel.ObservableCollection<FrameworkElement>();

        /// <summary>
        /// isClickChanging is set while a click-driven scroll is in progress; isScrollChanging is
        /// set while scroll tracking selects a tree item.
        /// </summary>
        private bool isClickChanging;
        private bool isScrollChanging;

        private System.Collections.ObjectModel.ObservableCollection<FrameworkElement> visibleDocuments =
            new System.Collections.ObjectModel.ObservableCollection<FrameworkElement>();

        private object selectedItem;
        private object selectedTreeItem;

        /// <summary>
        /// Each command is created on first access and then reused.
        /// </summary>
        public Prism.Commands.DelegateCommand CollapseAllCommand =>
            _collapseAll ?? (_collapseAll = new Prism.Commands.DelegateCommand(CollapseAll));

        public System.Collections.ObjectModel.ObservableCollection<FrameworkElement> DocumentItems
        {
            get => documentItems;
            set
            {
                // Assigning an equal value raises no PropertyChanged; the same check is used by
                // every notifying setter here.
                if (Equals(value, documentItems)) return;
                documentItems = value;
                OnPropertyChanged();
            }
        }

        public Prism.Commands.DelegateCommand ExpandAllCommand =>
            _expandAll ?? (_expandAll = new Prism.Commands.DelegateCommand(CmdExpandAll));


        public bool IsClickChanging
        {
            get => isClickChanging;
            set
            {
                if (value == isClickChanging) return;
                isClickChanging = value;
                OnPropertyChanged();
            }
        }

        public bool IsScrollChanging
        {
            get => isScrollChanging;
            set
            {
                if (value == isScrollChanging) return;
                isScrollChanging = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A plain auto-property: replacing this list raises no change notification, unlike the
        /// collections above.
        /// </summary>
        public List<FrameworkElement> AllDocumentElements { get; set; } = new List<FrameworkElement>();

        public object SelectedItem
        {
            get => selectedItem;
            set
            {
                if (Equals(value, selectedItem)) return;
                selectedItem = value;
                OnPropertyChanged();
            }
        }

        public object SelectedTreeItem
        {
            get => selectedTreeItem;
            set
            {
                if (Equals(value, selectedTreeItem)) return;
                selectedTreeItem = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set by the view's constructor; CollapseAll and CmdExpandAll walk its tree and need it to
        /// be non-null.
        /// </summary>
        public AboutView View { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<FrameworkElement> VisibleDocuments
        {
            get => visibleDocuments;
            set
            {
                if (Equals(value, visibleDocuments)) return;
                visibleDocuments = value;
                OnPropertyChanged();
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void CollapseAll()
        {
            foreach (var treeViewItem in View.GetAllTree())
            {
                treeViewItem.IsExpanded = false;
            }
        }

        public void CmdExpandAll()
        {
            foreach (var treeViewItem in View.GetAllTree())
            {
                treeViewItem.IsExpanded = true;
            }
        }

        [Welrenia.Avalon.Communication.Annotations.NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // CallerMemberName fills in the calling property's name, so the setters pass no
            // argument.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
