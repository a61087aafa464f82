// Stand-in for the Prism library (Prism.Commands.DelegateCommand<T>): written from this client's
// callers.
using System;
using System.Linq.Expressions;

namespace Prism.Commands;

public class DelegateCommand<T> : DelegateCommandBase
{
    private readonly Action<T> _executeMethod;
    private readonly Func<T, bool> _canExecuteMethod;

    public DelegateCommand(Action<T> executeMethod)
        : this(executeMethod, _ => true)
    {
    }

    public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
    {
        _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
        _canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
    }

    /// <summary>
    /// Runs the delegate without checking CanExecute.
    /// </summary>
    public void Execute(T parameter)
    {
        _executeMethod(parameter);
    }

    private bool CanExecute(T parameter)
    {
        return _canExecuteMethod(parameter);
    }

    /// <summary>
    /// Raises CanExecuteChanged whenever any property along the expression's member chain changes.
    /// </summary>
    public DelegateCommand<T> ObservesProperty<TType>(Expression<Func<TType>> propertyExpression)
    {
        ObservesPropertyInternal(propertyExpression);
        return this;
    }

    protected override bool CanExecuteCore(object parameter)
    {
        return CanExecute((T)parameter);
    }

    protected override void ExecuteCore(object parameter)
    {
        Execute((T)parameter);
    }
}
