/*
 * Holds a named list of equipment items for one loadout, raising change notification only for the
 * name. Clone rebuilds the list from per-item clones, and equality, used by Equals(object),
 * compares only the items by EquipmentItemModel equality.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Welrenia.Avalon.Communication.Annotations;

namespace Welrenia.Avalon.Client;

public class EquipmentLoadoutItemModel : INotifyPropertyChanged
{
    /// <summary>
    /// Replacing the whole collection raises no notification.
    /// </summary>
    public ObservableCollection<EquipmentItemModel> Equipment { get; set; } = new ObservableCollection<EquipmentItemModel>();
    private string _loadoutName;
    public string LoadoutName
    {
        get => _loadoutName;
        set
        {
            if (value == _loadoutName)
                return;
            _loadoutName = value;
            OnPropertyChanged("LoadoutName");
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;
    public EquipmentLoadoutItemModel Clone()
    {
        // MemberwiseClone copies LoadoutName and the PropertyChanged subscribers; Equipment is
        // then replaced with cloned items so the copy can be edited without touching the source,
        // which requires Equipment to be non-null.
        var model = MemberwiseClone() as EquipmentLoadoutItemModel;
        if (model != null)
        {
            model.Equipment =
                new ObservableCollection<EquipmentItemModel>(model.Equipment.Select(o => o.Clone()).ToList());
            return model;
        }

        return null;
    }

    public static IEqualityComparer<EquipmentLoadoutItemModel> EquipmentComparer { get; } = new EquipmentEqualityComparer();

    private sealed class EquipmentEqualityComparer : IEqualityComparer<EquipmentLoadoutItemModel>
    {
        public bool Equals(EquipmentLoadoutItemModel x, EquipmentLoadoutItemModel y)
        {
            // Two-way containment: each item in x needs an equal item in y and each item in y an equal
            // item in x; neither counts nor LoadoutName are compared, so {A} equals {A, A}.
            if (!ReferenceEquals(null, y) && !ReferenceEquals(x, null))
            {
                // Static object.Equals below returns true for the same reference, false if one
                // side is null, and otherwise calls EquipmentItemModel.Equals; order is ignored,
                // so {A, B} equals {B, A}. Two null lists count as equal.
                if (x.Equipment != null && y.Equipment != null)
                {
                    foreach (var item in x.Equipment)
                        if (y.Equipment.All(o => !Equals(o, item)))
                            return false;
                    foreach (var item in y.Equipment)
                        if (x.Equipment.All(o => !Equals(o, item)))
                            return false;
                }
                else if (x.Equipment != null && y.Equipment == null)
                    return false;
                else if (x.Equipment == null && y.Equipment != null)
                    return false;
                return true;
            }

            // A null loadout on either side gives false, even when both are null.
            return false;
        }

        public int GetHashCode(EquipmentLoadoutItemModel obj)
        {
            // Equal loadouts either both have null lists or both do not, so they always get the
            // same hash.
            if (obj.Equipment == null) return 0;
            // Item hashes are not known to agree with item equality, so all non-null lists share one hash.
            return 1;
        }
    }
    public override bool Equals(object obj)
    {
        return EquipmentComparer.Equals(this, obj as EquipmentLoadoutItemModel);
    }

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
