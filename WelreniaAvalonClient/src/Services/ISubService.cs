using System.ComponentModel;

namespace Welrenia.Avalon.Client.Services
{
    /// <summary>
    /// A background service App registers and starts: Initialize then Start at startup, Login and
    /// Logout with each session, OnGameStart when the game client has started.
    /// </summary>
    public interface ISubService : INotifyPropertyChanged
    {
        void Initialize();

        void Start();

        void Login();

        void Logout();

        void OnGameStart();
    }
}
