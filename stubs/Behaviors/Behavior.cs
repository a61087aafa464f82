// Stand-in for the Microsoft.Xaml.Behaviors.Wpf library (Microsoft.Xaml.Behaviors.Behavior<T>):
// written from this client's callers.
using System.Windows;

namespace Microsoft.Xaml.Behaviors;

/// <summary>
/// Behaviour attached to one object of type T: Attach sets AssociatedObject and calls OnAttached,
/// Detach calls OnDetaching and clears it.
/// </summary>
public abstract class Behavior<T> : DependencyObject
    where T : DependencyObject
{
    protected T AssociatedObject { get; private set; }

    public void Attach(DependencyObject dependencyObject)
    {
        AssociatedObject = (T)dependencyObject;
        OnAttached();
    }

    public void Detach()
    {
        OnDetaching();
        AssociatedObject = null;
    }

    protected virtual void OnAttached()
    {
    }

    protected virtual void OnDetaching()
    {
    }
}
