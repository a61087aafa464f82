/*
 * Holds the three settings objects behind one static instance and reads and writes each settings
 * file as indented JSON in a folder under the roaming application data directory. Loading and
 * saving share one serializer setup. Its resolver drops properties of task, command, Action and
 * CollectionViewSource types. Its error handler marks every error as handled, so a member that
 * fails to read or write is skipped instead of aborting the whole file. Assigning a settings
 * property, or saving any file, raises change notifications and then TriggerUpdate, which
 * refreshes the quick login bindings and raises QuickSettingUpdateRequested.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Welrenia.Avalon.Client.View.Character;
using Hardcodet.Wpf.TaskbarNotification;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Prism.Commands;

namespace Welrenia.Avalon.Client.Config;

/// <summary>
/// Singleton that holds the settings objects and reads and writes them as JSON in
/// Welrenia/AvalonClient under the user's roaming application data folder.
/// </summary>
public class ConfigManager : INotifyPropertyChanged
{
    /// <summary>
    /// Used by both LoadSettings and SaveSettings. Setting Handled tells Json.NET to skip the
    /// failing member and continue, so one bad value in a file does not discard the values read
    /// before and after it.
    /// </summary>
    public static readonly JsonSerializerSettings IgnoreSerializerErrorSettings =
        new()
        {
            ContractResolver = JsonIgnoreResolver.Instance,
            Formatting       = Formatting.Indented,
            Error = (sender, args) =>
                    {
                        args.ErrorContext.Handled = true;
                    }
        };

    /// <summary>
    /// Each backing field starts as a new instance, so the getters return an object even before
    /// anything is loaded.
    /// </summary>
    private ConfigSettings _configSettings = new();


    private QuickLoginSettings _quickLoginSettings = new();
    private RuntimeSettings    _runtimeSettings    = new();

    /// <summary>
    /// Runs once, the first time the type is used. The Instance setter is public, so callers can
    /// replace the object afterwards.
    /// </summary>
    static ConfigManager()
    {
        Instance = new();
    }

    public static ConfigManager Instance { get; set; }

    public string AppDataFolder => Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

    public ConfigSettings ConfigSettings
    {
        get => _configSettings;
        set
        {
            // Equals compares with the stored object and returns early when they match, so no
            // notification or update runs. Reassigning the same instance therefore does nothing.
            if (Equals(value, _configSettings))
                return;

            _configSettings = value;
            OnPropertyChanged();
            TriggerUpdate();
        }
    }

    public QuickLoginSettings QuickLoginSettings
    {
        get => _quickLoginSettings;
        set
        {
            // Unlike the other two setters, this one has no equality check. Assigning the current
            // object again still notifies and runs TriggerUpdate.
            _quickLoginSettings = value;
            OnPropertyChanged();
            TriggerUpdate();
        }
    }

    public RuntimeSettings RuntimeSettings
    {
        // Falls back to a new object when the field is null. That object is not stored, so each
        // such call returns a different instance and changes made to it are not kept.
        get => _runtimeSettings ?? new();
        set
        {
            if (Equals(value, _runtimeSettings))
                return;

            _runtimeSettings = value;
            OnPropertyChanged();
            TriggerUpdate();
        }
    }

    /// <summary>
    /// The folder path ends in a separator. SaveSettings creates the folder before writing;
    /// LoadSettings does not, and a missing folder ends up in its catch.
    /// </summary>
    private string AppSettingsPath => Path.Combine(AppDataFolder, "Welrenia/AvalonClient/") ?? "";

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The argument is used only for its FileName; the file contents are deserialized into a new T.
    /// If reading or parsing throws, for example because the file or folder does not exist, a fresh
    /// default T is returned instead.
    /// </summary>
    public T LoadSettings<T>(T settings) where T : ISettingsFile, new()
    {
        try
        {
            var result = JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine(AppSettingsPath, settings.FileName)),
                                                          IgnoreSerializerErrorSettings
                                                         );

            return result;

        }
        catch (Exception)
        {
        }



        return new();

    }

    public event Action QuickSettingUpdateRequested;

    /// <summary>
    /// Called after each settings property assignment and after every successful save, whichever
    /// file was saved. Through ThreadUtil.InvokeIfNecessary it re-raises the QuickLoginSettings
    /// change, asks the quick login settings and its login settings to raise their own
    /// notifications, and then raises QuickSettingUpdateRequested.
    /// </summary>
    private void TriggerUpdate()
    {
        ThreadUtil.InvokeIfNecessary(() =>
                                     {
                                         OnPropertyChanged(nameof(QuickLoginSettings));
                                         QuickLoginSettings?.UpdateValues();
                                         QuickLoginSettings?.LoginSettings?.UpdateValues();

                                         QuickSettingUpdateRequested?.Invoke();
                                     }
                                    );
    }

    /// <summary>
    /// Serializes first, then creates the folder, then writes. If any step throws, the exception is
    /// swallowed and TriggerUpdate is skipped, because it comes after the write.
    /// </summary>
    public void SaveSettings<T>(T settings) where T: ISettingsFile
    {
        try
        {
            var json = JsonConvert.SerializeObject(settings, IgnoreSerializerErrorSettings);

            Directory.CreateDirectory(AppSettingsPath);
            File.WriteAllText(Path.Combine(AppSettingsPath, settings.FileName), json);
            TriggerUpdate();
        }
        catch
        {
            // ignored
        }
    }



    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new(propertyName));
    }

    /// <summary>
    /// Returns false and raises nothing when the default equality comparer finds the values equal.
    /// Otherwise it stores the value, notifies and returns true.
    /// </summary>
    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }

    /// <summary>
    ///     Removes specific object properties when serializing and deserializing
    /// </summary>
    public class JsonIgnoreResolver : DefaultContractResolver
    {
        /// <summary>
        /// The resolver that IgnoreSerializerErrorSettings uses. The listed types are matched
        /// exactly, so a property declared as a subclass of one of them is not matched.
        /// </summary>
        public static readonly JsonIgnoreResolver Instance = new(new[]
                                                                 {
                                                                     typeof(Task),
                                                                     typeof(DelegateCommand),
                                                                     typeof(CollectionViewSource),
                                                                     typeof(DelegateCommand<object>),
                                                                 }
                                                                );

        private readonly HashSet<Type> ignoreProps;

        public JsonIgnoreResolver(IEnumerable<Type> propNamesToIgnore)
        {
            ignoreProps = new HashSet<Type>(propNamesToIgnore);
        }

        /// <summary>
        /// Returns the base list unchanged; the filtering happens per property in CreateProperty.
        /// </summary>
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {

            return base.CreateProperties(type, memberSerialization);
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);

            // A property declared as ICommand is caught by the second check. A property declared
            // as a concrete command type only matches if that type is in ignoreProps.
            // ShouldSerialize affects writing only, so these properties are still read if they
            // appear in a file.
            if (ignoreProps.Contains(property.PropertyType) ||
                property.PropertyType == typeof(Action) ||
                property.PropertyType == typeof(ICommand) ||
                property.PropertyType == typeof(CollectionViewSource)
               )
                property.ShouldSerialize = _ => false;

            return property;
        }
    }
}
