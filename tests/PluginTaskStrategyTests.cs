/*
 * Runs the whole strategy from variables shaped like the agent's. One job scrapes two TestServer
 * targets and pushes the scraped series to a TestServer receiver. A second test expects invalid
 * and unconvertible settings to fail at validation, with an error event and no scrape.
 */
namespace Agent.Plugins.MetricsFromStaticTargets.Tests;

/// <summary>
/// The whole task, run as the agent runs it.
/// </summary>
public class PluginTaskStrategyTests
{
    [Fact]
    public async Task Run_PushesTheSeriesOfEveryTargetWithTheirLabels()
    {
        using var first = new TestServer(_ => (200, "# TYPE up gauge\nup{instance=\"a\"} 1\n"));
        using var second = new TestServer(_ => (200, "up 0\n"));
        using var receiver = new TestServer(_ => (204, ""));
        // BaseUri is the receiver, so the "$.baseUri/api/v1/write" url in the variables is
        // expected to resolve to it; the path check below confirms this.
        using var host = new PluginHost($"http://{receiver.Address}");

        await Run(host, Variables(first.Address, second.Address));

        // The labels of every pushed series across all posts are collected, each series flattened
        // into one "name=value" string.
        var labels = receiver.WriteRequests
            .SelectMany(request => request.Timeseries)
            .Select(series => string.Join(",", series.Labels.Select(label => $"{label.Name}={label.Value}")))
            .ToList();
        // The first target keeps its instance label and the second has none; both gain target, job
        // from jobName, and env from the static config's labels, in the targets' listed order.
        Assert.Equal(new[]
        {
            $"__name__=up,instance=a,target={first.Address},job=node,env=test",
            $"__name__=up,target={second.Address},job=node,env=test"
        }, labels);
        Assert.Equal("/api/v1/write", receiver.Received[0].Path);
    }

    [Fact]
    public async Task Run_StopsBeforeAnyScrapeWhenTheSettingsAreWrong()
    {
        using var target = new TestServer(_ => (200, "up 1\n"));
        using var host = new PluginHost();

        var invalid = Variables(target.Address);
        // An empty stream key and an unparsable remote timeout are both expected to fail
        // validation in one event.
        invalid["streamKey"] = "";
        ((Dictionary<string, object>)invalid["remoteWrite"])["remoteTimeout"] = "10x";
        await Run(host, invalid);

        var unconvertible = Variables(target.Address);
        // "abc" cannot convert to userspaceId, so this run is expected to fail as a conversion
        // error rather than a validation error.
        unconvertible["userspaceId"] = "abc";
        await Run(host, unconvertible);

        // Neither run reached the target.
        Assert.Empty(target.Received);
        // The default sync level writes only the failures.
        Assert.All(host.Events, logEvent => Assert.Equal("error", logEvent.GetProperty("logLevel").GetString()));
        var failures = host.Events.Where(logEvent => logEvent.GetProperty("stepName").GetString() == "validateParameters").ToList();
        Assert.Equal(2, failures.Count);
        Assert.Equal("parametersValidationError", failures[0].GetProperty("validationFailCause").GetString());
        // The validation event names each failing property, in PascalCase.
        Assert.True(failures[0].TryGetProperty("StreamKey", out _));
        Assert.True(failures[0].TryGetProperty("RemoteWrite", out _));
        Assert.Equal("conversionError", failures[1].GetProperty("validationFailCause").GetString());
    }

    /// <summary>
    /// Resolves the strategy type directly from the host, with no secured variables and no
    /// cancellation.
    /// </summary>
    private static Task Run(PluginHost host, Dictionary<string, object> variables) =>
        host.Get<PluginTaskStrategy>().Run(variables, Array.Empty<string>(), CancellationToken.None);

    /// <summary>
    /// Keys are camelCase. Targets are the TestServer addresses as host:port, and these settings
    /// are the minimum the task accepts.
    /// </summary>
    private static Dictionary<string, object> Variables(params string[] targets) => new()
    {
        ["streamKey"] = "key",
        ["userspaceId"] = 1,
        ["streamId"] = 1,
        ["remoteWrite"] = new Dictionary<string, object> { ["url"] = "$.baseUri/api/v1/write" },
        ["scrapeConfigs"] = new List<object>
        {
            new Dictionary<string, object>
            {
                ["jobName"] = "node",
                ["scheme"] = "http",
                ["staticConfigs"] = new List<object>
                {
                    new Dictionary<string, object>
                    {
                        ["targets"] = targets,
                        ["labels"] = new Dictionary<string, object> { ["env"] = "test" }
                    }
                }
            }
        }
    };
}
