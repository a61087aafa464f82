using System;

namespace Welrenia.Avalon.Client.View.Home;

/// <summary>
/// An item identified by a single Guid.
/// </summary>
public interface IGuidKey
{
    Guid Key { get; }
}
