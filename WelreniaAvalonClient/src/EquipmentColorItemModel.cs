/*
 * Describes one selectable equipment color by id, name and RGB bytes. The constructor builds a
 * brush from these and derives hue, saturation, brightness and RgbIndex once. ToDrawingColor
 * converts to System.Drawing.Color so that type's HSB getters can be used.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Welrenia.Avalon.Communication.Annotations;
using System.Windows.Media;
using Color = System.Windows.Media.Color;

namespace Welrenia.Avalon.Client;

public class EquipmentColorItemModel : INotifyPropertyChanged
{
    public EquipmentColorItemModel(int colorId, string colorName, byte red, byte green, byte blue)
    {
        ColorId = colorId;
        ColorName = colorName;
        Red = red;
        Green = green;
        Blue = blue;

        // FromRgb gives a fully opaque color, so alpha 255 is what ToDrawingColor passes on.
        var color = System.Windows.Media.Color.FromRgb(Red, Green, Blue);

        Color = new SolidColorBrush(color);
        var drawingColor = ToDrawingColor(color);
        // GetHue returns degrees from 0 to 360, and the other two return 0 to 1; they are computed
        // only here, so writing them later leaves the brush unchanged.
        Hue = drawingColor.GetHue();
        Saturation = drawingColor.GetSaturation();
        Brightness = drawingColor.GetBrightness();
        // Weights red and green by 3 and blue by 1; e.g. (10, 20, 30) gives 30 + 60 + 30 = 120,
        // and results range from 0 to 1785.
        RgbIndex = (Red * 3) + (Green * 3) + Blue;
    }

    public byte Blue { get; }

    public float Brightness { get; set; }

    public Brush Color { get; }

    public int ColorId { get; }

    public string ColorName { get; }

    public byte Green { get; }

    public float Hue { get; set; }

    public byte Red { get; }

    public int RgbIndex { get; set; }

    public float Saturation { get; set; }
    public event PropertyChangedEventHandler PropertyChanged;

    public static System.Drawing.Color ToDrawingColor(Color mediaColor)
    {
        return System.Drawing.Color.FromArgb(mediaColor.A, mediaColor.R, mediaColor.G, mediaColor.B);
    }

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
