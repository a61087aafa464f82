/*
 * View model for the arena group window. It keeps the ConfigManager it was given and exposes that
 * manager's RuntimeSettings for binding, with the usual property-change helpers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Welrenia.Avalon.Client.Config;

namespace Welrenia.Avalon.Client.View.Arena
{
    public class ArenaGroupWindowViewModel : INotifyPropertyChanged
    {
        public ConfigManager ConfigManager { get; }

        public RuntimeSettings RuntimeSettings { get; set; }

        public ArenaGroupWindowViewModel(ConfigManager configManager)
        {
            ConfigManager = configManager;
            // The settings object is read once here. If the ConfigManager later holds a different
            // RuntimeSettings instance, this property keeps the old one until it is set.
            RuntimeSettings = configManager.RuntimeSettings;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
