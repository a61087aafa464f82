/*
 * Backs a character's macro screen. It loads macro sequences and their abilities from the server
 * through HttpUtil requests, lets the user create, rename and delete sequences and delete single
 * abilities, and switches the server-side recorder between Record and Save. Abilities captured
 * while recording arrive through a SubscriptionService event and are appended to the selected
 * sequence. Every ability's icon is looked up in GameService tables. Creating a macro refreshes
 * the list, selects the new sequence, starts recording and then activates the game view; deleting
 * one reverses this.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Arena;
using Welrenia.Avalon.Client.View.Game;
using Welrenia.Avalon.Communication.DataObject.SignalR;
using RalvoZa.Controllers.Game.Game;
using Prism.Commands;

namespace Welrenia.Avalon.Client.View.Character;

public class CharacterMacroViewModel : INotifyPropertyChanged
{
    private DelegateCommand _addSequenceCommand;
    
    /// <summary>
    /// Built on first access and cached in the field, so bindings always get the same command
    /// instance.
    /// </summary>
    public DelegateCommand CreateMacroCommand => _addSequenceCommand ??= new DelegateCommand(async () =>
    {
        await CmdCreateMacroCommand();
    });

    private DelegateCommand<object> _deleteAbilityCommand;
    
    public DelegateCommand<object> DeleteAbilityCommand => _deleteAbilityCommand ??= new DelegateCommand<object>(async (o) =>
    {
        await CmdDeleteAbilityCommand(o);
    });

    private DelegateCommand _deleteMacroCommand;
    
    /// <summary>
    /// Enabled only while a sequence is selected; ObservesProperty makes the command re-evaluate
    /// this whenever SelectedSequence raises PropertyChanged.
    /// </summary>
    public DelegateCommand DeleteMacroCommand => _deleteMacroCommand ??= new DelegateCommand(async () =>
    {
        await CmdDeleteMacroCommand();
    }, () => SelectedSequence != null).ObservesProperty(() => SelectedSequence);
    
    public GameService GameService { get; }
    
    /// <summary>
    /// Local mirror of the server recorder state. CmdToggleRecording flips it only after the server
    /// reports success.
    /// </summary>
    private bool _isRecording;

    public bool IsRecording
    {
        get => _isRecording;
        set
        {
            if (value == _isRecording) return;
            _isRecording = value;
            OnPropertyChanged();
        }
    }
    
    /// <summary>
    /// Set for the whole of a refresh, including its trailing 400 ms delay, so overlapping refresh
    /// calls return immediately.
    /// </summary>
    private bool _isRefreshing;

    public bool IsRefreshing
    {
        get => _isRefreshing;
        set
        {
            if (value == _isRefreshing) return;
            _isRefreshing = value;
            OnPropertyChanged();
        }
    }
    
    public LoginService LoginService { get; }

    private DelegateCommand _recordMacroCommand;
    
    public DelegateCommand RecordMacroCommand => _recordMacroCommand ??= new DelegateCommand(async () =>
    {
        await CmdToggleRecording();
    }, () => SelectedSequence != null).ObservesProperty(() => SelectedSequence);
    
    private DelegateCommand _refreshSequencesCommand;
    
    public DelegateCommand RefreshSequencesCommand => _refreshSequencesCommand ??= new DelegateCommand(async () =>
    {
        await CmdRefreshSequencesCommand();
    });

    private MacroSequenceItemModel _selectedSequence;

    public MacroSequenceItemModel SelectedSequence
    {
        get => _selectedSequence;
        set
        {
            if (Equals(value, _selectedSequence)) return;
            _selectedSequence = value;
            OnPropertyChanged();
        }
    }
    
    public SubscriptionService SubscriptionService { get; }
    
    /// <summary>
    /// Cleared and refilled by CmdRefreshSequencesCommand. Each item is rebuilt from the server
    /// response, so old item references stop being members after a refresh.
    /// </summary>
    public ObservableCollection<MacroSequenceItemModel> Sequences { get; set; } = new();
    
    public CharacterMacroViewModel(GameService gameService, LoginService loginService, SubscriptionService subscriptionService)
    {
        // A static event keeps a reference to this instance for as long as the handler stays
        // subscribed.
        MacroSequenceItemModel.MacroSequenceSaveRequested += OnMacroSequenceSaveRequested;
        LoginService = loginService;
        SubscriptionService = subscriptionService;
        SubscriptionService.MacroRecorderAbilityUpdate += SubscriptionServiceOnMacroRecorderAbilityUpdate;
        GameService = gameService;
    }

    public event PropertyChangedEventHandler PropertyChanged;
    
    public async Task CmdDeleteAbilityCommand(object obj)
    {
        try
        {
            if (obj is MacroAbilityItemModel ability)
            {
                // Find the parent sequence
                var parentSequence = Sequences.FirstOrDefault(o => o.Abilities.Any(m => m.MacroAbilityId == ability.MacroAbilityId));
                if (parentSequence != null)
                {
                    var deleteAbilityRequest = await HttpUtil.Request<DeleteMacroAbilityResponse>(LoginService.GetDefaultAuthClient(), 
                        new DeleteMacroAbility()
                        {
                            AbilityId = ability.MacroAbilityId ?? Guid.Empty
                        });

                    // The ability is removed locally only after the server confirms. A failed
                    // request leaves the list unchanged, and any exception is swallowed.
                    if (deleteAbilityRequest != null && deleteAbilityRequest.Success)
                    {
                        parentSequence.Abilities.Remove(ability);
                    }
                }
            }
        }
        catch (Exception)
        {
        }
    }

    public async Task CmdToggleRecording()
    {
        // With nothing selected, the request carries Guid.Empty.
        var sequenceId = SelectedSequence?.MacroId ?? Guid.Empty;
        // The request sent depends only on the local flag: Record when not recording, Save when
        // recording. A desynchronised flag sends the opposite state.
        if (!IsRecording)
        {
            var stateRequest = await HttpUtil.Request<SetRecorderStateResponse>(LoginService.GetDefaultAuthClient(), 
                new SetRecorderState()
                {
                    MacroId = sequenceId,
                    State = ERecorderState.Record
                });

            if (stateRequest != null && stateRequest.Success)
            {
                IsRecording = true;
            }
        }
        else
        {
            var stateRequest = await HttpUtil.Request<SetRecorderStateResponse>(LoginService.GetDefaultAuthClient(), 
                new SetRecorderState()
                {
                    MacroId = sequenceId,
                    State = ERecorderState.Save
                });

            if (stateRequest != null && stateRequest.Success)
            {
                IsRecording = false;
            }
        }
    }

    public Int32Rect GetLocationFromIcon(GameService.GameIconItemModel icon)
    {
        // Only the last two digits of Location are used. The ones digit picks the column and the
        // tens digit picks the row, on a 32 px grid that is ten icons wide. Example: Location 1234
        // → 34 → x = 34*32 % 320 = 128, y = 34/10*32 = 96.
        int posX = icon.Location % 100 * 32 % 320;
        int posY = icon.Location % 100 / 10 * 32;
        return new Int32Rect(posX, posY, 32, 32);
    }
    
    public async Task CmdRefreshSequencesCommand()
    {
        // A refresh that is already running wins. A second caller, including
        // CmdCreateMacroCommand, gets no new data in that case.
        if (IsRefreshing) return;
        
        try
        {
            IsRefreshing = true;
            var listRequest = await HttpUtil.Request<ListMacrosResponse>(LoginService.GetDefaultAuthClient(), 
                new ListMacros());

            if (listRequest != null && listRequest.Success)
            {
                // The list is cleared only after a successful response, so a failed request keeps
                // the old list. An exception partway through the loop leaves a partial list.
                Sequences.Clear();
                
                foreach (var sequence in listRequest.Macros)
                {
                    var macroItems = new ObservableCollection<MacroAbilityItemModel>();
                    foreach (var macro in sequence.Abilities)
                    {
                        var item = CreateMacroItem(macro);
                        macroItems.Add(item);
                    }

                    Sequences.Add(new MacroSequenceItemModel()
                    {
                        Name = sequence.Name,
                        MacroId = sequence.MacroId,
                        Abilities = macroItems,
                        IsTrackingEnabled = true
                    });
                }
                
                // The finally block still runs after this return, so the delay and the reset of
                // IsRefreshing happen on success too.
                return;
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            // This delay runs on every path, including failure, before another refresh is allowed.
            await Task.Delay(400);
            IsRefreshing = false;
        }
    }

    private MacroAbilityItemModel CreateMacroItem(AvalonMacroAbility ability)
    {
        var newItem = new MacroAbilityItemModel()
        {
            Name = ability.Name,
            MacroAbilityId = ability.MacroAbilityId,
            SpellId = ability.SpellId,
            StyleId = ability.StyleId
        };

        // Icon precedence is as follows. IconId is the default. It is replaced by the spell's icon
        // when SpellId > 0 and that spell is found, then by the style's icon when StyleId > 0 and
        // that style is found, so a style beats a spell.
        var gameIcon = GameService.GameIcons.FirstOrDefault(o => o.Index == ability.IconId);
        if (newItem.SpellId > 0)
        {
            var spell = GameService.GameSpells.FirstOrDefault(o => o.Index == ability.SpellId)?.Icon;
            if (spell != null) gameIcon = spell;
        }
        if (newItem.StyleId > 0)
        {
            var style = GameService.GameStyles.FirstOrDefault(o => o.Index == ability.StyleId)?.Icon;
            if (style != null) gameIcon = style;
        }

        // If no icon resolves, ResolvedAbility stays unset.
        if (gameIcon != null)
        {
            newItem.ResolvedAbility = new ObserverAbilityItemModel()
            {
                Position = gameIcon.Position,
                CropRectangle = GetLocationFromIcon(gameIcon),
                SpellId = newItem.SpellId,
                SpellIconBorder = gameIcon.Border,
                SpellIconIndex = gameIcon.Location
            };
        }

        return newItem;
    }
    
    public async Task CmdCreateMacroCommand()
    {
        try
        {
            int count = Sequences.Count;
            // No request is made at 15 sequences or more. The name comes from the current count,
            // e.g. 3 sequences → "MACRO (4)", so names can repeat after deletions.
            if (count < 15)
            {
                var name = $"MACRO ({count + 1})";
                var createRequest = await HttpUtil.Request<CreateMacroResponse>(LoginService.GetDefaultAuthClient(), 
                    new CreateMacro()
                    {
                        Name = name
                    });

                if (createRequest != null && createRequest.Success)
                {
                    await CmdRefreshSequencesCommand();
                    // Forcing the flag off makes the following CmdToggleRecording send Record for
                    // the new macro, not Save.
                    IsRecording = false;

                    // The new sequence is found by the server-returned MacroId. If the refresh was
                    // skipped because one was running, this yields null and recording is not
                    // started.
                    SelectedSequence = Sequences.FirstOrDefault(o => o.MacroId == createRequest.MacroId);
                    if (SelectedSequence != null)
                    {
                        await CmdToggleRecording();
                        
                        // After a 100 ms pause, the static CurrentGameViewModel is told to
                        // activate the game.
                        await Task.Delay(100);
                        GameViewModel.CurrentGameViewModel.ActivateGame();
                    }
                }
                
            }
        }
        catch (Exception)
        {
        }
    }
    
    public async Task CmdDeleteMacroCommand()
    {
        try
        {
            if (SelectedSequence != null)
            {
                var deleteRequest = await HttpUtil.Request<DeleteMacroResponse>(LoginService.GetDefaultAuthClient(), 
                    new DeleteMacro()
                    {
                        MacroId = SelectedSequence.MacroId ?? Guid.Empty
                    });

                if (deleteRequest != null && deleteRequest.Success)
                {
                    // The local removal is followed by a full reload from the server. The server
                    // list then becomes the source of truth.
                    Sequences.Remove(SelectedSequence);
                    await CmdRefreshSequencesCommand();

                    // The toggle sends Save, because IsRecording is true here, with whatever
                    // SelectedSequence holds at this point, or Guid.Empty if it is null.
                    if (IsRecording)
                    {
                        await CmdToggleRecording();
                        
                        await Task.Delay(100);
                        GameViewModel.CurrentGameViewModel.ActivateGame();
                    }
                }
            }
        }
        catch (Exception)
        {
        }
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    
    /// <summary>
    /// Generic setter. It assigns and raises PropertyChanged only when the value differs under the
    /// default comparer, and returns whether it changed.
    /// </summary>
    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }

    /// <summary>
    /// Handler for the static save event, so it fires for every sequence item that raises it,
    /// selected or not. Exceptions are caught here because an async void method cannot pass them to
    /// a caller.
    /// </summary>
    private async void OnMacroSequenceSaveRequested(MacroSequenceItemModel item)
    {
        try
        {
            if (item != null)
            {
                var sequenceId = item.MacroId ?? Guid.Empty;
                // Items without a MacroId are not sent. The response is awaited but not inspected.
                if (sequenceId != Guid.Empty)
                {
                    await HttpUtil.Request<UpdateMacroResponse>(LoginService.GetDefaultAuthClient(), 
                        new UpdateMacro()
                        {
                            Name = item.Name,
                            MacroId = sequenceId
                        });
                }
            }
        }
        catch (Exception)
        {
        }
    }
    
    private void SubscriptionServiceOnMacroRecorderAbilityUpdate(MacroRecorderAbilityUpdate update)
    {
        // Only Added updates for the currently selected sequence are applied. Updates for other
        // macros and any other state are dropped.
        if (update != null && SelectedSequence != null 
            && update.MacroId == SelectedSequence.MacroId && update.State == EMacroRecorderAbilityState.Added)
        {
            // The append goes through ThreadUtil.InvokeIfNecessary because Sequences and its
            // Abilities collections are UI-bound ObservableCollections.
            ThreadUtil.InvokeIfNecessary(() =>
            {
                try
                {
                    // The update is turned into an AvalonMacroAbility so that recorded abilities
                    // get the same icon resolution as abilities loaded from the server.
                    var item = CreateMacroItem(new AvalonMacroAbility
                    {
                        IconId = update.IconId,
                        MacroAbilityId = update.MacroAbilityId,
                        SpellId = update.SpellId,
                        StyleId = update.StyleId,
                        AbilityId = update.AbilityId,
                        Name = update.Name
                    });
                        
                    SelectedSequence.Abilities.Add(item);
                }
                catch (Exception)
                {
                }
            });
        }
    }
}
