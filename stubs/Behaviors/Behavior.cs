// Stand-in for the Microsoft.Xaml.Behaviors.Wpf library (Microsoft.Xaml.Behaviors.Behavior<T>):
// written from this client's callers.
using System.Windows;

namespace Microsoft.Xaml.Behaviors;

/// <summary>
/// Behaviour for one object of type T (AssociatedObject). The client attaches none; its behaviours
/// only override OnAttached and OnDetaching.
/// </summary>
public abstract class Behavior<T> : DependencyObject
    where T : DependencyObject
{
    protected T AssociatedObject { get; }

    protected virtual void OnAttached()
    {
    }

    protected virtual void OnDetaching()
    {
    }
}
