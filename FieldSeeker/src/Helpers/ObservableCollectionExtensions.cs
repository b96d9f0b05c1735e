/*
 * Adds AddRange to ObservableCollection: it appends the items one at a time in enumeration order,
 * so observers get one change notification per item.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace FieldSeeker.Helpers
{
    public static class ObservableCollectionExtensions
    {
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
        }
    }
}
