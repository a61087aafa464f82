/*
 * Polls fixed addresses in the running game process on a background thread and copies the values
 * into change-notifying properties for an overlay. StartPlayerSummaryThread runs whenever the
 * player-summary setting or the game process changes; it either starts a thread that runs Process
 * or clears the _thread field. Process loops only while _thread still points at its own thread, so
 * clearing or replacing the field ends the old loop on its next pass. Each pass reads six values
 * through the handle that Process opened, and each property change is raised through
 * ThreadUtil.InvokeIfNecessary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Welrenia.Avalon.Client.Config;
using Welrenia.Avalon.Client.View.Character;
using Avalon.Common.Scripting.Plugins.Injection;

namespace Welrenia.Avalon.Client.Services;

public class PlayerOverlayInformationService : INotifyPropertyChanged
{
    private bool _isPlayerSummaryEnabled;
    
    private const int CURRENT_TARGET_OID_ADDR = 0x14F1950;
    private const int CURRENT_TARGET_NAME_ADDR = 0x14C6A88;
    private const int CURRENT_ENDURANCE_ADDR = 0x14C6608;
    private const int CURRENT_POWER_ADDR = 0x14C6604;
    private const int CURRENT_HEALTH_ADDR = 0x14C6600;
    private const int CURRENT_TARGET_HEALTH_ADDR = 0x14C6614;

    /// <summary>
    /// Read-only handle opened by Process and used by every TryUpdate method, so those reads depend
    /// on Process having run first.
    /// </summary>
    private IntPtr _overlayProcessHookId;
    private Thread? _thread;
    private int _currentEndurance;
    private int _currentHealth;
    private int _currentPower;
    private int _currentTargetHealth;
    private int _currentTargetId;
    private string _currentTargetName;
    public int CurrentEndurance
    {
        get => _currentEndurance;
        set
        {
            if (value == _currentEndurance) return;
            _currentEndurance = value;
            OnPropertyChanged();
        }
    }

    public int CurrentHealth
    {
        get => _currentHealth;
        set
        {
            if (value == _currentHealth) return;
            _currentHealth = value;
            OnPropertyChanged();
        }
    }

    public int CurrentPower
    {
        get => _currentPower;
        set
        {
            if (value == _currentPower) return;
            _currentPower = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Checks suffixes from longest to shortest, because a name ending in "+++" also ends in "++"
    /// and "+". "Orc+++" gives Purple, "Orc++" Red, "Orc+" Orange and "Orc---" Gray; a name with
    /// none of these, or no name at all, gives Yellow.
    /// </summary>
    public ETargetColorOnName CurrentTargetColor =>
        CurrentTargetName != null
            ? CurrentTargetName.EndsWith("---")
                ? ETargetColorOnName.Gray
                : CurrentTargetName.EndsWith("+++")
                    ? ETargetColorOnName.Purple
                    : CurrentTargetName.EndsWith("++")
                        ? ETargetColorOnName.Red
                        : CurrentTargetName.EndsWith("+")
                            ? ETargetColorOnName.Orange
                            : ETargetColorOnName.Yellow
            : ETargetColorOnName.Yellow;

    public int CurrentTargetHealth
    {
        get => _currentTargetHealth;
        set
        {
            if (value == _currentTargetHealth) return;
            _currentTargetHealth = value;
            OnPropertyChanged();
        }
    }

    public int CurrentTargetId
    {
        get => _currentTargetId;
        set
        {
            if (value == _currentTargetId) return;
            _currentTargetId = value;
            OnPropertyChanged();
            // IsValidTarget is computed from the id, so its notification is raised together with
            // the id's.
            OnPropertyChanged(nameof(IsValidTarget));
        }
    }

    public string CurrentTargetName
    {
        get => _currentTargetName;
        set
        {
            // The name is read into a fixed 20-byte buffer, so a shorter name decodes with
            // trailing NULs when the memory after it is zeroed. For example, "Bob" followed by
            // seventeen NULs is stored as "Bob", and rereading the same name does not count as a
            // change.
            value = value.Replace("\0", "");

            if (value == _currentTargetName) return;
            _currentTargetName = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(CurrentTargetColor));
        }
    }
    
    /// <summary>
    /// A target id of zero or below means there is no target.
    /// </summary>
    public bool IsValidTarget => CurrentTargetId > 0;
    
    public RuntimeSettings RuntimeSettings => ConfigManager.Instance.RuntimeSettings;

    public PlayerOverlayInformationService()
    {
        RuntimeOverlaySettings.PlayerSummaryEdited += RuntimeOverlaySettingsOnPlayerSummaryEdited;
        GameService.GameProcessChanged += GameServiceOnGameProcessChanged;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Decodes the whole buffer as UTF-8; a failed read or an exception keeps the previous name.
    /// </summary>
    public void TryUpdateTargetName(byte[] buffer)
    {
        try
        {
            if (BasicInject.ReadProcessMemory(_overlayProcessHookId, CURRENT_TARGET_NAME_ADDR,
                    buffer, buffer.Length, out _))
                CurrentTargetName = Encoding.UTF8.GetString(buffer);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Like the other integer TryUpdate methods, reads four bytes into the caller's reused buffer
    /// and converts them with BitConverter.ToInt32 in host byte order; a failed read or an
    /// exception keeps the old value.
    /// </summary>
    public void TryUpdateHealth(byte[] buffer)
    {
        try
        {
            if (BasicInject.ReadProcessMemory(_overlayProcessHookId, CURRENT_HEALTH_ADDR,
                    buffer, buffer.Length, out _)) CurrentHealth = BitConverter.ToInt32(buffer);
        }
        catch (Exception)
        {
        }
    }

    public void Process()
    {
        // Opened with read access only; if opening fails the method returns at once and the thread
        // ends.
        _overlayProcessHookId = BasicInject.OpenProcess(MemoryRewrite.PROCESS_VM_READ, false,
            (uint)GameService.Process.Id);

        if (_overlayProcessHookId == IntPtr.Zero) return;

        // Buffers are allocated once and reused on every pass: four bytes for each integer and
        // twenty for the name.
        var targetIdBuffer = new byte[4];
        var healthBuffer = new byte[4];
        var targetHealthBuffer = new byte[4];
        var enduranceBuffer = new byte[4];
        var powerBuffer = new byte[4];
        var targetNameBuffer = new byte[20];

        // Exits when _thread has been replaced or cleared, the app is exiting, the game process
        // has exited, or checking HasExited throws.
        while (_thread == Thread.CurrentThread)
        {
            if (App.IsExiting)
            {
                break;
            }
            try
            {
                if(GameService.Process.HasExited) break;
            }
            catch(Exception)
            {
                break;
            }
            
            TryUpdateTargetHealth(targetHealthBuffer);
            TryUpdateHealth(healthBuffer);
            TryUpdatePower(powerBuffer);
            TryUpdateEndurance(enduranceBuffer);
            TryUpdateTargetName(targetNameBuffer);
            TryUpdateTargetId(targetIdBuffer);

            Thread.Sleep(1);
        }
    }

    public void StartPlayerSummaryThread()
    {
        try
        {
            // With no game process or the setting off, polling stops: clearing _thread makes the
            // running loop's check fail on its next pass, and Join(1) waits at most one
            // millisecond for that.
            if (GameService.Process == null || RuntimeSettings.RuntimeOverlaySettings.IsPlayerSummaryEnabled == false)
            {
                Task.Run(async () =>
                {
                    try
                    {
                        _thread?.Join(1);
                        _thread = null;
                    }
                    catch (Exception)
                    {
                    }
                });
            }
            else
            {
                // A new thread starts even if one is already running; the older loop then exits
                // because _thread no longer points at it.
                _thread = new Thread(Process);
                _thread.Start();
            }
        }
        catch (Exception)
        {
        }
    }

    public void TryUpdateTargetHealth(byte[] buffer)
    {
        try
        {
            if (BasicInject.ReadProcessMemory(_overlayProcessHookId, CURRENT_TARGET_HEALTH_ADDR, buffer, buffer.Length, out _))
                CurrentTargetHealth = BitConverter.ToInt32(buffer);
        }
        catch (Exception)
        {
        }
    }

    public void TryUpdateEndurance(byte[] buffer)
    {
        try
        {
            if (BasicInject.ReadProcessMemory(_overlayProcessHookId, CURRENT_ENDURANCE_ADDR, buffer, buffer.Length,
                    out _)) CurrentEndurance = BitConverter.ToInt32(buffer);
        }
        catch (Exception)
        {
        }
    }

    public void TryUpdateTargetId(byte[] buffer)
    {
        try
        {
            if (BasicInject.ReadProcessMemory(_overlayProcessHookId, CURRENT_TARGET_OID_ADDR, buffer, buffer.Length,
                    out _)) CurrentTargetId = BitConverter.ToInt32(buffer);
        }
        catch (Exception)
        {
        }
    }

    public void TryUpdatePower(byte[] buffer)
    {
        try
        {
            if (BasicInject.ReadProcessMemory(_overlayProcessHookId, CURRENT_POWER_ADDR, buffer, buffer.Length, out _))
                CurrentPower = BitConverter.ToInt32(buffer);
        }
        catch (Exception)
        {
        }
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        // Property setters run mostly on the polling thread, so notifications go through
        // ThreadUtil.InvokeIfNecessary instead of being raised directly.
        ThreadUtil.InvokeIfNecessary(() =>
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        });
    }

    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }

    /// <summary>
    /// Both handlers ignore their argument and call StartPlayerSummaryThread, which reads the
    /// current setting and process itself.
    /// </summary>
    private void RuntimeOverlaySettingsOnPlayerSummaryEdited(bool obj)
    {
        StartPlayerSummaryThread();
    }

    private void GameServiceOnGameProcessChanged(Process? proc)
    {
        StartPlayerSummaryThread();
    }
}

/// <summary>
/// Colour categories that CurrentTargetColor picks from the suffix of the target name.
/// </summary>
public enum ETargetColorOnName
{
    Gray,
    Yellow,
    Orange,
    Red,
    Purple
}
