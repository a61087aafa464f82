/*
 * Models one editable equipment entry; each setter ignores writes of the current value and
 * otherwise raises PropertyChanged. The picture and resolved color are not stored but looked up on
 * every read in static tables of EditEquipmentViewModel, keyed by Model and Color. Changes to
 * Model, Color and IsEmblemed are also broadcast through static events and mark the item changed,
 * but only once IsInitialized is true, so values assigned before that count as initial state.
 * Equality and hashing go through a private comparer over the backing fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Welrenia.Avalon.Client.View.Character;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Communication.Annotations;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Welrenia.Avalon.Client;

public class EquipmentItemModel : INotifyPropertyChanged, IApiEquipmentItem
{
    /// <summary>
    /// Exposed so collections and LINQ can use the same value equality that Equals(object) applies.
    /// </summary>
    public static IEqualityComparer<EquipmentItemModel> EquipmentItemModelComparer { get; } = new EquipmentItemModelEqualityComparer();

    private string[] _categories;
    /// <summary>
    /// Starts at -1, so ResolvedColor finds nothing unless some color item uses that id.
    /// </summary>
    private int _color = -1;
    private EAvalonEquipmentSlot _equipmentSlot;
    private int _gridColumn;
    private int _gridRow;

    private bool _isEmblemed;
    private bool _isEnabled = true;
    private bool _isSelected;
    private int _model;
    private string _name;

    public string[] Categories
    {
        get => _categories;
        set
        {
            // Arrays compare by reference here, so a new array with the same names still raises
            // both notifications; ShowEmblemOption is raised because it is computed from
            // Categories.
            if (Equals(value, _categories))
                return;
            _categories = value;
            OnPropertyChanged("Categories");
            OnPropertyChanged("ShowEmblemOption");
        }
    }

    public int GridColumn
    {
        get => _gridColumn;
        set
        {
            if (value == _gridColumn)
                return;
            _gridColumn = value;
            OnPropertyChanged("GridColumn");
        }
    }

    public int GridRow
    {
        get => _gridRow;
        set
        {
            if (value == _gridRow)
                return;
            _gridRow = value;
            OnPropertyChanged("GridRow");
        }
    }

    public ImageSource Image
    {
        get
        {
            ConvertedDbItem item = null;
            // Yields null while the table is unset or has no entry for Model; UpdateImage
            // re-raises Image so bindings read again once the table is filled.
            if (EditEquipmentViewModel.DbItemDictionary != null) EditEquipmentViewModel.DbItemDictionary.TryGetValue(Model, out item);
            return item?.ItemImage;
        }
    }

    public bool IsChanged { get; set; }

    public bool IsEnabled
    {
        get => _isEnabled;
        set
        {
            if (value == _isEnabled)
                return;
            _isEnabled = value;
            OnPropertyChanged("IsEnabled");
        }
    }

    public bool IsInitialized { get; set; }

    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            if (value == _isSelected)
                return;
            _isSelected = value;
            OnPropertyChanged("IsSelected");
        }
    }

    public EquipmentColorItemModel ResolvedColor
    {
        // Scans ColorItems on every read for the first item whose ColorId equals Color, giving
        // null if none matches.
        get { return EditEquipmentViewModel.ColorItems.FirstOrDefault(o => o.ColorId == Color); }
    }

    /// <summary>
    /// Exact, case-sensitive match; e.g. {"cloak"} gives true, while {"Cloak"} or a null array
    /// gives false.
    /// </summary>
    public bool ShowEmblemOption => Categories != null && (Categories.Contains("cloak") || Categories.Contains("shield"));

    private static BitmapImage DefaultImage
    {
        get
        {
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri("https://images.example/Models/nop.jpg", UriKind.Absolute);
            bitmap.EndInit();
            return bitmap;
        }
    }

    public int Color
    {
        get => _color;
        set
        {
            if (value == _color)
                return;
            _color = value;
            OnPropertyChanged("Color");
            OnPropertyChanged("ResolvedColor");
            // Before IsInitialized only bindings hear of the change; afterwards static listeners
            // are told and IsChanged is set, and nothing in this class resets it.
            if (IsInitialized)
            {
                ColorChanged?.Invoke(this);
                IsChanged = true;
            }
        }
    }

    public int Model
    {
        get => _model;
        set
        {
            if (value == _model)
                return;
            _model = value;
            OnPropertyChanged("Model");
            OnPropertyChanged("Image");
            if (IsInitialized)
            {
                ModelChanged?.Invoke(this);
                IsChanged = true;
            }
        }
    }

    public EAvalonEquipmentSlot EquipmentSlot
    {
        get => _equipmentSlot;
        set
        {
            if (value == _equipmentSlot)
                return;
            _equipmentSlot = value;
            OnPropertyChanged("EquipmentSlot");
        }
    }

    public bool IsEmblemed
    {
        get => _isEmblemed;
        set
        {
            if (value == _isEmblemed)
                return;
            _isEmblemed = value;
            OnPropertyChanged("IsEmblemed");
            if (IsInitialized)
            {
                // An emblem toggle is reported through ColorChanged, because there is no separate
                // emblem event.
                ColorChanged?.Invoke(this);
                IsChanged = true;
            }
        }
    }

    public string Name
    {
        get => _name;
        set
        {
            if (value == _name)
                return;
            _name = value;
            OnPropertyChanged("Name");
        }
    }
    
    /// <summary>
    /// Static, so one subscription hears every instance, and the subscriber stays referenced until
    /// it unsubscribes.
    /// </summary>
    public static event Action<EquipmentItemModel> ModelChanged;
    public static event Action<EquipmentItemModel> ColorChanged;

    public event PropertyChangedEventHandler PropertyChanged;
    public void UpdateImage()
    {
        OnPropertyChanged("Image");
    }

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public EquipmentItemModel Clone()
    {
        // Shallow copy: the clone shares the Categories array and keeps the same PropertyChanged
        // subscribers, since the delegate field is copied with the rest.
        return MemberwiseClone() as EquipmentItemModel;
    }

    public override string ToString()
    {
        return $"{nameof(Color)}: {Color}, {nameof(Model)}: {Model}, {nameof(Name)}: {Name}";
    }

    public override bool Equals(object obj)
    {
        // Anything that is not an EquipmentItemModel, null included, becomes null and compares
        // unequal.
        return EquipmentItemModelComparer.Equals(this, obj as EquipmentItemModel);
    }

    private sealed class EquipmentItemModelEqualityComparer : IEqualityComparer<EquipmentItemModel>
    {
        /// <summary>
        /// Compares color, slot, grid position, enabled state, model, name and emblem. Categories,
        /// IsSelected, IsChanged and IsInitialized are ignored, so a selected copy equals an
        /// unselected one. Two null arguments give false.
        /// </summary>
        public bool Equals(EquipmentItemModel x, EquipmentItemModel y)
        {
            if (ReferenceEquals(null, y)) return false;
            if (ReferenceEquals(x, null)) return false;

            return x._color == y._color && x._equipmentSlot == y._equipmentSlot && x._gridColumn == y._gridColumn && x._gridRow == y._gridRow && x._isEnabled == y._isEnabled && x._model == y._model && x._name == y._name && x._isEmblemed == y._isEmblemed;
        }

        public int GetHashCode(EquipmentItemModel obj)
        {
            // Hashes exactly the fields Equals compares, folding each in by multiplying by 397 and
            // then XOR; products wrap in the default unchecked context, and a null name adds 0.
            return (((((((obj._color * 397) ^ (int)obj._equipmentSlot) * 397 ^ obj._gridColumn) * 397 ^ obj._gridRow) * 397 ^ obj._isEnabled.GetHashCode()) * 397 ^ obj._model) * 397 ^ (obj._name != null ? obj._name.GetHashCode() : 0)) * 397 ^ obj._isEmblemed.GetHashCode();
        }
    }
}
