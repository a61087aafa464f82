/*
 * Exposes the game service, runtime settings and the current main control and main window view
 * models to the overlay drop-down settings view.
 */
using Welrenia.Avalon.Client.Config;
using Welrenia.Avalon.Client.Services;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Welrenia.Avalon.Client.View.Overlay;

public class OverlayDropDownSettingsViewModel : INotifyPropertyChanged
{
    public GameService GameService { get; }
    /// <summary>
    /// Reads the static current instance on each access rather than storing it.
    /// </summary>
    public MainControlViewModel MainControlViewModel => MainControlViewModel.CurrentMainControlViewModel;
    public MainWindowViewModel MainWindowViewModel => MainWindowViewModel.CurrentMainWindowViewModel;

    public RuntimeSettings RuntimeSettings { get; }

    public OverlayDropDownSettingsViewModel(ConfigManager configManager, GameService gameService)
    {
        // Captured once here, so this view model keeps the RuntimeSettings object that the config
        // manager held when it was constructed.
        RuntimeSettings = configManager.RuntimeSettings;
        GameService = gameService;
    }
    
    public event PropertyChangedEventHandler? PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Stores and notifies only when the default comparer finds the values different, and returns
    /// whether it did.
    /// </summary>
    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}
