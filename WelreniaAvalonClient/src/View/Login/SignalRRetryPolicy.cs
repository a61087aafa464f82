/*
 * SignalR reconnect policy that always asks for a retry after 5 seconds. Because it never returns
 * null, retries never stop.
 */
using System;
using Microsoft.AspNetCore.SignalR.Client;

namespace Welrenia.Avalon.Client.View.Login;

public  class SignalRRetryPolicy : IRetryPolicy
{
    public TimeSpan? NextRetryDelay(RetryContext retryContext)
    {
        return TimeSpan.FromSeconds(5);
    }
}
