/*
 * Per-player row for the arena overlay, holding class, team, health, pet health, status effects
 * and abilities. It derives health bar pixel widths and margins from the configured group bar
 * width. Health is scaled as a 0 to 100 percentage. Each setter raises change events for every
 * derived property that reads it, since those properties are computed on each get. Lowering Health
 * keeps the old value in PreviousHealth so a trailing segment can show the lost portion.
 * UpdateHealthBars re-raises the size properties when the bar width setting changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Welrenia.Avalon.Client.Config;
using Welrenia.Avalon.Client.Enum;
using RalvoZa.Controllers;
using ComponentModel = System.ComponentModel;

namespace Welrenia.Avalon.Client.View.Arena;

public class ObserverUserItemModel : ComponentModel.INotifyPropertyChanged, IStatusArenaUpdates
{
    /// <summary>
    /// Built once per type and shared by all rows; ClassEnum searches it by name.
    /// </summary>
    public static readonly List<ECharacterClass> CharacterClasses = System.Enum.GetValues<ECharacterClass>().ToList();

    public double BarWidth => ConfigManager.Instance.RuntimeSettings.RuntimeOverlaySettings.OverlayGroupWindowSettings.GroupHealthBarWidth;

    public ECharacterClass ClassEnum
    {
        get
        {
            var characterClass = CharacterClass;
            // Feminine class names are mapped to their base names before matching. A null or
            // unmatched name yields default(ECharacterClass), the enum's zero value.
            if (characterClass?.ToLower() == "armswoman")
                characterClass = "armsman";
            else if (characterClass?.ToLower() == "enchantress")
                characterClass = "enchanter";
            else if (characterClass?.ToLower() == "huntress")
                characterClass = "hunter";
            else if (characterClass?.ToLower() == "heroine")
                characterClass = "hero";
            else if (characterClass?.ToLower() == "sorceress")
                characterClass = "sorcerer";

            return CharacterClasses.FirstOrDefault(o => String.Equals(o.ToString(), characterClass, StringComparison.InvariantCultureIgnoreCase));
        }
    }

    public int CurrentHealthWidth
    {
        get
        {
            if (Health != null)
            {
                var actualWidth = BarWidth;
                // Example: a BarWidth of 220 and a Health of 45 give 220 * 0.45 = 99 pixels. The
                // cast truncates any fraction.
                var percent = (Health * 0.01);
                var result = actualWidth * percent;
                return (int)result!;
            }

            return 0;
        }
    }

    public int CurrentPetHealthWidth
    {
        get
        {
            if (PetHealth != null)
            {
                // The pet bar is half the main bar. With a BarWidth of 220, a PetHealth of 50
                // gives 110 * 0.5 = 55.
                var actualWidth = PetBarWidth;
                var percent = (PetHealth * 0.01);
                var result = actualWidth * percent;
                return (int)result!;
            }

            return 0;
        }
    }

    public string? DebugName
    {
        get => $"Current:{Health} Previous:{PreviousHealth}";
    }

    public bool IsPetAlive
    {
        // A null PetHealth counts as 0, so the pet is shown as dead.
        get => ((int?)PetHealth ?? 0) > 0;
    }

    public Thickness LeftHealthMargin
    {
        // The right margin takes up the unfilled part, for example 220 - 99 = 121, so the fill
        // sits at the left. RightHealthMargin mirrors this.
        get => new Thickness(0,0, BarWidth - CurrentHealthWidth, 0);
    }

    public Thickness LeftPreviousHealthMargin
    {
        get => new Thickness(0, 0, CurrentHealthWidth + 4, 0);
    }

    public double PetBarWidth
    {
        get => BarWidth / 2;
    }

    public byte? PreviousHealth
    {
        get => previousHealth;
        set
        {
            previousHealth = value;
            OnPropertyChanged(nameof(PreviousHealth));
        }
    }

    public int PreviousWidth
    {
        get
        {
            if (PreviousHealth != null && Health != null)
            {
                var actualWidth = BarWidth;
                // Example: a PreviousHealth of 60 and a Health of 45 give 15% of 220 = 33 pixels.
                // After a rise the setter makes both values equal, so the width is 0.
                var percent = ((PreviousHealth - Health) * 0.01);
                var result = actualWidth * percent;
                return (int)result!;
            }

            return 0;
        }
    }


    public ObservableCollection<StatusEffectItemModel> ResolvedEffects
    {
        get
        {
            return resolvedEffects;
        }
        set
        {
            if (Equals(value, resolvedEffects)) return;
            resolvedEffects = value;
            OnPropertyChanged(nameof(ResolvedEffects));
        }
    }

    public Thickness RightHealthMargin
    {
        get => new Thickness( BarWidth - CurrentHealthWidth, 0, 0, 0);
    }

    public Thickness RightPreviousHealthMargin
    {
        // With a PreviousWidth of 33 and a CurrentHealthWidth of 99, this gives a left margin of
        // 231 and a right margin of -66.
        get => new Thickness(PreviousWidth + (CurrentHealthWidth * 2), 0 , -(PreviousWidth * 2), 0);
    }

    public event ComponentModel.PropertyChangedEventHandler? PropertyChanged;

    public Guid? OverlayObserveId { get; set; }

    public List<StatusEffect> Effects {get; set;}

    public string? CharacterClass
    {
        get => _characterClass;
        set
        {
            // ClassEnum is derived from this value, so it is notified too.
            if (value == _characterClass) return;
            _characterClass = value;
            OnPropertyChanged(nameof(CharacterClass));
            OnPropertyChanged(nameof(ClassEnum));
        }
    }

    public int? TeamId
    {
        get => teamId;
        set
        {
            if (value == teamId) return;
            teamId = value;
            OnPropertyChanged(nameof(TeamId));
        }
    }

    public List<StatusSkill> Abilities {get; set;}

    private double _barWidth = 220;

    public byte? Health
    {
        get => health;
        set
        {
            if (value == health) return;

            // When health rises, PreviousHealth jumps to the new value and no trailing segment
            // shows. When health falls, PreviousHealth keeps the old value. Going from null, the
            // lifted comparison is false, so PreviousHealth takes null.
            if (value > health)
                PreviousHealth = value;
            else
                PreviousHealth = health;

            health = value;
            // All properties computed from Health are re-notified because they have no backing
            // fields of their own.
            OnPropertyChanged(nameof(PreviousWidth));
            OnPropertyChanged(nameof(LeftPreviousHealthMargin));
            OnPropertyChanged(nameof(RightPreviousHealthMargin));
            OnPropertyChanged(nameof(Health));
            OnPropertyChanged(nameof(CurrentHealthWidth));
            OnPropertyChanged(nameof(LeftHealthMargin));
            OnPropertyChanged(nameof(RightHealthMargin));
            OnPropertyChanged(nameof(DebugName));
        }
    }

    public byte? PetHealth
    {
        get => petHealth;
        set
        {
            if (value == petHealth) return;
            petHealth = value;
            OnPropertyChanged(nameof(PetHealth));
            OnPropertyChanged(nameof(IsPetAlive));
            OnPropertyChanged(nameof(CurrentPetHealthWidth));
        }
    }

    public Guid UserId
    {
        get => userId;
        set
        {
            if (value.Equals(userId)) return;
            userId = value;
            OnPropertyChanged(nameof(UserId));
        }
    }

    public EOverlayPlayerStatus? PlayerStatus
    {
        get
        {
            return playerStatus;
        }
        set
        {
            if (value == playerStatus)
                return;
            playerStatus = value;
            OnPropertyChanged(nameof(PlayerStatus));
        }
    }

    /// <summary>
    /// PreviousHealth starts at 0 rather than null until Health is first set.
    /// </summary>
    private byte? previousHealth = 0;
    private string? _characterClass;
    public ObservableCollection<ObserverAbilityItemModel> ResolvedAbilities { get; } = new();

    private int? teamId;

    public void UpdateHealthBars()
    {
        // BarWidth reads the config on every get and raises nothing itself. This method must be
        // called after the width setting changes so the bars resize.
        OnPropertyChanged(nameof(BarWidth));
        OnPropertyChanged(nameof(CurrentHealthWidth));
        OnPropertyChanged(nameof(LeftHealthMargin));
        OnPropertyChanged(nameof(PreviousWidth));
        OnPropertyChanged(nameof(RightHealthMargin));
        OnPropertyChanged(nameof(CurrentPetHealthWidth));
    }

    private ObservableCollection<StatusEffectItemModel> resolvedEffects = new();
    private byte? health;
    private byte? petHealth;
    private Guid userId;
    private EOverlayPlayerStatus? playerStatus;

    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new ComponentModel.PropertyChangedEventArgs(propertyName));
    }

    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}
