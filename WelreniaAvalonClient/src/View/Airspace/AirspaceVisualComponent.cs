/*
 * A UserControl whose Content is expected to be an AirspaceView. On Loaded it links itself to the
 * nearest AirspaceControl ancestor and relays the view's initialization as AirspaceInitialized.
 * The link is made once: later Loaded events skip the search once both AirspaceControl and
 * AirspaceView are set, and a failed search is retried on the next Loaded. Because the view may
 * have applied its template before this control loads, the view's current state is checked as well
 * as its future event. Dispose disposes the contained view and detaches the Loaded handler.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Welrenia.Avalon.Communication.Annotations;
using log4net;
using MahApps.Metro.Controls;

namespace Welrenia.Avalon.Client.View.Airspace
{
    public class AirspaceVisualComponent : UserControl, INotifyPropertyChanged, IDisposable
    {
        private readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Resolved once per process from the current user's roaming application-data folder.
        /// </summary>
        public static readonly string AppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        private AirspaceView _airspaceView;

        private double _zoomFactor;

        public AirspaceVisualComponent()
        {
            Loaded += OnLoaded;
        }

        public AirspaceControl AirspaceControl { get; private set; }

        public AirspaceView AirspaceView
        {
            get => _airspaceView;
            set
            {
                if (_airspaceView != value)
                {
                    _airspaceView = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// True for any nonzero value, negative ones included.
        /// </summary>
        public bool IsZoomFactorActive => ZoomFactor != 0;

        public double ZoomFactor
        {
            get => _zoomFactor;
            set
            {
                // Exact double comparison; any different value, however small the difference,
                // notifies.
                if (_zoomFactor != value)
                {
                    _zoomFactor = value;
                    OnPropertyChanged();
                    // IsZoomFactorActive is computed from ZoomFactor, so bindings to it are told
                    // to refresh as well.
                    OnPropertyChanged("IsZoomFactorActive");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event Action AirspaceInitialized;

        #region IDisposable Support

        public void Dispose()
        {
            AirspaceView?.Dispose();
            Loaded -= OnLoaded;
        }

        #endregion

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void AirspaceViewOnViewInitialized()
        {
            AirspaceInitialized?.Invoke();
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Any exception while linking is caught and discarded, so Loaded never propagates it.
            try
            {
                // A later Loaded event, for example after the control is re-added to a tree,
                // repeats the search only while one of the two is still missing.
                if (AirspaceControl == null || AirspaceView == null)
                {
                    var airspaceControl = TreeHelper.TryFindParent<AirspaceControl>(this);
                    // With no ancestor found, nothing is set and the search repeats on the next
                    // Loaded.
                    if (airspaceControl != null)
                    {
                        AirspaceControl = airspaceControl;
                        airspaceControl.VisualComponent = this;

                        // If Content is not an AirspaceView, this stays null and the next Loaded
                        // tries again.
                        AirspaceView = Content as AirspaceView;

                        if (AirspaceView != null)
                        {
                            // Covers a view whose template was applied before this control loaded,
                            // whose ViewInitialized has therefore already fired.
                            if (AirspaceView.IsViewInitialized)
                            {
                                AirspaceInitialized?.Invoke();
                            }

                            // Also subscribes, so a later ViewInitialized, for example from a
                            // reapplied template, is relayed too.
                            AirspaceView.ViewInitialized += AirspaceViewOnViewInitialized;
                            AirspaceView.Loaded += (o, a) => { };
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
