/*
 * On Loaded, for a visible element whose DataContext is a UserItemModel with a Group and no
 * refresh flagged, refreshes the group values twice, 250 ms apart, and then the user's fields,
 * swallowing any exception. It only clears IsRefreshingGroup and never sets it.
 */
using System;
using System.Windows;
using Welrenia.Avalon.Client.View.Home;
using Microsoft.Xaml.Behaviors;
using Task = System.Threading.Tasks.Task;

namespace Welrenia.Avalon.Client;

public class PlayerUserListUpdateBehavior : Behavior<FrameworkElement>
{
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
        if (sender is FrameworkElement ele && ele.DataContext is UserItemModel user && ele.IsVisible && !user.IsRefreshingGroup)
            try
            {
                if (user.Group !=null)
                {
                    // Invoke runs the lambda on the dispatcher and returns its task; awaiting it
                    // covers the 250 ms pause, so finally runs after both updates.
                    await Application.Current.Dispatcher.Invoke(
                        async () =>
                        {
                            user?.Group?.UpdateGroupValues();
                            await Task.Delay(250);
                            user?.Group?.UpdateGroupValues();
                            user?.UpdateFields();
                        }
                    );
                }
            }
            catch { }
            finally
            {
                // Reached on every path past the gate, including a null Group or a swallowed
                // exception.
                user.IsRefreshingGroup = false;
            }
    }
}
