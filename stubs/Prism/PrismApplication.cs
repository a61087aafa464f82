// Stand-in for the Prism library (Prism.Unity.PrismApplication): written from this client's callers.
using System.Windows;
using Prism.Ioc;
using Prism.Mvvm;

namespace Prism.Unity;

/// <summary>
/// Application base that bootstraps a Unity container and shows the shell window from OnStartup.
/// </summary>
public abstract class PrismApplication : Application
{
    public IContainerProvider Container { get; private set; }

    /// <summary>
    /// Runs the whole bootstrap synchronously, so it also works when called late from an
    /// async void override on the UI thread.
    /// </summary>
    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        ConfigureViewModelLocator();

        var adapter = new UnityContainerAdapter(new global::Unity.UnityContainer());
        Container = adapter;
        RegisterTypes(adapter);

        var shell = CreateShell();
        if (shell != null)
        {
            MainWindow = shell;
            shell.Show();
        }
    }

    /// <summary>
    /// By default view models are resolved from the container.
    /// </summary>
    protected virtual void ConfigureViewModelLocator()
    {
        ViewModelLocationProvider.SetDefaultViewModelFactory((view, viewModelType) => Container.Resolve(viewModelType));
    }

    protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

    protected abstract Window CreateShell();
}
