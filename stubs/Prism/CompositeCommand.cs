// Stand-in for the Prism library (Prism.Commands.CompositeCommand): written from this client's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Prism.Commands;

/// <summary>
/// A command that runs all of its registered commands; it can execute when there is at least one
/// and every one of them can.
/// </summary>
public class CompositeCommand : ICommand
{
    private readonly List<ICommand> _commands = new List<ICommand>();

    public event EventHandler CanExecuteChanged;

    public void RegisterCommand(ICommand command)
    {
        _commands.Add(command);
        command.CanExecuteChanged += OnCommandCanExecuteChanged;
        OnCommandCanExecuteChanged(this, EventArgs.Empty);
    }

    public void UnregisterCommand(ICommand command)
    {
        if (_commands.Remove(command))
        {
            command.CanExecuteChanged -= OnCommandCanExecuteChanged;
            OnCommandCanExecuteChanged(this, EventArgs.Empty);
        }
    }

    public bool CanExecute(object parameter)
    {
        return _commands.Count > 0 && _commands.All(command => command.CanExecute(parameter));
    }

    public void Execute(object parameter)
    {
        foreach (var command in _commands.ToList())
        {
            command.Execute(parameter);
        }
    }

    private void OnCommandCanExecuteChanged(object sender, EventArgs e)
    {
        CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
