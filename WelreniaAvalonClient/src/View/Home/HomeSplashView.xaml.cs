/*
 * Code-behind for the home splash view; it loads the markup and exposes the data context as a
 * typed model.
 */
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Welrenia.Avalon.Client.Config;

namespace Welrenia.Avalon.Client.View.Home;

/// <summary>
///     Interaction logic for HomeSplashView.xaml
/// </summary>
public partial class HomeSplashView
{
    public HomeSplashView()
    {
        InitializeComponent();
        // Only a context that is already set when InitializeComponent returns is seen here; a
        // missing context or one of another type leaves Model null.
        Model = DataContext as HomeSplashViewModel;
    }

    public HomeSplashViewModel Model { get; set; }
}
