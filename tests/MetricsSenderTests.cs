/*
 * Pushes series through the metrics sender to a TestServer acting as the remote-write receiver,
 * checking batch sizes, the retry of a failed post, the custom headers, failure once the remote
 * timeout passes, and the behaviour of an already cancelled token.
 */
using Agent.Plugins.MetricsFromStaticTargets.HttpServices;
using Agent.Plugins.MetricsFromStaticTargets.Models.ServicesConfigs;
using PrometheusGrpc;

namespace Agent.Plugins.MetricsFromStaticTargets.Tests;

/// <summary>
/// Pushing series to the remote-write endpoint.
/// </summary>
public class MetricsSenderTests
{
    [Fact]
    public async Task PushMetrics_SendsBatchesAndRetriesAFailedOne()
    {
        var posts = 0;
        // The first post gets 500 and every later post gets 204.
        using var receiver = new TestServer(_ => Interlocked.Increment(ref posts) == 1 ? (500, "") : (204, ""));
        using var host = new PluginHost();

        await host.Get<IMetricsSender>().PushMetrics(Config(receiver, remoteTimeout: 10), Series(5));

        // Five series with MaxSamplesPerSend 2 form batches of 2, 2 and 1; the first batch fails
        // and is posted again, so four posts are recorded: 2, 2, 2, 1.
        Assert.Equal(new[] { 2, 2, 2, 1 }, receiver.WriteRequests.Select(request => request.Timeseries.Count));
        // UserspaceId and StreamKey from the config are expected as these headers.
        Assert.Equal("7", receiver.Received[0].Headers["X-Ixlevio-Userspace-Id"]);
        Assert.Equal("key", receiver.Received[0].Headers["X-Ixlevio-Stream-Key"]);
    }

    [Fact]
    public async Task PushMetrics_FailsPastTheRemoteTimeout()
    {
        using var receiver = new TestServer(_ => (500, ""));
        using var host = new PluginHost();

        // Every post gets 500, and with backoffs of 0.01 to 0.02 s, retries are expected to end
        // once the 0.1 s remote timeout passes.
        await Assert.ThrowsAsync<StepFailedException>(
            () => host.Get<IMetricsSender>().PushMetrics(Config(receiver, remoteTimeout: 0.1), Series(1)));
        // Exactly one event reports metricsSentCount, and it is zero because no post succeeded.
        var failure = Assert.Single(host.Events, logEvent => logEvent.TryGetProperty("metricsSentCount", out _));
        Assert.Equal(0, failure.GetProperty("metricsSentCount").GetInt32());
    }

    [Fact]
    public async Task PushMetrics_StopsWithoutRetryingOnceCancelled()
    {
        using var receiver = new TestServer(_ => (204, ""));
        using var host = new PluginHost();
        var config = Config(receiver, remoteTimeout: 1);
        // The token is cancelled before the push starts.
        config.CancellationToken = new CancellationToken(true);

        await Assert.ThrowsAsync<StepFailedException>(() => host.Get<IMetricsSender>().PushMetrics(config, Series(1)));
        // The step ends on the cancellation itself, not on the remote timeout's failure.
        Assert.DoesNotContain(host.Events, logEvent => logEvent.TryGetProperty("metricsSentCount", out _));
    }

    /// <summary>
    /// The backoffs are a few hundredths of a second, so retries inside a test finish fast.
    /// </summary>
    private static MetricsSenderConfig Config(TestServer receiver, double remoteTimeout) => new()
    {
        Url = $"http://{receiver.Address}/write",
        UserspaceId = 7,
        StreamKey = "key",
        RemoteTimeout = remoteTimeout,
        MinBackoff = 0.01,
        MaxBackoff = 0.02,
        MaxSamplesPerSend = 2
    };

    /// <summary>
    /// Each series has only a __name__ label, m0, m1 and so on.
    /// </summary>
    private static List<TimeSeries> Series(int count) =>
        Enumerable.Range(0, count)
            .Select(index => new TimeSeries { Labels = { new Label { Name = "__name__", Value = $"m{index}" } } })
            .ToList();
}
