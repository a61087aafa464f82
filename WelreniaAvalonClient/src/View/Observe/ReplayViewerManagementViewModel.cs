/*
 * View model for managing who is watching a replay: it loads the viewer list from the server
 * through an authenticated HTTP client and lets one viewer at a time be given the right to adjust
 * playback. RefreshCommand replaces the list with the server's answer, hosts first.
 * AdjustUserPlaybackCommand updates the local flags, then sends the new state for the chosen user.
 * Both commands are created lazily on first read, and they run their async work without the caller
 * awaiting it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Welrenia.Avalon.Client.Services;
using Welrenia.Avalon.Client.View.Home;
using Welrenia.Avalon.Communication.DataObject.DTO.Replay;
using Prism.Commands;
using Application = System.Windows.Application;

namespace Welrenia.Avalon.Client.View.Observe
{
    public class ReplayViewerManagementViewModel : ViewModelBase
    {
        private readonly LoginService _loginService;

        public ReplayViewerManagementViewModel(LoginService loginService)
        {
            _loginService = loginService;
        }

        private DelegateCommand<object> _AdjustUserPlaybackCommand;

        public DelegateCommand<object> AdjustUserPlaybackCommand => _AdjustUserPlaybackCommand ??= new DelegateCommand<object>(
            async (o) => await AdjustUserPlaybackCommandAsync(o));

        public async Task AdjustUserPlaybackCommandAsync(object obj)
        {
            if (obj is ReplayViewerItemModel rep)
            {
                // Toggle: clearing every viewer and then setting the clicked one leaves at most
                // one viewer with the right. For example, if B holds it and A is clicked, A ends
                // true and B false; clicking A again leaves nobody with it.
                bool nextPlaybackState = !rep.CanAdjustPlayback;

                foreach (ReplayViewerItemModel viewers in Viewers)
                {
                    viewers.CanAdjustPlayback = false;
                }

                rep.CanAdjustPlayback = nextPlaybackState;

                using (HttpClient client = _loginService.GetDefaultAuthClient())
                {
                    var req = new SetUserPlayback
                    {
                        CanAdjustPlayback = rep.CanAdjustPlayback,
                        TargetUserId = rep.UserId
                    };

                    // Only the clicked viewer's new state and id are sent to the server.
                    SetUserPlaybackResponse? rsp = await HttpUtil.Request<SetUserPlaybackResponse>(client, req, null);
                }
            }
        }

        private DelegateCommand _RefreshCommand;

        public DelegateCommand RefreshCommand => _RefreshCommand ??= new DelegateCommand(
            async () => await RefreshCommandAsync());

        public async Task RefreshCommandAsync()
        {
            using HttpClient client = _loginService.GetDefaultAuthClient();

            ListReplayViewersResponse? rsp = await HttpUtil.Request<ListReplayViewersResponse>(client, new ListReplayViewers(), null);

            // The list is replaced only on a successful response; a failed or null response leaves
            // the current viewers as they are.
            if (rsp is { Success: true })
            {
                Viewers.Clear();
                // Descending order on the bool puts hosts (true) before the other viewers; a null
                // Viewers list in the response adds nothing after the clear.
                Viewers.AddRange(rsp?.Viewers?.Select(o => new ReplayViewerItemModel()
                {
                    IsHost = o.IsHost,
                    CanAdjustPlayback = o.CanAdjustPlayback,
                    UserId = o.UserId
                }).OrderByDescending(o => o.IsHost) ?? Enumerable.Empty<ReplayViewerItemModel>());
            }
        }

        private ObservableCollection<ReplayViewerItemModel> _Viewers = new ObservableCollection<ReplayViewerItemModel>();

        public ObservableCollection<ReplayViewerItemModel> Viewers
        {
            get => _Viewers;
            set => Set(ref _Viewers, value);
        }
    }

    /// <summary>
    /// Row model for one viewer; each setter goes through Set from ViewModelBase.
    /// </summary>
    public class ReplayViewerItemModel : ViewModelBase, IAvalonReplayViewer
    {
        private bool _IsHost;

        public bool IsHost
        {
            get => _IsHost;
            set => Set(ref _IsHost, value);
        }

        private bool _CanAdjustPlayback;

        public bool CanAdjustPlayback
        {
            get => _CanAdjustPlayback;
            set => Set(ref _CanAdjustPlayback, value);
        }

        private Guid _UserId;

        public Guid UserId
        {
            get => _UserId;
            set => Set(ref _UserId, value);
        }
    }
}
