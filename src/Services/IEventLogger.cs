using Agent.Plugins.MetricsFromStaticTargets.Models;
using Agent.Plugins.MetricsFromStaticTargets.Models.ServicesConfigs;

namespace Agent.Plugins.MetricsFromStaticTargets.Services;

/// <summary>
/// Where the event goes depends on the EventLoggerConfig. Steps report their Begin and End states
/// through this call.
/// </summary>
public interface IEventLogger
{
    /// <summary>
    /// Creates and sends a log event to a specific target depending on the configuration
    /// </summary>
    /// <param name="config">EventLoggerConfig object with all parameters</param>
    /// <param name="logEvent">Log event to send</param>
    /// <returns>Task</returns>
    Task SendLog(EventLoggerConfig config, LogEvent logEvent);
}
