/*
 * Converts a draft view model into the recent history entry for its currently selected class, for
 * one-way binding.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Welrenia.Avalon.Client.View.Draft
{
    public class BanHistoryDictionaryConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DraftViewModel draftViewModel)
            {
                // The enum is cast to int because the dictionary is keyed by class number. A
                // missing key leaves data at the value type's default, and that default is
                // returned.
                draftViewModel.RecentClassHistoryConcurrentDictionary.TryGetValue((int)draftViewModel.SelectedClass.Class, out var data);
                return data;
            }

            // Any other bound value yields null.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
