// Stand-in for the Prism library (Prism.Commands.DelegateCommandBase): written from this client's
// callers.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Windows.Input;

namespace Prism.Commands;

/// <summary>
/// Shared part of the delegate commands: CanExecuteChanged raised on the thread the command was
/// created on, and the property observers behind ObservesProperty.
/// </summary>
public abstract class DelegateCommandBase : ICommand
{
    private readonly SynchronizationContext _synchronizationContext = SynchronizationContext.Current;
    private readonly List<PropertyObserver> _observers = new List<PropertyObserver>();

    public event EventHandler CanExecuteChanged;

    public void RaiseCanExecuteChanged()
    {
        var handler = CanExecuteChanged;
        if (handler == null)
        {
            return;
        }

        if (_synchronizationContext != null && _synchronizationContext != SynchronizationContext.Current)
        {
            _synchronizationContext.Post(_ => handler(this, EventArgs.Empty), null);
        }
        else
        {
            handler(this, EventArgs.Empty);
        }
    }

    protected void ObservesPropertyInternal<T>(Expression<Func<T>> propertyExpression)
    {
        _observers.Add(PropertyObserver.Observe(propertyExpression, RaiseCanExecuteChanged));
    }

    bool ICommand.CanExecute(object parameter)
    {
        return CanExecuteCore(parameter);
    }

    void ICommand.Execute(object parameter)
    {
        ExecuteCore(parameter);
    }

    protected abstract bool CanExecuteCore(object parameter);

    protected abstract void ExecuteCore(object parameter);
}
