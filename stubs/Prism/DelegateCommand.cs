// Stand-in for the Prism library (Prism.Commands.DelegateCommand): written from this client's callers.
using System;
using System.Linq.Expressions;

namespace Prism.Commands;

public class DelegateCommand : DelegateCommandBase
{
    private readonly Action _executeMethod;
    private readonly Func<bool> _canExecuteMethod;

    public DelegateCommand(Action executeMethod)
        : this(executeMethod, () => true)
    {
    }

    public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
    {
        _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
        _canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
    }

    /// <summary>
    /// Runs the delegate without checking CanExecute.
    /// </summary>
    public void Execute()
    {
        _executeMethod();
    }

    private bool CanExecute()
    {
        return _canExecuteMethod();
    }

    /// <summary>
    /// Raises CanExecuteChanged whenever any property along the expression's member chain changes.
    /// </summary>
    public DelegateCommand ObservesProperty<T>(Expression<Func<T>> propertyExpression)
    {
        ObservesPropertyInternal(propertyExpression);
        return this;
    }

    protected override bool CanExecuteCore(object parameter)
    {
        return CanExecute();
    }

    protected override void ExecuteCore(object parameter)
    {
        Execute();
    }
}
