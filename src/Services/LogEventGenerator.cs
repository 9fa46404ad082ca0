using Agent.Plugins.MetricsFromStaticTargets.Models;
using Agent.Plugins.MetricsFromStaticTargets.Models.ServicesConfigs;
using Microsoft.Extensions.Logging;

namespace Agent.Plugins.MetricsFromStaticTargets.Services;

/// <summary>
/// Builds the events that the steps write through IEventLogger; each carries the config's SyncUuid.
/// Begin and complete events are informational, failed and exception events are errors.
/// </summary>
public static class LogEventGenerator
{
    public static LogEvent GetTaskBeginEvent(EventLoggerConfig config) =>
        GetStepBeginEvent(config, StepName.Task);

    public static LogEvent GetTaskCompleteEvent(EventLoggerConfig config, DateTime beginAt) =>
        GetStepCompleteEvent(config, StepName.Task, beginAt);

    public static LogEvent GetStepBeginEvent(EventLoggerConfig config, StepName step) =>
        CreateEvent(config, step, StepState.Begin, LogLevel.Information);

    /// <summary>
    /// Adds the milliseconds elapsed since <paramref name="beginAt"/> as "durationMs".
    /// </summary>
    public static LogEvent GetStepCompleteEvent(EventLoggerConfig config, StepName step, DateTime beginAt)
    {
        var logEvent = CreateEvent(config, step, StepState.End, LogLevel.Information);
        logEvent.Messages.Add("durationMs", (DateTime.Now - beginAt).TotalMilliseconds);
        return logEvent;
    }

    public static LogEvent GetStepFailedEvent(EventLoggerConfig config, StepName step) =>
        CreateEvent(config, step, StepState.End, LogLevel.Error);

    /// <summary>
    /// Adds the exception's message as "exception"; the exception object itself does not serialize.
    /// </summary>
    public static LogEvent GetStepExceptionEvent(EventLoggerConfig config, StepName step, Exception exception)
    {
        var logEvent = CreateEvent(config, step, StepState.End, LogLevel.Error);
        logEvent.Messages.Add("exception", exception.Message);
        return logEvent;
    }

    private static LogEvent CreateEvent(EventLoggerConfig config, StepName step, StepState state, LogLevel level) =>
        new()
        {
            SyncUuid = config.SyncUuid,
            StepName = step,
            StepState = state,
            LogLevel = level
        };
}
