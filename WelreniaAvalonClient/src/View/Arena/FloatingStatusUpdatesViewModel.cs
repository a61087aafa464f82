/*
 * Turns floating combat numbers from the subscription service (damage dealt, healing and damage
 * taken) into three bound collections, and also counts down a delay value. Event handlers only
 * enqueue items into concurrent queues. A 100 ms DispatcherTimer drains each queue on the
 * dispatcher thread, merges everything that arrived during that tick into one item per kind, adds
 * it, and then removes items whose expiry has passed. The same tick lowers DelayRemaining and
 * CooldownComplete by 0.1 each. Dispose stops the timer, which ends both the draining and the
 * countdowns.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using Welrenia.Avalon.Client.Config;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Communication.DataObject.SignalR;

namespace Welrenia.Avalon.Client.View.Arena;

/// <summary>
/// This model streams the floating update events that are arriving from the server to Floating number display overlay
/// </summary>
public class FloatingStatusUpdatesViewModel : INotifyPropertyChanged, IDisposable
{
    /// <summary>
    /// Drives all collection changes and countdowns, so every change to the bound collections
    /// happens on the thread that owns this timer's dispatcher.
    /// </summary>
    private readonly DispatcherTimer _timer;

    /// <summary>
    /// Queue messages to Observable collections, this is better than since it stop smashing the Views collection thread //damn multi-threading issues
    /// </summary>
    private readonly ConcurrentQueue<FloatingStatItemModel> _dmgQueue        = new ConcurrentQueue<FloatingStatItemModel>();

    /// <summary>
    /// Filled by the event handler, possibly off the UI thread, and emptied completely on each
    /// timer tick, like the other two queues.
    /// </summary>
    private readonly ConcurrentQueue<FloatingStatItemModel> _dmgTakenQueue   = new ConcurrentQueue<FloatingStatItemModel>();

    /// <summary>
    /// Defaults to one second and is only exposed through FadeDuration for binding; nothing in this
    /// class reads it.
    /// </summary>
    private          Duration                               _fadeDuration    = TimeSpan.FromSeconds(1);

    private readonly ConcurrentQueue<FloatingStatItemModel> _healQueue       = new ConcurrentQueue<FloatingStatItemModel>();

    public FloatingStatusUpdatesViewModel(LoginService loginService, SubscriptionService subscriptionService, ConfigManager configManager)
    {
        LoginService = loginService;

        SubscriptionService           =  subscriptionService;

        // These handlers may run on whatever thread raises the events, so the floating-status
        // handler only enqueues and never touches the collections.
        SubscriptionService.FloatingStatusUpdate += SubscriptionServiceOnFloatingStatusUpdate;
        SubscriptionService.AbilityCooldown      += SubscriptionServiceOnAbilityCooldown;
        
        RuntimeSettings = configManager.RuntimeSettings;
        // Dispatcher.CurrentDispatcher ties the callback to the thread running this constructor,
        // so the view model must be built on the UI thread that owns the views bound to Damaged,
        // Healed and DamageTaken.
        _timer          = new DispatcherTimer(TimeSpan.FromMilliseconds(100), DispatcherPriority.Normal, OnTimerCallback, Dispatcher.CurrentDispatcher);
        _timer.Start();
    }

    /// <summary>
    /// Receives at most one merged item per tick, and each item is removed once its five-second
    /// expiry passes.
    /// </summary>
    public ObservableCollection<FloatingStatItemModel> Damaged { get; set; } = new ObservableCollection<FloatingStatItemModel>();

    public ObservableCollection<FloatingStatItemModel> DamageTaken { get; set; } = new ObservableCollection<FloatingStatItemModel>();

    public ObservableCollection<FloatingStatItemModel> Healed { get; set; } = new ObservableCollection<FloatingStatItemModel>();

    /// <summary>
    ///     Delay indicator
    /// </summary>
    public float CooldownComplete
    {
        get => _cooldownComplete;
        set
        {
            if (value.Equals(_cooldownComplete)) return;
            _cooldownComplete = value;
            OnPropertyChanged();
        }
    }

    public Thickness DelayMargin
    {
        get => _delayMargin;
        set
        {
            if (value.Equals(_delayMargin)) return;
            _delayMargin = value;
            OnPropertyChanged();
        }
    }

    public float DelayRemaining
    {
        get => _delayRemaining;
        set
        {
            if (value.Equals(_delayRemaining)) return;
            _delayRemaining = value;
            OnPropertyChanged();
        }
    }

    public Duration FadeDuration
    {
        get => _fadeDuration;
        set
        {
            if (value.Equals(_fadeDuration)) return;
            _fadeDuration = value;
            OnPropertyChanged();
        }
    }

    private bool _isDelayFading;
    public bool IsDelayFading
    {
        get => _isDelayFading;
        set
        {
            if (value == _isDelayFading) return;
            _isDelayFading = value;
            OnPropertyChanged();
        }
    }

    public LoginService LoginService { get; }

    public RuntimeSettings RuntimeSettings { get; }

    public SubscriptionService SubscriptionService { get; }

    public FloatingStatusUpdatesView View { get; set; }

    public void Dispose()
    {
        _timer.Stop();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// ToList takes a snapshot of the expired items first, so removing them does not change the
    /// collection while the Where query is still enumerating it.
    /// </summary>
    private void ExpireStats(ObservableCollection<FloatingStatItemModel> list, DateTimeOffset now)
    {
        foreach (FloatingStatItemModel item in list.Where(o => o.Expires < now).ToList()) list.Remove(item);
    }

    /// <summary>
    /// Folds a tick's queued items into one accumulator. The first item becomes the accumulator
    /// itself, mutated in place, with an expiry five seconds from now. Later items add their Value
    /// and can only switch Crit on. For example, 120 (crit) followed by 30 gives one item with
    /// Value 150 and Crit true.
    /// </summary>
    private static FloatingStatItemModel ProcessFloatingStat(FloatingStatItemModel floatingInput, FloatingStatItemModel floatingUpdate)
    {
        if (floatingInput == null)
        {
            floatingInput         =  floatingUpdate;
            floatingInput.Expires =  DateTimeOffset.UtcNow.AddSeconds(5);
        }
        else
        {
            // Crit is sticky, so one critical hit in the batch marks the whole merged number as
            // critical.
            if (floatingUpdate.Crit) floatingInput.Crit = floatingUpdate.Crit;

            floatingInput.Value += floatingUpdate.Value;
        }

        return floatingInput;
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Raises PropertyChanged only when the default equality comparer sees a different value, and
    /// returns whether the field changed.
    /// </summary>
    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;

        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }

    private void OnTimerCallback(object sender, EventArgs e)
    {
        // Each 100 ms tick subtracts 0.1 and clamps at zero, so 0.25 becomes 0.15, then 0.05, then
        // 0.
        if (DelayRemaining > 0) DelayRemaining = (float)Math.Max(0, DelayRemaining - 0.1);
        
        if (CooldownComplete > 0) CooldownComplete = (float)Math.Max(0, CooldownComplete - 0.1);

        // Every queue is drained fully before anything is added, which is why at most one item per
        // kind appears per tick.
        FloatingStatItemModel damaged = null;
        while (_dmgQueue.TryDequeue(out FloatingStatItemModel result)) damaged = ProcessFloatingStat(damaged, result);

        FloatingStatItemModel healed = null;
        while (_healQueue.TryDequeue(out FloatingStatItemModel result)) healed = ProcessFloatingStat(healed, result);

        FloatingStatItemModel damagedTaken = null; 
        while (_dmgTakenQueue.TryDequeue(out FloatingStatItemModel result)) damagedTaken = ProcessFloatingStat(damagedTaken, result);
        
        if (damaged != null) Damaged.Add(damaged);
        if (healed  != null) Healed.Add(healed);
        if (damagedTaken != null) DamageTaken.Add(damagedTaken);
        
        // Read after the adds, but new items expire five seconds later, so they survive this
        // pruning pass.
        var now = DateTimeOffset.UtcNow;
        //Prune things that are past expiry time
        ExpireStats(Damaged, now);
        ExpireStats(Healed, now);
        ExpireStats(DamageTaken, now);
    }

    /// <summary>
    /// Message types other than these three are ignored.
    /// </summary>
    private void SubscriptionServiceOnFloatingStatusUpdate(FloatingStatusUpdate message)
    {
        switch (message.MessageType)
        {
            case EFloatingMessageType.Damage:
                _dmgQueue.Enqueue(new FloatingStatItemModel { Value  = message.Value,  Crit = message.Crit });
                break;
            case EFloatingMessageType.Healing:
                _healQueue.Enqueue(new FloatingStatItemModel { Value = message.Value, Crit = message.Crit });
                break;
            case EFloatingMessageType.DamageTaken:
                _dmgTakenQueue.Enqueue(new FloatingStatItemModel { Value = message.Value, Crit = message.Crit });
                break;
        }
    }

    /// <summary>
    /// Overwrites the current countdown directly instead of queueing, whether the new value is
    /// larger or smaller.
    /// </summary>
    private void SubscriptionServiceOnAbilityCooldown(AbilityCooldown obj)
    {
        // The hub sends the time left on the delay; the 100 ms tick counts it down.
        DelayRemaining = obj.RemainingTime;
    }

    private float  _cooldownComplete = 0;
    private Thickness _delayMargin;
    private float  _delayRemaining;
}
