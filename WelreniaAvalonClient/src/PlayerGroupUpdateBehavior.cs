/*
 * On each Loaded, when a HomeViewModel is bound, queues work on the application dispatcher. The
 * queued step runs only if the element is visible, the group service is not refreshing users, and
 * no earlier run of this behavior is still in progress. A flag held across a 200 ms and a 500 ms
 * delay enforces the last condition.
 */
using System;
using System.Windows;
using Welrenia.Avalon.Client.View.Home;
using Microsoft.Xaml.Behaviors;
using Task = System.Threading.Tasks.Task;

namespace Welrenia.Avalon.Client;

public class PlayerGroupUpdateBehavior : Behavior<FrameworkElement>
{
    /// <summary>
    /// Bindable from markup; while it is null, Loaded does nothing.
    /// </summary>
    public static readonly DependencyProperty HomeViewModelProperty = DependencyProperty.Register(
        "HomeViewModel",
        typeof(HomeViewModel), typeof(PlayerGroupUpdateBehavior), new PropertyMetadata(null)
    );

    /// <summary>
    /// Read and written only on the dispatcher thread, because continuations resume there, so no
    /// lock is needed; cleared in finally even when a step throws.
    /// </summary>
    private bool _isLoadingGroupStyle;

    public HomeViewModel HomeViewModel
    {
        get => (HomeViewModel)GetValue(HomeViewModelProperty);
        set => SetValue(HomeViewModelProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.Loaded += AssociatedObjectOnLoaded;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
    }

    private async void AssociatedObjectOnLoaded(object sender, RoutedEventArgs e)
    {
        // InvokeAsync is not awaited, so the checks below run later, when the dispatcher reaches
        // the item, and visibility may have changed by then.
        if (sender is FrameworkElement ele && HomeViewModel != null)
            Application.Current.Dispatcher.InvokeAsync(
                async () =>
                {
                    if (!_isLoadingGroupStyle && !HomeViewModel.GroupService.IsRefreshingUsers && ele.IsVisible)
                    {
                        _isLoadingGroupStyle = true;
                        try
                        {
                            // Task.Run keeps the delays off the UI thread; awaiting the task
                            // returned by Invoke waits for the dispatched lambda to finish.
                            await Task.Run(async () =>
                            {
                                await Task.Delay(200);
                                await Application.Current.Dispatcher.Invoke(
                                    async () =>
                                    {
                                    }
                                );
                                await Task.Delay(500);
                            });
                        }
                        finally
                        {
                            _isLoadingGroupStyle = false;
                        }
                    }
                }
            );
    }
}
