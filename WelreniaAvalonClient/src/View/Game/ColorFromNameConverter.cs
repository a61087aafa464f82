/*
 * Maps an ETargetColorOnName value to one of five shared solid brushes for WPF bindings. Any other
 * input, including null or an enum value without a case, yields null, and converting back always
 * yields null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Welrenia.Avalon.Client.Services;

namespace Welrenia.Avalon.Client.View.Game;

public class ColorFromNameConverter : IValueConverter
{
	private static readonly Brush _gray;
	private static readonly Brush _yellow;
	private static readonly Brush _orange;
	private static readonly Brush _red;
	private static readonly Brush _purp;

    /// <summary>
    /// The brushes are built once per type and shared by every converter instance and every binding
    /// that uses them.
    /// </summary>
    static ColorFromNameConverter()
	{
		_gray = new SolidColorBrush(Color.FromRgb(205, 205, 205));
		_yellow = new SolidColorBrush(Color.FromRgb(251, 255, 102));
		_orange = new SolidColorBrush(Color.FromRgb(242, 166, 72));
		_red = new SolidColorBrush(Color.FromRgb(255, 41, 41));
		_purp = new SolidColorBrush(Color.FromRgb(228, 135, 255));
	}

	public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		if (value is ETargetColorOnName targetColorOnName)
		{
			switch (targetColorOnName)
			{
				case ETargetColorOnName.Gray:
					return _gray;
				case ETargetColorOnName.Yellow:
					return _yellow;
				case ETargetColorOnName.Orange:
					return _orange;
				case ETargetColorOnName.Red:
					return _red;
				case ETargetColorOnName.Purple:
					return _purp;
			}
		}

		// Reached for input that is not an ETargetColorOnName and for enum values without a case,
		// so the binding receives null.
		return null;
	}

	public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		return null;
	}
}
