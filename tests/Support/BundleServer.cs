using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// A web server on 127.0.0.1 for the loading tests: it answers the paths it is given (anything else is
/// 404), records each request's path and query, and can hold one path's answer until released.
/// </summary>
public sealed class BundleServer : IDisposable
{
    readonly HttpListener listener;
    readonly ConcurrentDictionary<string, byte[]> files = new ConcurrentDictionary<string, byte[]>();
    readonly ConcurrentQueue<string> requests = new ConcurrentQueue<string>();
    readonly ManualResetEventSlim release = new ManualResetEventSlim(true);
    volatile string heldPath;

    public BundleServer()
    {
        for (int attempt = 0; ; attempt++)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener = new HttpListener();
            listener.Prefixes.Add(Url + "/");
            try
            {
                listener.Start();
                break;
            }
            catch (HttpListenerException) when (attempt < 10)
            {
                // Another process took the free port in between.
            }
        }
        new Thread(Serve) { IsBackground = true }.Start();
    }

    /// <summary>The server's base url, without a closing slash.</summary>
    public string Url { get; }

    /// <summary>The requests so far: path and query, in order.</summary>
    public string[] Requests => requests.ToArray();

    public void Add(string path, string text) => files[path] = Encoding.UTF8.GetBytes(text);

    public void Add(string path, byte[] bytes) => files[path] = bytes;

    /// <summary>The answer to this path waits until Release.</summary>
    public void Hold(string path)
    {
        heldPath = path;
        release.Reset();
    }

    public void Release() => release.Set();

    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = listener.GetContext(); }
            catch (HttpListenerException) { return; }
            catch (ObjectDisposedException) { return; }
            ThreadPool.QueueUserWorkItem(_ => Answer(context));
        }
    }

    void Answer(HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath;
        requests.Enqueue(context.Request.Url.PathAndQuery);
        if (path == heldPath) release.Wait(5000);
        byte[] body;
        bool found = files.TryGetValue(path, out body);
        // The test may have closed the server (or the player the request) while the answer was held.
        try
        {
            context.Response.StatusCode = found ? 200 : 404;
            if (!found) body = Encoding.UTF8.GetBytes("not found");
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
        catch (Exception) { }
    }

    public void Dispose()
    {
        release.Set();
        listener.Close();
    }
}
