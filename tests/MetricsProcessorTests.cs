/*
 * Feeds HELP and TYPE comments, a blank line, a line that is not a sample and one sample line to
 * the metrics processor, and checks the single series it yields with timestamps both kept and
 * dropped.
 */
using Agent.Plugins.MetricsFromStaticTargets.Models.ServicesConfigs;
using Agent.Plugins.MetricsFromStaticTargets.Services;

namespace Agent.Plugins.MetricsFromStaticTargets.Tests;

/// <summary>
/// Turning scraped lines into time series.
/// </summary>
public class MetricsProcessorTests
{
    private static readonly string[] Lines =
    {
        "# HELP m A gauge.", "# TYPE m gauge", "", "not a metric line", "m{b=\"2\",a=\"1\",} 5 1000"
    };

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task Process_KeepsSampleLinesWithTheirLabelsInOrder(bool timestampsConfig)
    {
        using var host = new PluginHost();
        var config = new MetricsProcessorConfig
        {
            JobName = "job", Target = "host:1", TimestampsConfig = timestampsConfig, Labels = { ["env"] = "test" }
        };

        var series = Assert.Single(await host.Get<IMetricsProcessor>().Process(config, Lines));

        // The expected order is __name__ first, then the line's own labels as written (b before a,
        // not sorted), then target, job and the config's labels.
        Assert.Equal(
            "__name__=m,b=2,a=1,target=host:1,job=job,env=test",
            string.Join(",", series.Labels.Select(label => $"{label.Name}={label.Value}")));
        var sample = Assert.Single(series.Samples);
        Assert.Equal(5, sample.Value);
        // The sample's timestamp of 1000 is expected only when TimestampsConfig is true.
        Assert.Equal(timestampsConfig, sample.Timestamp == 1000);
    }
}
