/*
 * Bindable log entry for one SignalR message, recording its type, length and time. Each setter
 * returns early when the value is unchanged and otherwise raises PropertyChanged, so bound views
 * refresh only on real changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Welrenia.Avalon.Communication.DataObject.SignalR;

public class SignalRLogItem : INotifyPropertyChanged
{
    private int _messageLength;
    private string _messageType;
    
    private DateTimeOffset _timestamp;
    public int MessageLength
    {
        get => _messageLength;
        set
        {
            if (value == _messageLength) return;
            _messageLength = value;
            OnPropertyChanged();
        }
    }

    public string MessageType
    {
        get => _messageType;
        set
        {
            if (value == _messageType) return;
            _messageType = value;
            OnPropertyChanged();
        }
    }

    public DateTimeOffset Timestamp
    {
        get => _timestamp;
        set
        {
            if (value.Equals(_timestamp)) return;
            _timestamp = value;
            OnPropertyChanged();
            // TimestampStr is computed from _timestamp, so it must be announced here or bound
            // views keep showing the old text.
            OnPropertyChanged(nameof(TimestampStr));
        }
    }

    /// <summary>
    /// Local 12-hour time with milliseconds; for example, 14:05:09.123 local becomes 02:05:09.123
    /// PM where the culture's designator is PM.
    /// </summary>
    public string TimestampStr => _timestamp.LocalDateTime.ToString(@"hh\:mm\:ss\.fff tt");

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Same compare-then-notify pattern as the setters above: it returns false and raises nothing
    /// when the value is equal.
    /// </summary>
    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}
