/*
 * Checks that the event logger drops events below the config's sync level and writes the others as
 * JSON lines, which PluginHost captures and parses.
 */
using Agent.Plugins.MetricsFromStaticTargets.Models;
using Agent.Plugins.MetricsFromStaticTargets.Models.ServicesConfigs;
using Agent.Plugins.MetricsFromStaticTargets.Services;
using Microsoft.Extensions.Logging;

namespace Agent.Plugins.MetricsFromStaticTargets.Tests;

/// <summary>
/// Writing step events.
/// </summary>
public class EventLoggerTests
{
    [Fact]
    public async Task SendLog_WritesEventsFromTheSyncLevelUpAsJson()
    {
        using var host = new PluginHost();
        var logger = host.Get<IEventLogger>();
        // The sync level is Warning, so the Information event below is expected to be dropped and
        // only the Error event written.
        var config = new EventLoggerConfig { SyncLogLevel = LogLevel.Warning };

        await logger.SendLog(config, new LogEvent { LogLevel = LogLevel.Information, StepName = StepName.Task });
        await logger.SendLog(config, new LogEvent
        {
            LogLevel = LogLevel.Error, StepName = StepName.GetMetrics, StepState = StepState.End, Messages = { ["linesCount"] = 3 }
        });

        // The enum values are expected in camelCase, and the Messages entry appears as a top-level
        // property beside the event's own fields.
        var written = Assert.Single(host.Events);
        Assert.Equal("getMetrics", written.GetProperty("stepName").GetString());
        Assert.Equal("end", written.GetProperty("stepState").GetString());
        Assert.Equal("error", written.GetProperty("logLevel").GetString());
        Assert.Equal(3, written.GetProperty("linesCount").GetInt32());
    }
}
