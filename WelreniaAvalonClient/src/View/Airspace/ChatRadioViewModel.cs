/*
 * Drives a key-selected chat radio menu. The constructor builds a fixed tree of ChatRadioCategory
 * nodes and starts at the root. Callers turn a key into a child position with FindCategoryOption,
 * then call SelectCategoryOption with that position. This either moves into the submenu or submits
 * the leaf. Submit sends the leaf's Name through HttpUtil with the default auth client, sets
 * IsClosing for 400 ms, and then Close returns the menu to the root and clears the game's chat
 * radio flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Game;
using RalvoZa.Controllers.Lobby;

namespace Welrenia.Avalon.Client.View.Airspace;

public class ChatRadioViewModel : INotifyPropertyChanged
{
    private bool _isClosing;
    /// <summary>
    /// The same eight single-letter keys are reused at every level; within one list, a key marks
    /// the child's place in order (R first, T second, and so on).
    /// </summary>
    private readonly string _eigth;
    private readonly string _fifth;
    private readonly string _first;
    private readonly string _fourth;
    private readonly string _second;
    private readonly string _seventh;
    private readonly string _sixth;

    private ChatRadioCategory _selectedCategory;
    private readonly string _third;


    public ChatRadioViewModel()
    {
        _first = "R";
        _second = "T";
        _third = "G";
        _fourth = "B";
        _fifth = "Z";
        _sixth = "X";
        _seventh = "C";
        _eigth = "V";

        // The root has five top-level groups with children up to two levels below. Keys are unique
        // within each list, so FindIndex matches at most one child. For example, the keys G, G, T
        // go Support, then Cures, then Cure Disease, which is a leaf and is submitted.
        MasterCategory = new ChatRadioCategory(new List<ChatRadioCategory>
        {
            new("Group", _first, new List<ChatRadioCategory>
            {
                new("Target", _first, new List<ChatRadioCategory>
                {
                    new("Assist", _first),
                    new("New Target", _second),
                    new("Too far away", _third)
                }),
                new("Pull", _second),
                new("Push", _third),
                new("Attack", _fourth)
            }),
            new("Self", _second, new List<ChatRadioCategory>
            {
                new("Abilities", _first, new List<ChatRadioCategory>
                {
                    new("We need SOS", _first),
                    new("We need MOC", _second),
                    new("DI Used", _third)
                }),
                new("Interrupted", _second),
                new("Taking Damage", _third),
                new("Mesmerized", _fourth),
                new("Stunned", _fifth),
                new("Nearsighted", _sixth),
                new("Diseased", _seventh),
                new("Rooted", _eigth),
            }),
            new("Support", _third, new List<ChatRadioCategory>
            {
                new("Need Healing", _first),
                new("Be careful!", _second),
                new("Cures", _third, new List<ChatRadioCategory>
                {
                    new("Cure Mezz", _first),
                    new("Cure Disease", _second),
                    new("Cure Nearsight", _third)
                }),
                new("Buffs", _fourth, new List<ChatRadioCategory>
                {
                    new("Need Dex/Qui", _first),
                    new("Need Str/Con", _second),
                    new("Need Bases", _third)
                }),
            }),
            new("Crowd-Control", _fourth, new List<ChatRadioCategory>
            {
                new("Need Peeling", _first),
                new("Need Debuffs", _second),
                new("Need Interrupts", _third),
                new("Root Now!", _fourth),
                new("Stun Now!", _fifth),
                new("Mezz Now!", _sixth)
            }),
            new("Dialog", _fifth, new List<ChatRadioCategory>
            {
                new("Yes", _first),
                new("No", _second),
                new("Well Played!", _third),
                new("Nice!", _fourth),
                new("Good Game.", _fifth)
            })
        });

        // The menu starts at the root, so the top-level groups are offered first.
        SelectedCategory = MasterCategory;
    }

    /// <summary>
    /// True during the pause after a submit; Submit checks it and sends nothing while it is set.
    /// </summary>
    public bool IsClosing
    {
        get => _isClosing;
        set
        {
            if (value == _isClosing) return;
            _isClosing = value;
            OnPropertyChanged();
        }
    }

    public ChatRadioCategory MasterCategory { get; set; }

    public ChatRadioCategory SelectedCategory
    {
        get => _selectedCategory;
        set
        {
            if (Equals(value, _selectedCategory)) return;
            _selectedCategory = value;
            OnPropertyChanged();
        }
    }

    public ChatRadioView View { get; set; }


    public event PropertyChangedEventHandler? PropertyChanged;

    public bool SelectCategoryOption(int i)
    {
        // ElementAtOrDefault returns null for any position out of range, including the -1 from
        // FindCategoryOption, so an unknown key gives false and changes nothing.
        var found = SelectedCategory?.Children?.ElementAtOrDefault(i);
        if (found != null)
        {
            // For example, at the root, i = 4 selects Dialog, which has children, so
            // SelectedCategory moves to Dialog. A second call with i = 2 then submits "Well
            // Played!".
            if (found.IsFinal)
            {
                Submit(found);
            }
            else
            {
                SelectedCategory = found;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// The position of the current node's child whose label is the given key, e.g. "G" for the
    /// third; -1 when no child has that label.
    /// </summary>
    public int FindCategoryOption(string index)
    {
        return SelectedCategory?.Children?.FindIndex(c => c.Index == index) ?? -1;
    }

    private async void Submit(ChatRadioCategory select)
    {
        // A leaf picked during the closing pause is not sent.
        if (IsClosing) return;

        var user = LoginService.Instance.MyUser.UserId;

        // The command sent is the leaf's Name, not its Index key.
        var response = HttpUtil.Request<RalvoZa.Controllers.Lobby.Lobby.SendChatRadioResponse>(LoginService.Instance.GetDefaultAuthClient(),
            new RalvoZa.Controllers.Lobby.Lobby.SendChatRadio { RadioCommand = select.Name }, null);

        try
        {
            // IsClosing is set through the dispatcher so that bindings are notified on the UI
            // thread.
            Application.Current.Dispatcher.Invoke(() => { IsClosing = true; });

            // The menu stays in its closing state for 400 ms before it resets.
            await Task.Delay(400);

            this.Close();
        }
        catch (Exception e)
        {
            return;
        }
        finally
        {
            // Runs even if the pause or Close throws, so later submits are not blocked.
            Application.Current.Dispatcher.Invoke(() => { IsClosing = false; });
        }
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        // Returns false and raises nothing when the default comparer finds the values equal.
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }

    public void Close()
    {
        // The active game's chat radio flag is cleared only when a game view model exists.
        if (GameViewModel.CurrentGameViewModel != null)
        {
            GameViewModel.CurrentGameViewModel.IsChatRadioActive = false;
        }
        // Resetting to the root means the next use starts from the top-level groups.
        SelectedCategory = MasterCategory;
    }
}
