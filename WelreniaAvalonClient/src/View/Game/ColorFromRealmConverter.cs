/*
 * Maps an ERealm value to a Color: Albion red, Midgard blue and Hibernia green. It returns a Color
 * rather than a Brush, and converting back always yields null.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using Welrenia.Avalon.Client.Enum;

namespace Welrenia.Avalon.Client.View.Game;

public class ColorFromRealmConverter : IValueConverter
{
	private static readonly Color _alb;
	private static readonly Color _mid;
	private static readonly Color _hib;

    static ColorFromRealmConverter()
	{
		_alb = Color.FromRgb(255, 0, 0);
		_mid = Color.FromRgb(0, 0, 255);
		_hib = Color.FromRgb(0, 255, 0);
	}

	public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		if (value is ERealm realm)
		{
			switch (realm)
			{
				case ERealm.Albion:
					return _alb;
				case ERealm.Midgard:
					return _mid;
				case ERealm.Hibernia:
					return _hib;
			}
		}

		// White is returned for null, for input that is not an ERealm and for realms without a
		// case.
		return Color.FromRgb(255, 255, 255);
	}

	public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		return null;
	}
}
