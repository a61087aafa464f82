using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Welrenia.Avalon.Client.View.Character;

/// <summary>
/// An item row of the item database as the equipment search shows it. The image is the model's
/// picture on the image host, loaded on first use.
/// </summary>
public class ConvertedDbItem
{
    private ImageSource _itemImage;

    public string Category { get; set; }

    public ImageSource ItemImage => _itemImage ??= new BitmapImage(new Uri($"https://images.example/Models/{ModelId}.jpg", UriKind.Absolute));

    public int ModelId { get; set; }

    public string Name { get; set; }
}
