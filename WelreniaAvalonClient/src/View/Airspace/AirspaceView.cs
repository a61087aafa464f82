/*
 * A ContentControl that never keeps its own Content. Whatever is assigned is moved into
 * ViewContent and forwarded to an AirspaceWindow built over the templated WindowsFormsHost part.
 * When the template is applied, the window is created with the nearest AirspaceControl ancestor,
 * the host child's handle goes into Hwnd, IsViewInitialized is set, and ViewInitialized is raised
 * for AirspaceVisualComponent. Content assigned before that waits in ViewContent and is handed to
 * the window at creation. Content assigned later goes straight to the existing window. Dispose
 * tears down the host and window once, guarded by the two public flags.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using Welrenia.Avalon.Communication.Annotations;
using log4net;
using MahApps.Metro.Controls;

namespace Welrenia.Avalon.Client.View.Airspace
{
    /// <summary>
    /// The control template must supply these named parts; the part properties below look them up
    /// with Template.FindName and return null when a part is absent or of another type.
    /// </summary>
    [TemplatePart(Name = PART_PlayerHost, Type = typeof(WindowsFormsHost))]
    [TemplatePart(Name = "PART_ContentPresenter", Type = typeof(ContentPresenter))]
    [TemplatePart(Name = "PART_MainGrid", Type = typeof(Grid))]
    public class AirspaceView : ContentControl, IDisposable, INotifyPropertyChanged
    {
        #region Protected Properties

        private const string PART_PlayerHost = "PART_PlayerHost";

        /// <summary>
        /// IsDisposed and IsDisposing make Dispose a no-op on a repeated or reentrant call.
        /// </summary>
        public bool IsDisposed;
        public bool IsDisposing;

        #endregion Protected Properties

        #region Private Fields

        private AirspaceWindow _airspaceWindow;

        private bool _isViewInitialized;
        private readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion Private Fields

        #region Pubic Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AirspaceView"/> class.
        /// </summary>
        public AirspaceView()
        {
            // Makes WPF use the style keyed by this type, which supplies the template holding the
            // named parts.
            DefaultStyleKey = typeof(AirspaceView);
        }

        #endregion Pubic Constructors

        #region Public Dispose Method

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion Public Dispose Method

        #region Public Events

        public event PropertyChangedEventHandler PropertyChanged;
        public event Action ViewInitialized;

        #endregion Public Events

        #region Public Properties

        public AirspaceWindow AirspaceWindow
        {
            get => _airspaceWindow;
            set
            {
                if (Equals(value, _airspaceWindow))
                {
                    return;
                }

                _airspaceWindow = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Looked up again on every read rather than cached.
        /// </summary>
        public ContentPresenter ContentPresenter => Template.FindName("PART_ContentPresenter", this) as ContentPresenter;

        /// <summary>
        /// Handle of the WinForms child inside the host part, captured in OnApplyTemplate.
        /// </summary>
        public IntPtr Hwnd { get; set; }

        public bool IsViewInitialized
        {
            get => _isViewInitialized;
            set
            {
                if (value == _isViewInitialized)
                {
                    return;
                }

                _isViewInitialized = value;
                OnPropertyChanged();
            }
        }

        public Grid MainGrid => Template.FindName("PART_MainGrid", this) as Grid;

        /// <summary>
        /// Holds the content taken out of Content in OnContentChanged until an AirspaceWindow
        /// exists to receive it.
        /// </summary>
        public UIElement ViewContent { get; set; }

        public WindowsFormsHost WindowsFormsHost => Template.FindName(PART_PlayerHost, this) as WindowsFormsHost;

        #endregion Public Properties

        #region Private Properties

        /// <summary>
        /// Reads the default of the design-mode property's metadata, which the designer changes; at
        /// run time this is false, so the hosting logic runs.
        /// </summary>
        private bool IsDesignMode => (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;

        /// <summary>
        /// Reentrancy guard: clearing Content inside OnContentChanged raises OnContentChanged
        /// again.
        /// </summary>
        private bool IsUpdatingContent { get; set; }

        #endregion Private Properties

        #region Public Methods

        /// <summary>
        /// This method is called by the framework.
        /// When overriding we must call the base class implementation also.
        /// </summary>
        public override async void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (!IsDesignMode)
            {
                var windowsFormsHost = WindowsFormsHost;
                // May be null when the view is not inside an AirspaceControl; it is passed to the
                // window as is.
                var airspaceControl = TreeHelper.TryFindParent<AirspaceControl>(this);

                // The window is only created when the template contains the host part; ViewContent
                // captured earlier becomes its content.
                if (windowsFormsHost != null)
                {
                    AirspaceWindow = new AirspaceWindow(windowsFormsHost, airspaceControl) { Content = ViewContent };
                }

                // Reading Control.Handle creates the WinForms child's native window if it does not
                // exist yet.
                Hwnd = WindowsFormsHost.Child.Handle;

                // The flag is set before the event fires, so a listener that checks
                // IsViewInitialized already sees true.
                IsViewInitialized = true;

                ViewInitialized?.Invoke();
            }
        }

        /// <summary>
        /// Invoked when the content of this <see cref="AirspaceView"/> changes.
        /// </summary>
        /// <param name="oldContent">The old value of the content property.</param>
        /// <param name="newContent">The new value of the content property.</param>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);

            // In the designer, content stays in place so it renders normally; the inner call
            // caused by the clearing below also stops here.
            if (IsDesignMode || IsUpdatingContent)
            {
                return;
            }

            IsUpdatingContent = true;

            try
            {
                // This re-enters OnContentChanged with null; the guard makes that call return, so
                // ViewContent is not overwritten with null.
                Content = null;
            }
            finally
            {
                // Resets the guard even if clearing throws, otherwise every later content change
                // would be ignored.
                IsUpdatingContent = false;
            }

            // Content that is not a UIElement, such as a plain string, becomes null here.
            ViewContent = newContent as UIElement;
            // Before the template is applied there is no window; OnApplyTemplate picks up
            // ViewContent then.
            if (AirspaceWindow != null)
            {
                AirspaceWindow.Content = ViewContent;
            }
        }

        /// <summary>
        /// With disposing false, the host and window are left alone but the references are still
        /// cleared and the view is marked disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            // A second call only runs the timing and console line below.
            if (!IsDisposed && !IsDisposing)
            {
                if (disposing)
                {
                    IsDisposing = true;
                    // The host is disposed before the window is closed.
                    WindowsFormsHost?.Dispose();
                    AirspaceWindow?.Close();
                }

                ViewContent = null;
                AirspaceWindow = null;
                IsDisposed = true;
                IsDisposing = false;
            }

            stopwatch.Stop();
            // Written on every call, including calls that did nothing.
            Console.WriteLine($"Airspace took {stopwatch.ElapsedMilliseconds}ms to dispose.");
        }

        #endregion Public Methods

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
