/*
 * An in-process HttpListener stands in for scrape targets and the remote-write receiver. The
 * constructor finds a free loopback port and starts a background loop. That loop records each
 * request before answering it with the handler's status and body. Tests read the records through
 * Received, or WriteRequests for remote-write posts.
 */
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using IronSnappy;
using PrometheusGrpc;

namespace Agent.Plugins.MetricsFromStaticTargets.Tests;

/// <summary>
/// A small HTTP listener on 127.0.0.1 at a free port: it answers each request through a handler
/// and records what it received.
/// </summary>
internal sealed class TestServer : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly List<Received> _received = new();

    public TestServer(Func<Received, (int Status, string Body)> respond)
    {
        // Port 0 makes the OS pick a free port; the probe is stopped right away so the
        // HttpListener can bind it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Address = $"127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}";
        probe.Stop();

        _listener.Prefixes.Add($"http://{Address}/");
        _listener.Start();
        // Serve runs on the thread pool, so the constructor returns as soon as the listener has
        // started.
        _ = Task.Run(() => Serve(respond));
    }

    /// <summary>
    /// host:port, as a scrape target names it.
    /// </summary>
    public string Address { get; }

    public List<Received> Received
    {
        get
        {
            // Returns a copy under the lock, since Serve adds to the list from another thread.
            lock (_received)
                return _received.ToList();
        }
    }

    /// <summary>
    /// The remote-write posts, snappy-decoded and parsed.
    /// </summary>
    public List<WriteRequest> WriteRequests =>
        Received.Select(request => WriteRequest.Parser.ParseFrom(Snappy.Decode(request.Body))).ToList();

    /// <summary>
    /// Closing the listener makes a pending GetContextAsync throw, which ends Serve.
    /// </summary>
    public void Dispose() => _listener.Close();

    private async Task Serve(Func<Received, (int Status, string Body)> respond)
    {
        // Requests are handled one at a time; the next is accepted only after the current response
        // is closed.
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }

            using var body = new MemoryStream();
            await context.Request.InputStream.CopyToAsync(body);
            // The request is recorded before the handler runs, so it appears in Received whatever
            // the handler answers.
            var received = new Received(context.Request.Url!.AbsolutePath, context.Request.Headers, body.ToArray());
            lock (_received)
                _received.Add(received);

            var (status, text) = respond(received);
            context.Response.StatusCode = status;
            await context.Response.OutputStream.WriteAsync(System.Text.Encoding.UTF8.GetBytes(text));
            context.Response.Close();
        }
    }
}

/// <summary>
/// One received request: its path without the query, its headers and its raw body.
/// </summary>
internal record Received(string Path, NameValueCollection Headers, byte[] Body);
