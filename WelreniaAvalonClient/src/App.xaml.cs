using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Runtime;
using System.Runtime.Loader;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Welrenia.Avalon.Client.Config;
using Welrenia.Avalon.Client.Extensions.JobTracker;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Login;
using log4net;
using log4net.Config;
using MahApps.Metro;
using Microsoft.Win32;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Unity;
using Squirrel;
using Unity;
using Unity.Extension;
using Unity.Lifetime;
using Unity.log4net;

namespace Welrenia.Avalon.Client
{
public partial class App : PrismApplication
{
    public static CommandLineOptions CommandLineOptions;
    public static ContainerControlledLifetimeManager ContainerControlledLifetimeManager;

    public static string WelreniaWebsite = "www.game-portal.example";

    public static bool IsExiting { get; set; }
    public static IUnityContainer UnityContainer { get; set; }

    private readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private DateTimeOffset _lastExceptionTime;
    private Exception _lastUiException;

    /// <summary>
    /// These are hooked in the constructor so they already cover assembly loads and UI exceptions
    /// during startup.
    /// </summary>
    public App()
    {
        AssemblyLoadContext.Default.Resolving += ResolveAssembly;
        DispatcherUnhandledException += OnDispatcherUnhandledException;
    }

    private static void OnAppInstall(SemanticVersion version, IAppTools tools)
    {
        tools.CreateShortcutForThisExe(ShortcutLocation.StartMenu | ShortcutLocation.Desktop);
    }

    private static void OnAppUninstall(SemanticVersion version, IAppTools tools)
    {
        tools.RemoveShortcutForThisExe(ShortcutLocation.StartMenu | ShortcutLocation.Desktop);
    }

    private static void OnAppRun(SemanticVersion version, IAppTools tools, bool firstRun)
    {
        tools.SetProcessAppUserModelId();
    }

    protected override void OnExit(ExitEventArgs e)
    {
        // Runtime settings are saved on every normal exit.
        SettingsUtil.SaveSettings(ConfigManager.Instance.RuntimeSettings);

        base.OnExit(e);
    }

    public static void ExitApp()
    {
        // This is set before the services are torn down, so code checking IsExiting sees shutdown
        // already under way.
        IsExiting = true;

        try
        {
            // Only services derived from SubService are disposed. Shutdown proceeds even if
            // disposal throws.
            var subServices = UnityContainer.Resolve<List<ISubService>>().OfType<SubService>();
            foreach (var subService in subServices)
                subService.Dispose();
        }
        catch (Exception e)
        {
        }

        Current.Shutdown();
    }

    protected override async void OnStartup(StartupEventArgs e)
    {
        // The two null arguments leave those Squirrel events without a handler.
        SquirrelAwareApp.HandleEvents(OnAppInstall, null, null, OnAppUninstall,
            OnAppRun);
        // A server certificate is accepted only when no policy errors were reported.
        ServicePointManager.ServerCertificateValidationCallback += (sender, cert, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
        ServicePointManager.DefaultConnectionLimit = 100;

        // This runs before base.OnStartup, so the new defaults apply before the shell window is
        // created. Overriding metadata twice for one type throws, and that is logged below.
        TryApplyRoundingDefaults();

        try
        {
            CommandLineOptions = CommandLineManager.ParseCommandLine();
            if (CommandLineOptions.LaunchAmount > 0)
            {
                // Each copy gets -autologin and a 1-based -index, so a LaunchAmount of 3 starts
                // copies with indexes 1, 2 and 3.
                for (var i = 0; i < CommandLineOptions.LaunchAmount; i++)
                {
                    Assembly entryAssembly = Assembly.GetEntryAssembly();
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    ProcessStartInfo startInfo = new ProcessStartInfo(Path.Combine(Path.GetDirectoryName(entryAssembly.Location), Path.GetFileNameWithoutExtension(new FileInfo(entryAssembly.Location).FullName) + ".exe"));
                    startInfo.Arguments = $"-autologin -index={i + 1}";
                    startInfo.UseShellExecute = true;
                    startInfo.WorkingDirectory = Path.GetDirectoryName(assembly.Location);
                    
                    var process = Process.Start(startInfo);
                    ChildProcessTracker.AddProcess(process);
                    // Copies start 4 seconds apart, so three copies delay this instance's own
                    // startup by about 12 seconds.
                    await Task.Delay(4000);
                }

                // Once the copies are launched, this instance takes login index 0 for itself.
                CommandLineOptions.SelectedLoginIndex = 0;
            }

            if (CommandLineOptions.IsParseImageSources)
            {
                await Task.Run(async () =>
                {
                    return;
                });
                return;
            }
        }
        catch (Exception exception)
        {
        }

        try
        {
            var fullName = Assembly.GetExecutingAssembly().FullName;
        }
        catch (Exception exception)
        {
            Console.WriteLine(exception);
        }


        base.OnStartup(e);
    }

    private void TryApplyRoundingDefaults()
    {
        try
        {
            // With the Inherits flag, descendants also get layout rounding by default.
            FrameworkElement.UseLayoutRoundingProperty.OverrideMetadata(typeof(Grid),
                new FrameworkPropertyMetadata(MahApps.Metro.ValueBoxes.BooleanBoxes.TrueBox,
                    FrameworkPropertyMetadataOptions.Inherits));

            FrameworkElement.UseLayoutRoundingProperty.OverrideMetadata(typeof(WrapPanel),
                new FrameworkPropertyMetadata(MahApps.Metro.ValueBoxes.BooleanBoxes.TrueBox,
                    FrameworkPropertyMetadataOptions.Inherits));

            FrameworkElement.UseLayoutRoundingProperty.OverrideMetadata(typeof(TextBlock),
                new FrameworkPropertyMetadata(MahApps.Metro.ValueBoxes.BooleanBoxes.TrueBox,
                    FrameworkPropertyMetadataOptions.Inherits));
            FrameworkElement.UseLayoutRoundingProperty.OverrideMetadata(typeof(Viewbox),
                new FrameworkPropertyMetadata(MahApps.Metro.ValueBoxes.BooleanBoxes.TrueBox,
                    FrameworkPropertyMetadataOptions.Inherits));
            FrameworkElement.UseLayoutRoundingProperty.OverrideMetadata(typeof(TextBox),
                new FrameworkPropertyMetadata(MahApps.Metro.ValueBoxes.BooleanBoxes.TrueBox,
                    FrameworkPropertyMetadataOptions.Inherits));

            FrameworkElement.UseLayoutRoundingProperty.OverrideMetadata(typeof(CheckBox),
                new FrameworkPropertyMetadata(MahApps.Metro.ValueBoxes.BooleanBoxes.TrueBox,
                    FrameworkPropertyMetadataOptions.Inherits));

            FrameworkElement.UseLayoutRoundingProperty.OverrideMetadata(typeof(Control),
                new FrameworkPropertyMetadata(MahApps.Metro.ValueBoxes.BooleanBoxes.TrueBox,
                    FrameworkPropertyMetadataOptions.Inherits));

            // A null default focus visual style hides the keyboard focus rectangle on these types.
            FrameworkElement.FocusVisualStyleProperty.OverrideMetadata(typeof(Grid),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

            FrameworkElement.FocusVisualStyleProperty.OverrideMetadata(typeof(WrapPanel),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

            FrameworkElement.FocusVisualStyleProperty.OverrideMetadata(typeof(TextBlock),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
            FrameworkElement.FocusVisualStyleProperty.OverrideMetadata(typeof(Viewbox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
            FrameworkElement.FocusVisualStyleProperty.OverrideMetadata(typeof(TextBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

            FrameworkElement.FocusVisualStyleProperty.OverrideMetadata(typeof(CheckBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

            FrameworkElement.FocusVisualStyleProperty.OverrideMetadata(typeof(Control),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
            // Timelines run at 60 frames per second unless one sets its own rate.
            System.Windows.Media.Animation.Timeline.DesiredFrameRateProperty.OverrideMetadata(
                typeof(System.Windows.Media.Animation.Timeline),
                new FrameworkPropertyMetadata { DefaultValue = 60 });
        }
        catch (Exception exception)
        {
            _log?.Error(exception);
        }
    }

    protected override void ConfigureViewModelLocator()
    {
        // Views that are not IMultiView are registered as singletons and as instances, so
        // resolving their type returns this same view. The view model is then resolved from the
        // container.
        ViewModelLocationProvider.SetDefaultViewModelFactory((view, viewModelType) =>
        {
            var val = view.GetType();
            if (!(view is IMultiView))
            {
                SingletonLifetimeManager lifetimeManager = new SingletonLifetimeManager();
                UnityContainer.RegisterType(val, lifetimeManager);
            }

            if (!(view is IMultiView))
            {
                UnityContainer.RegisterInstance(val, view);
            }

            if (!typeof(IMultiView).IsAssignableFrom(viewModelType))
            {
                SingletonLifetimeManager lifetimeManager2 = new SingletonLifetimeManager();
                UnityContainer.RegisterType(viewModelType, lifetimeManager2);
            }

            if (!typeof(IMultiView).IsAssignableFrom(viewModelType))
            {
                UnityContainer.RegisterInstance(viewModelType);
            }

            return base.Container.Resolve(viewModelType);
        });
    }

    /// <summary>
    /// Each T2 is registered under its own type name, so several implementations of T1 sit side by
    /// side instead of replacing one another.
    /// </summary>
    public T2 RegisterInstanceType<T1, T2>() where T2 : T1
    {
        UnityContainer.RegisterSingleton<T2>();
        var instance = UnityContainer.Resolve<T2>();
        var name = typeof(T2).Name; // Identifying the instance
        UnityContainer.RegisterInstance<T1>(name, instance, InstanceLifetime.Singleton); // Registering the instance
        return instance;
    }

    protected override void RegisterTypes(IContainerRegistry containerRegistry)
    {
        ConfigManager.Instance.QuickLoginSettings =
            ConfigManager.Instance.LoadSettings<QuickLoginSettings>(new QuickLoginSettings());
        ConfigManager.Instance.ConfigSettings =
            ConfigManager.Instance.LoadSettings<ConfigSettings>(new ConfigSettings());

        UnityContainer = base.Container.GetContainer();

        UnityContainer.RegisterSingleton<ConfigManager>();
        UnityContainer.RegisterInstance(ConfigManager.Instance);

        // Logging is configured here, so the start message and service warnings below reach the
        // configured appenders.
        AddLogging();

        _log?.Info("Application Started.");

        UnityContainer.RegisterSingleton<MessageService>();
        UnityContainer.RegisterSingleton<PlayerOverlayInformationService>();
            
        RegisterInstanceType<ISubService, RuntimeService>();
        RegisterInstanceType<ISubService, GameService>();
        RegisterInstanceType<ISubService, SubscriptionService>();
        RegisterInstanceType<ISubService, HubService>();
        RegisterInstanceType<ISubService, LoginService>();
        RegisterInstanceType<ISubService, UpdateService>();
        RegisterInstanceType<ISubService, GroupService>();
        RegisterInstanceType<ISubService, LobbyService>();
        RegisterInstanceType<ISubService, ChatService>();
        RegisterInstanceType<ISubService, ReplayService>();

        RegisterInstanceType<IApplicationCommands, ApplicationCommands>();

        // A service that throws in Initialize or Start is logged and skipped, and the remaining
        // services still start.
        var subServices = UnityContainer.Resolve<List<ISubService>>();
        foreach (var subService in subServices)
        {
            try
            {
                subService.Initialize();
                subService.Start();
            }
            catch (Exception ex)
            {
                _log?.Warn(ex);
            }
        }
    }

    private void AddLogging()
    {
        var logConfiguration = new LogConfigurationProvider();
        UnityContainer.RegisterInstance(logConfiguration);

        var configFile = logConfiguration.Log4NetConfigurationPath;

        // This fallback name is resolved against the current working directory, not the executable
        // folder.
        if (string.IsNullOrEmpty(configFile)) configFile = "log4net.config";

        // The log setup reloads when the file changes while the app runs.
        XmlConfigurator.ConfigureAndWatch(new FileInfo(configFile));

        // Exposes the process id to log layouts as "pid", which separates the entries of several
        // auto-login copies.
        GlobalContext.Properties["pid"] = Process.GetCurrentProcess().Id;

        UnityContainer.AddNewExtension<Log4NetExtension>();
    }

    protected override Window CreateShell()
    {
        SingletonLifetimeManager lifetimeManager = new SingletonLifetimeManager();
        UnityContainer.RegisterSingleton<LoginWindowViewModel>();
        UnityContainer.RegisterSingleton<LoginWindow>();
        UnityContainer.RegisterType<LoginWindow>(lifetimeManager);

        // The window and its Model are registered as instances, so later resolves return these
        // objects.
        var loginWindow = UnityContainer.Resolve<LoginWindow>();
        UnityContainer.RegisterInstance(loginWindow);
        UnityContainer.RegisterInstance(loginWindow.Model);
        return loginWindow;
    }

    /// <summary>
    /// This runs only after default probing fails. It looks first in the base folder (.dll), then
    /// in lib (.dll), then in the base folder again (.exe). Returning null lets the load fail as
    /// usual.
    /// </summary>
    private Assembly ResolveAssembly(AssemblyLoadContext alc, AssemblyName assemblyName)
    {
        //my base directory
        var dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        var path = Path.Combine(dir, assemblyName.Name + ".dll");

        if (!File.Exists(path))
        {
            path = Path.Combine(dir, "lib", assemblyName.Name + ".dll");

            if (!File.Exists(path))
            {
                path = Path.Combine(dir, assemblyName.Name + ".exe");

                if (!File.Exists(path))
                {
                    return null;
                }
            }
        }

        return alc.LoadFromAssemblyPath(path);
    }

    private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
        // The first exception always shows a dialog because _lastExceptionTime starts at its
        // default minimum, so _lastUiException is never read while null. After that, a dialog is
        // skipped only when the same exception type with the same message, ignoring case, repeats
        // within the window.
        if (_lastExceptionTime <= DateTimeOffset.UtcNow ||
            _lastUiException.GetType() != e.Exception.GetType() ||
            !String.Equals(e.Exception.Message, _lastUiException.Message, StringComparison.InvariantCultureIgnoreCase))
        {
            // Opens a 30-second window. The same error again 10 seconds later is swallowed without
            // a dialog, while a different one still shows.
            _lastExceptionTime = DateTimeOffset.UtcNow.AddSeconds(30);
            _lastUiException = e.Exception;
            var exceptionDialog = new System.Windows.Forms.ThreadExceptionDialog(e.Exception);
            exceptionDialog.ShowDialog();
        }

        // Every UI exception is marked handled, shown or not, so the dispatcher keeps running
        // instead of ending the app.
        e.Handled = true;
    }
}
}
