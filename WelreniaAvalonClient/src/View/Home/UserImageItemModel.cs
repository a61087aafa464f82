/*
 * Bindable profile image data: an image string plus an accent color stored as a number and turned
 * into a brush for display. Setters announce the properties that depend on them. UpdateImage
 * announces them again so bindings re-read after changes made elsewhere.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using System.Windows.Media;

namespace Welrenia.Avalon.Client.View.Home;

public class UserImageItemModel : INotifyPropertyChanged
{
    private long m_accentColor;
    private string m_profileImage;

    public long AccentColor
    {
        get => m_accentColor;
        set
        {
            if (value == m_accentColor)
                return;

            m_accentColor = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(DiscordAccentBrush));
            OnPropertyChanged(nameof(IsAccentColorAvailable));
        }
    }

    /// <summary>
    /// This is computed, so it is left out of both System.Text.Json and Newtonsoft serialization.
    /// </summary>
    [JsonIgnore]
    [Newtonsoft.Json.JsonIgnore]
    public SolidColorBrush DiscordAccentBrush
    {
        get
        {
            try
            {
                // Values of 1 or less give null. Otherwise the value is written as at least six
                // hex digits, so 16711680 becomes #FF0000, which is red. Any string the converter
                // rejects also gives null.
                if (AccentColor <= 1) return null;
                return new SolidColorBrush((Color) ColorConverter.ConvertFromString($"#{AccentColor:X6}"));
            }
            catch (Exception)
            {
                // ignored
            }

            return null;
        }
    }

    public bool IsAccentColorAvailable => AccentColor > 0;

    public bool IsProfileImageEmpty => string.IsNullOrWhiteSpace(ProfileImage);

    public string ProfileImage
    {
        get => m_profileImage;
        set
        {
            if (value == m_profileImage)
                return;

            m_profileImage = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(IsProfileImageEmpty));
            // Changing the image also announces AccentColor, so accent bindings re-read alongside
            // it.
            OnPropertyChanged(nameof(AccentColor));
        }
    }

    public void UpdateImage()
    {
        OnPropertyChanged(nameof(IsProfileImageEmpty));
        OnPropertyChanged(nameof(IsAccentColorAvailable));

        OnPropertyChanged(nameof(AccentColor));
        // The brush is announced only when the accent color is greater than 0.
        if (IsAccentColorAvailable) OnPropertyChanged(nameof(DiscordAccentBrush));
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Returns false with no notice when the value is equal; otherwise it stores the value and
    /// raises PropertyChanged for the caller.
    /// </summary>
    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;

        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}
