/*
 * Base for background services that poll on a fixed interval. Start runs a loop on the thread pool
 * that calls Update and then waits UpdateInterval. Each pass gets a fresh cancellation token that
 * is linked to the service token and cancelled after UpdateTimeout. Dispose stops the loop by
 * cancelling the service token.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Welrenia.Avalon.Communication.Annotations;

namespace Welrenia.Avalon.Client.Services
{
    public abstract class SubService : ISubService
    {
        #region Public Properties

        public TimeSpan UpdateInterval { get; set; } = TimeSpan.FromMinutes(1);

        public TimeSpan UpdateTimeout { get; set; } = TimeSpan.FromMinutes(1);

        public CancellationTokenSource ServiceCancellationTokenSource { get; set; } = new CancellationTokenSource();

        public CancellationTokenSource UpdateCancellationTokenSource { get; set; }

        public bool IsDisposed { get; set; }

        #endregion Public Properties

        #region Public Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Public Events

        #region Public Methods

        public abstract void Login();

        public abstract void Logout();

        public abstract void OnGameStart();

        public virtual void Initialize()
        {
        }

        public virtual void Start()
        {
            Task.Run(async () =>
            {
                // The loop ends when the app is exiting, the service is disposed or its token is
                // cancelled. Cancelling during the delay also ends it, because Task.Delay then
                // throws.
                while (!App.IsExiting && !IsDisposed && !ServiceCancellationTokenSource.IsCancellationRequested)
                {
                    ServiceCancellationTokenSource.Token.ThrowIfCancellationRequested();
                    // Cancels the previous pass's token before replacing it, so work still running
                    // from the last Update sees cancellation.
                    CreateToken(true);

                    // Update returns void and is not awaited. An override that returns at its
                    // first await lets the delay below start while its own work continues.
                    Update(UpdateCancellationTokenSource.Token);

                    await Task.Delay(UpdateInterval, ServiceCancellationTokenSource.Token);
                }
            }, ServiceCancellationTokenSource.Token);
        }

        public virtual void Update(CancellationToken token)
        {
        }

        public virtual void Shutdown(CancellationToken token)
        {
            Dispose();
        }

        #endregion Public Methods

        #region Private Methods

        private void CreateToken(bool cancelOld = true)
        {
            if(cancelOld)
                UpdateCancellationTokenSource?.Cancel();

            // Because the new token is linked to the service token, cancelling the service also
            // cancels the current pass.
            UpdateCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(ServiceCancellationTokenSource.Token);
            UpdateCancellationTokenSource.CancelAfter(UpdateTimeout);
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void Dispose()
        {
            IsDisposed = true;
            UpdateCancellationTokenSource?.Dispose();
            // Cancelling before disposing lets the loop observe the request and stop.
            ServiceCancellationTokenSource?.Cancel();
            ServiceCancellationTokenSource?.Dispose();
        }

        #endregion Private Methods
    }
}
