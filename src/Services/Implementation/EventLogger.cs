using System.Text.Json;
using System.Threading.Tasks;
using Agent.Plugins.MetricsFromStaticTargets.Configuration;
using Agent.Plugins.MetricsFromStaticTargets.Models;
using Agent.Plugins.MetricsFromStaticTargets.Models.ServicesConfigs;
using Microsoft.Extensions.Logging;
        
namespace Agent.Plugins.MetricsFromStaticTargets.Services.Implementation;

public class EventLogger : IEventLogger
{
    private readonly ILogger<PluginTaskStrategy> _logger;
    private readonly JsonSerializerOptions _consoleSerializerOptions;

    /// <summary>
    /// WriteIndented is set on this logger's own copy of the default options, which every access
    /// creates anew, so no other user of those options is affected.
    /// </summary>
    public EventLogger(ILogger<PluginTaskStrategy> logger)
    {
        _logger = logger;
        _consoleSerializerOptions = PluginConstants.DefaultJsonSerializerOptions;
        _consoleSerializerOptions.WriteIndented = true;
    }

    public Task SendLog(EventLoggerConfig config, LogEvent logEvent)
    {
        // Events whose level is below the configured sync level are dropped.
        if (config.SyncLogLevel > logEvent.LogLevel)
            return Task.CompletedTask;

        var consoleLogMessage = ConvertToConsoleLogMessage(logEvent);

        _logger.LogInformation(consoleLogMessage);

        return Task.CompletedTask;
    }

    private string ConvertToConsoleLogMessage(LogEvent logEvent)
    {
        return JsonSerializer.Serialize(logEvent, _consoleSerializerOptions);
    }
}
