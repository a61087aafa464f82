using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Welrenia.Tests;

/// <summary>
/// A one-shot HTTP listener on 127.0.0.1 that records the request it gets and answers with a
/// fixed body.
/// </summary>
public sealed class LoopbackServer : IDisposable
{
    private readonly HttpListener _listener = new();

    public LoopbackServer(string responseBody, int statusCode = 200)
    {
        var port = FreePort();
        BaseAddress = new Uri($"http://127.0.0.1:{port}/api/");
        _listener.Prefixes.Add(BaseAddress.ToString());
        _listener.Start();
        Handled = Task.Run(async () =>
        {
            var context = await _listener.GetContextAsync();
            Method = context.Request.HttpMethod;
            Url = context.Request.Url;
            ContentType = context.Request.ContentType;
            using (var reader = new StreamReader(context.Request.InputStream))
                Body = await reader.ReadToEndAsync();
            var bytes = Encoding.UTF8.GetBytes(responseBody);
            context.Response.StatusCode = statusCode;
            context.Response.ContentType = "application/json";
            await context.Response.OutputStream.WriteAsync(bytes);
            context.Response.Close();
        });
    }

    public Uri BaseAddress { get; }
    public Task Handled { get; }
    public string Method { get; private set; }
    public Uri Url { get; private set; }
    public string ContentType { get; private set; }
    public string Body { get; private set; }

    public HttpClient CreateClient() => new() { BaseAddress = BaseAddress };

    private static int FreePort()
    {
        var socket = new TcpListener(IPAddress.Loopback, 0);
        socket.Start();
        var port = ((IPEndPoint)socket.LocalEndpoint).Port;
        socket.Stop();
        return port;
    }

    public void Dispose() => _listener.Close();
}
