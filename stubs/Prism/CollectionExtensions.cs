// Stand-in for the Prism library (Prism.Core's System.Collections.ObjectModel.CollectionExtensions):
// written from this client's callers.
using System.Collections.Generic;

namespace System.Collections.ObjectModel
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds each item in turn, so an ObservableCollection raises CollectionChanged per item.
        /// </summary>
        public static Collection<T> AddRange<T>(this Collection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
            return collection;
        }
    }
}
