using System;
using System.Threading.Tasks;
using System.Windows;

namespace Welrenia.Avalon.Client;

/// <summary>
/// Runs work on the UI dispatcher. On the UI thread itself the work runs at once, so the callers
/// never deadlock by waiting on their own thread.
/// </summary>
public static class ThreadUtil
{
    public static void InvokeIfNecessary(Action action)
    {
        var dispatcher = Application.Current?.Dispatcher;
        if (dispatcher == null || dispatcher.CheckAccess())
            action();
        else
            dispatcher.Invoke(action);
    }

    /// <summary>
    /// The returned task completes when the async work has finished on the UI thread.
    /// </summary>
    public static Task InvokeIfNecessary(Func<Task> action)
    {
        var dispatcher = Application.Current?.Dispatcher;
        if (dispatcher == null || dispatcher.CheckAccess())
            return action();

        return dispatcher.Invoke(action);
    }
}
