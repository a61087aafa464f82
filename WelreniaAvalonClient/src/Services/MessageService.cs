/*
 * Keeps SignalR and web-request log entries in two synchronised collections and exposes two
 * logging switches. PropertyChanged is raised only when a switch or a whole collection is replaced
 * with a different value. Adding an entry goes to whichever collection is current, then fires an
 * event with no arguments, so listeners read the collection themselves.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Welrenia.Avalon.Communication.DataObject.SignalR;

namespace Welrenia.Avalon.Client.Services;

public class MessageService : INotifyPropertyChanged
{
    private bool _isServerApiLoggingEnabled;
    private bool _isSignalRLoggingEnabled;
    /// <summary>
    /// SynchronizedCollection locks around its own Add, so entries may be added from several
    /// threads.
    /// </summary>
    private SynchronizedCollection<SignalRLogItem> _signalRLogItems = new();
    private SynchronizedCollection<WebRequestLogItemModel> _webRequests = new();
    public bool IsServerApiLoggingEnabled
    {
        get => _isServerApiLoggingEnabled;
        set
        {
            if (value == _isServerApiLoggingEnabled) return;
            _isServerApiLoggingEnabled = value;
            OnPropertyChanged();
        }
    }

    public bool IsSignalRLoggingEnabled
    {
        get => _isSignalRLoggingEnabled;
        set
        {
            if (value == _isSignalRLoggingEnabled) return;
            _isSignalRLoggingEnabled = value;
            OnPropertyChanged();
        }
    }

    public SynchronizedCollection<SignalRLogItem> SignalRLogItems
    {
        get => _signalRLogItems;
        set
        {
            // Assigning the same instance is ignored; only a different collection raises a
            // notification.
            if (Equals(value, _signalRLogItems)) return;
            _signalRLogItems = value;
            OnPropertyChanged();
        }
    }

    public SynchronizedCollection<WebRequestLogItemModel> WebRequests
    {
        get => _webRequests;
        set
        {
            if (Equals(value, _webRequests)) return;
            _webRequests = value;
            OnPropertyChanged();
        }
    }

    public event System.Action? WebRequestLogAdded;
    public event System.Action? SignalRLogAdded;
    public event PropertyChangedEventHandler? PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Generic form of the setters above: returns false and stays silent when the default comparer
    /// finds the values equal, otherwise stores the value and notifies under the caller's member
    /// name.
    /// </summary>
    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
            return false;

        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }

    /// <summary>
    /// Adds whether or not IsSignalRLoggingEnabled is set; the event fires after the add, so a
    /// handler already sees the new item.
    /// </summary>
    public void AddSignalRLog(SignalRLogItem webRequestLogItemModel)
    {
        SignalRLogItems.Add(webRequestLogItemModel);
        SignalRLogAdded?.Invoke();
    }

    /// <summary>
    /// Same add-then-notify order as AddSignalRLog, without checking IsServerApiLoggingEnabled.
    /// </summary>
    public void AddWebRequest(WebRequestLogItemModel webRequestLogItemModel)
    {
        WebRequests.Add(webRequestLogItemModel);
        WebRequestLogAdded?.Invoke();
    }
}
