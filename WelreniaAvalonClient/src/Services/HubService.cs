/*
 * Gives SubService's Login, Logout and OnGameStart empty bodies, so calling them on this service
 * has no effect.
 */
using Welrenia.Avalon.Client.View.Home;
using System.Collections.Concurrent;

namespace Welrenia.Avalon.Client.Services
{
    public class HubService : SubService
    {
        public override void Login()
        {
        }

        public override async void Logout()
        {
        }

        public override void OnGameStart()
        {

        }
    }
}
