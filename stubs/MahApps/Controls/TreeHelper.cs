// Stand-in for the MahApps.Metro library (MahApps.Metro.Controls.TreeHelper): written from this
// client's callers.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace MahApps.Metro.Controls;

/// <summary>
/// Walks the visual tree, falling back to the logical tree where there is no visual parent.
/// </summary>
public static class TreeHelper
{
    /// <summary>
    /// The nearest ancestor of type T, or null.
    /// </summary>
    public static T TryFindParent<T>(this DependencyObject child)
        where T : DependencyObject
    {
        var parent = GetParentObject(child);
        while (parent != null && !(parent is T))
        {
            parent = GetParentObject(parent);
        }

        return parent as T;
    }

    /// <summary>
    /// The element itself or its nearest ancestor that is a T, or null.
    /// </summary>
    public static T GetVisualAncestor<T>(this DependencyObject d)
        where T : class
    {
        var item = d;
        while (item != null && !(item is T))
        {
            item = GetParentObject(item);
        }

        return item as T;
    }

    /// <summary>
    /// Depth-first search of the visual descendants for a T, named childName when one is given.
    /// </summary>
    public static T FindChild<T>(this DependencyObject parent, string childName = null)
        where T : DependencyObject
    {
        if (parent == null)
        {
            return null;
        }

        var count = VisualTreeHelper.GetChildrenCount(parent);
        for (var i = 0; i < count; i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            if (child is T match && (string.IsNullOrEmpty(childName) || (child is FrameworkElement element && element.Name == childName)))
            {
                return match;
            }

            var found = FindChild<T>(child, childName);
            if (found != null)
            {
                return found;
            }
        }

        return null;
    }

    /// <summary>
    /// All descendants of type T, parents before their children.
    /// </summary>
    public static IEnumerable<T> FindChildren<T>(this DependencyObject source, bool forceUsingTheVisualTreeHelper = false)
        where T : DependencyObject
    {
        foreach (var child in GetChildObjects(source, forceUsingTheVisualTreeHelper))
        {
            if (child is T match)
            {
                yield return match;
            }

            foreach (var descendant in FindChildren<T>(child, forceUsingTheVisualTreeHelper))
            {
                yield return descendant;
            }
        }
    }

    /// <summary>
    /// The direct children: the logical ones for framework elements, unless the visual tree is
    /// forced.
    /// </summary>
    public static IEnumerable<DependencyObject> GetChildObjects(this DependencyObject parent, bool forceUsingTheVisualTreeHelper = false)
    {
        if (parent == null)
        {
            return Enumerable.Empty<DependencyObject>();
        }

        if (!forceUsingTheVisualTreeHelper && (parent is ContentElement || parent is FrameworkElement))
        {
            return LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>();
        }

        if (parent is Visual || parent is Visual3D)
        {
            var count = VisualTreeHelper.GetChildrenCount(parent);
            return Enumerable.Range(0, count).Select(i => VisualTreeHelper.GetChild(parent, i));
        }

        return Enumerable.Empty<DependencyObject>();
    }

    private static DependencyObject GetParentObject(DependencyObject child)
    {
        if (child is ContentElement contentElement)
        {
            return ContentOperations.GetParent(contentElement)
                ?? (contentElement as FrameworkContentElement)?.Parent;
        }

        if (child is Visual || child is Visual3D)
        {
            var parent = VisualTreeHelper.GetParent(child);
            if (parent != null)
            {
                return parent;
            }
        }

        return LogicalTreeHelper.GetParent(child);
    }
}
