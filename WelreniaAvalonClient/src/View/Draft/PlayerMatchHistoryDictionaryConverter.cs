/*
 * Converts a draft view model into the recent match history stored for its selected player, for
 * one-way binding.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Welrenia.Avalon.Client.View.Draft
{
    public class PlayerMatchHistoryDictionaryConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DraftViewModel draftViewModel)
            {
                // A player with no entry leaves data at the dictionary's default value, so the
                // binding receives that value instead of an exception.
                draftViewModel.RecentMatchHistoryConcurrentDictionary.TryGetValue(draftViewModel.SelectedPlayer, out var data);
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
