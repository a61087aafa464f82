/*
 * Turns a PeerData or ArenaClassInformation value into a win percentage as a double.
 */
using System;
using Welrenia.Avalon.Communication.DataObject.Web;

namespace Welrenia.Avalon.Client.View {
    public class WinrateConverter : System.Windows.Data.IValueConverter {
        public object? Convert(
            object? value,
            Type targetType,
            object? parameter,
            System.Globalization.CultureInfo culture
        ) {
            // The peer rate uses Wins plus Losses as the total, so 3 wins and 1 loss give 75; the
            // class rate uses TotalGames. Zero wins, or any other value type, yields 0.
            if (value is PeerData peerData)
                return peerData.Wins > 0 ? (double) peerData.Wins / (peerData.Wins + peerData.Losses) * 100 : 0d;
            if (value is ArenaClassInformation classInformation)
                return classInformation.Wins > 0
                    ? (double) classInformation.Wins / classInformation.TotalGames * 100
                    : 0d;
            return 0d;
        }

        public object? ConvertBack(
            object? value,
            Type targetType,
            object? parameter,
            System.Globalization.CultureInfo culture
        ) {
            return 0d;
        }
    }
}
