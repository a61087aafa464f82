/*
 * Holds one floating combat number, with its value, crit flag and expiry, for WPF binding. The
 * PropertyChanged event is custom. Subscribing picks a fresh random margin and makes the item
 * visible, while unsubscribing hides it. Visibility therefore follows whether a binding is
 * attached. Notifications are raised on the private _propertyChanged event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Welrenia.Avalon.Client.View.Arena;

public class FloatingStatItemModel : INotifyPropertyChanged {
    private static readonly Random _random        = new();
    private                int    _maxRandom;

    public FloatingStatItemModel() { }

    public bool Crit {
        get => _crit;
        set {
            if (value == _crit) return;
            _crit = value;
            OnPropertyChanged();
        }
    }

    public DateTimeOffset Expires { get; set; }

    public bool IsVisible {
        get => _isVisible;
        set {
            if (value == _isVisible) return;
            _isVisible = value;
            OnPropertyChanged();
        }
    }

    public Thickness RandomMargin { get; set; }

    public int Value {
        get => _value;
        set {
            if (value == _value) return;
            _value = value;
            OnPropertyChanged();
        }
    }

    public event PropertyChangedEventHandler PropertyChanged {
        add {
            // RandomMargin raises no notification, so it is set before the handler is added and
            // the new subscriber reads the fresh value.
            RandomMargin =  GenerateRandomMargin();
            _propertyChanged += value;
            // Set after the handler is added, so the new subscriber receives this change.
            IsVisible        =  true;
        }

        remove {
            _propertyChanged -= value;
            IsVisible        =  false;
        }
    }

    private event PropertyChangedEventHandler _propertyChanged;

    private Thickness GenerateRandomMargin() {
        // Each side is drawn from 0 to 25, because Random.Next excludes its upper bound of 26.
        _maxRandom = 26;

        return new Thickness(_random.Next(0, _maxRandom),
                             _random.Next(0, _maxRandom),
                             _random.Next(0, _maxRandom),
                             _random.Next(0, _maxRandom));
    }

    private bool _crit;

    private bool _isVisible;

    private int _value;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
        _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null) {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}
