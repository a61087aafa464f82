/*
 * Contract for filtering items of type T by text, with an event that asks the view to refresh.
 */
using System;

namespace Welrenia.Avalon.Client.View.Character;

public interface IItemFilteringOptions<T>
{
    string FilterText { get; set; }

    event Action FilterViewRefreshRequest;

    bool CheckString(T item);

    bool ShouldShow(T item);
}
