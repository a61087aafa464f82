/*
 * Records one web request and its response as a row for a WPF log view. Setters ignore unchanged
 * values and raise their own change events. The StatusCode, Timestamp and TotalRequestTime setters
 * also refresh the computed properties derived from them: the status-range flags, the timestamp
 * text and the duration text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Runtime.CompilerServices;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;

namespace Welrenia.Avalon.Client.Services;

public class WebRequestLogItemModel : INotifyPropertyChanged
{
    private string _baseUri;
    private string _request;
    private string _requestType;
    private string _response;
    private int _responseLength;
    private string _responseType;
    private string _route;
    /// <summary>
    /// The status code and verb are nullable, so a row can exist before a response or verb is
    /// known.
    /// </summary>
    private HttpStatusCode? _statusCode;
    private DateTimeOffset _timestamp;
    private TimeSpan _totalRequestTime;
    private ERouteVerb? _verb;

    #region Properties

    public string BaseUri
    {
        get => _baseUri;
        set
        {
            if (value == _baseUri)
            { return; }

            _baseUri = value;

            OnPropertyChanged("BaseUri");
        }
    }

    /// <summary>
    /// A null StatusCode casts to a null int?, which matches no relational pattern, so all three
    /// flags are false. For example, 404 makes only IsAny400 true.
    /// </summary>
    public bool IsAny200 => (int?)StatusCode is >= 200 and < 300;

    public bool IsAny400 => (int?)StatusCode is >= 400 and < 500;
    public bool IsAny500 => (int?)StatusCode is >= 500 and < 600;

    public string Request
    {
        get => _request;
        set
        {
            if (value == _request)
            { return; }

            _request = value;

            OnPropertyChanged("Request");
        }
    }

    /// <summary>
    /// Shows minutes, seconds and milliseconds only; hours and days are dropped. For example, 1.5
    /// seconds shows as "00:01.500", and 1 hour 2 minutes 3 seconds shows as "02:03.000".
    /// </summary>
    public string RequestDuration => $"{TotalRequestTime:mm\\:ss\\.fff}";

    public string RequestType
    {
        get => _requestType;
        set
        {
            if (value == _requestType)
            { return; }

            _requestType = value;

            OnPropertyChanged("RequestType");
        }
    }

    public string Response
    {
        get => _response;
        set
        {
            if (value == _response)
            { return; }

            _response = value;

            OnPropertyChanged("Response");
        }
    }

    public int ResponseLength
    {
        get => _responseLength;
        set
        {
            if (value == _responseLength)
            { return; }

            _responseLength = value;

            OnPropertyChanged("ResponseLength");
        }
    }

    public string ResponseType
    {
        get => _responseType;
        set
        {
            if (value == _responseType)
            { return; }

            _responseType = value;

            OnPropertyChanged("ResponseType");
        }
    }

    public string Route
    {
        get => _route;
        set
        {
            if (value == _route)
            { return; }

            _route = value;

            OnPropertyChanged("Route");
        }
    }

    public HttpStatusCode? StatusCode
    {
        get => _statusCode;
        set
        {
            if (value == _statusCode)
            { return; }

            _statusCode = value;

            // The three range flags are computed from StatusCode, so they must be announced here
            // or bindings keep stale values.
            OnPropertyChanged("StatusCode");
            OnPropertyChanged("IsAny200");
            OnPropertyChanged("IsAny400");
            OnPropertyChanged("IsAny500");
        }
    }

    public DateTimeOffset Timestamp
    {
        get => _timestamp;
        set
        {
            // Equality here compares instants, so changing only the offset of the same moment is
            // ignored.
            if (value.Equals(_timestamp))
            { return; }

            _timestamp = value;

            OnPropertyChanged("Timestamp");
            OnPropertyChanged("TimestampStr");
        }
    }

    /// <summary>
    /// Converts to local time, then formats on a 12-hour clock with an AM/PM marker from the
    /// current culture. For example, 14:05:09.123 local time shows as "02:05:09.123 PM".
    /// </summary>
    public string TimestampStr => $"{Timestamp.LocalDateTime:hh\\:mm\\:ss\\.fff tt}";

    public TimeSpan TotalRequestTime
    {
        get => _totalRequestTime;
        set
        {
            if (value.Equals(_totalRequestTime))
            { return; }

            _totalRequestTime = value;

            OnPropertyChanged("TotalRequestTime");
            // RequestDuration is computed from this value, so it is refreshed along with it.
            OnPropertyChanged("RequestDuration");
        }
    }

    public ERouteVerb? Verb
    {
        get => _verb;
        set
        {
            if (value == _verb)
            { return; }

            _verb = value;

            OnPropertyChanged("Verb");
        }
    }
    #endregion
    public event PropertyChangedEventHandler PropertyChanged;

    #region Private Methods

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Returns false without notifying when the value is equal under the default comparer.
    /// Otherwise it stores the value, raises the event under the caller's name and returns true.
    /// </summary>
    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
        { return false; }

        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }

    #endregion
}
