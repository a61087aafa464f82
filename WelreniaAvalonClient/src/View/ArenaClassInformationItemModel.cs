/*
 * Extends ArenaClassInformation with display values for a per-class statistics row: a class name
 * derived from ClassId and a win percentage.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Welrenia.Avalon.Client.Enum;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Communication.DataObject.DTO.Draft;
using Welrenia.Avalon.Communication.DataObject.Web;

namespace Welrenia.Avalon.Client.View;

public class ArenaClassInformationItemModel : ArenaClassInformation, INotifyPropertyChanged
{
    public string ClassString
    {
        get
        {
            // The three realm variants of Mauler collapse to one label; every other class shows
            // its enum name.
            if (ResolvedClass == ECharacterClass.MaulerHib || ResolvedClass == ECharacterClass.MaulerAlb ||
                ResolvedClass == ECharacterClass.MaulerMid)
                return "Mauler";

            return ResolvedClass.ToString();
        }
    }

    public ECharacterClass ResolvedClass => (ECharacterClass) ClassId;
    /// <summary>
    /// Percentage of games won. A Wins value of 0 short-circuits to 0 without dividing; for
    /// example, 12 wins out of 20 games gives 60.
    /// </summary>
    public double WinPercentage => Wins > 0 ? (double) Wins / TotalGames * 100 : 0d;

    public event PropertyChangedEventHandler? PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}
