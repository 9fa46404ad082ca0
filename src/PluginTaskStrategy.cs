/*
 * Runs one sync pass. It reads the logging config from the task variables and logs the task start.
 * It then validates the full task config and expands scrape configs into one entry per target.
 * Each target is fetched, processed into time series and pushed in turn, with begin and complete
 * events around it. Every event in a run carries the same sync id. Failures are turned into a
 * task-level failed or exception event, and the method returns an empty dictionary on every path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Agent.Plugins.MetricsFromStaticTargets.HttpServices;
using Agent.Plugins.MetricsFromStaticTargets.Models;
using Agent.Plugins.MetricsFromStaticTargets.Models.ServicesConfigs;
using Agent.Plugins.MetricsFromStaticTargets.Models.TaskConfigs;
using Agent.Plugins.MetricsFromStaticTargets.Services;
using Mapster;
using Microsoft.Extensions.Logging;
using Monq.Plugins.Abstractions;
using Monq.Plugins.Abstractions.Extensions;

namespace Agent.Plugins.MetricsFromStaticTargets;

public class PluginTaskStrategy : IPluginTaskStrategy
{
    private readonly IConfigValidator _validator;
    private readonly IMetricsGetter _metricsGetter;
    private readonly IMetricsProcessor _metricsProcessor;
    private readonly IMetricsSender _metricsSender;
    private readonly IEventLogger _eventLogger;
    private readonly ILogger<PluginTaskStrategy> _consoleLogger;

    public PluginTaskStrategy(
        IConfigValidator validator,
        IMetricsGetter metricsGetter, 
        IMetricsProcessor metricsProcessor, 
        IMetricsSender metricsSender, 
        IEventLogger eventLogger,
        ILogger<PluginTaskStrategy> consoleLogger)
    {
        _validator = validator;
        _metricsGetter = metricsGetter;
        _metricsProcessor = metricsProcessor;
        _metricsSender = metricsSender;
        _eventLogger = eventLogger;
        _consoleLogger = consoleLogger;
    }
        
    public async Task<IDictionary<string, object>> Run(
        IDictionary<string, object> variables, 
        IEnumerable<string> securedVariables, 
        CancellationToken cancellationToken)
    {
        // Captured before any work so that the task-complete event can be given the start time of
        // the whole run.
        var taskBeginAt = DateTime.Now;
        // One id per run; it is copied onto both the logging config and the task config so that
        // every event of the run shares it.
        var syncUuid = Guid.NewGuid();

        EventLoggerConfig logConfig;

        // If even the logging config cannot be built, the event logger cannot be used, so the
        // error goes only to the console logger and the run ends with an empty result.
        try
        {
            logConfig = variables.ToObject<EventLoggerConfig>();
            logConfig.SyncUuid = syncUuid;
        }
        catch (Exception e)
        {
            _consoleLogger.LogCritical(e, "Unable to start task and send logs because of the following exception.");
            return new Dictionary<string, object>();
        }

        try
        {
            await _eventLogger.SendLog(logConfig, LogEventGenerator.GetTaskBeginEvent(logConfig));
            await ExecuteTask(variables, syncUuid, cancellationToken);
            await _eventLogger.SendLog(logConfig, LogEventGenerator.GetTaskCompleteEvent(logConfig, taskBeginAt));
        }
        catch (StepFailedException)
        {
            await _eventLogger.SendLog(logConfig, LogEventGenerator.GetStepFailedEvent(logConfig, StepName.Task));
        }
        catch (Exception ex)
        {
            await _eventLogger.SendLog(logConfig, LogEventGenerator.GetStepExceptionEvent(logConfig, StepName.Task, ex));
        }
            
        return new Dictionary<string, object>();
    }

    private async Task ExecuteTask(IDictionary<string, object> variables, Guid syncUuid, CancellationToken cancellationToken)
    {
        // Unlike Run, this needs the full task config. A conversion exception here happens before
        // validation and reaches the general catch in Run.
        var taskConfig = variables.ToObject<TaskConfig>();
        taskConfig.SyncUuid = syncUuid;
        taskConfig.CancellationToken = cancellationToken;

        // Built from the task config after the sync id is set, so step events carry the same id as
        // the task events.
        var logConfig = taskConfig.Adapt<EventLoggerConfig>();

        // Throws StepFailedException when the config is invalid, which stops the run before any
        // target is contacted.
        await _validator.Validate(taskConfig, variables);

        var flatConfigs = ConvertToFlatConfigs(taskConfig);

        // Targets run one after another; an exception on one target skips all the targets after
        // it.
        foreach (var config in flatConfigs)
        {
            var stepBeginAt = DateTime.Now;

            var stepBeginEvent = LogEventGenerator.GetStepBeginEvent(logConfig, StepName.MetricsCycle);
            // The target is attached so that begin and complete events of different targets can be
            // told apart.
            stepBeginEvent.Messages.Add("target", config.Target);

            await _eventLogger.SendLog(logConfig, stepBeginEvent);

            // Each service receives its own mapped view of the same flat entry.
            var metricsGetterConfig = config.Adapt<MetricsGetterConfig>();
            var metricLines = await _metricsGetter.GetMetricsString(metricsGetterConfig);

            var metricsProcessorConfig = config.Adapt<MetricsProcessorConfig>();
            var timeSeries = await _metricsProcessor.Process(metricsProcessorConfig, metricLines);

            var metricsSenderConfig = config.Adapt<MetricsSenderConfig>();
            await _metricsSender.PushMetrics(metricsSenderConfig, timeSeries);

            var stepCompleteEvent = LogEventGenerator.GetStepCompleteEvent(logConfig, StepName.MetricsCycle, stepBeginAt);
            stepCompleteEvent.Messages.Add("target", config.Target);
            await _eventLogger.SendLog(logConfig, stepCompleteEvent);
        }
    }

    /// <summary>
    /// Flattens the nested config in order. For example, scrape config A has one static config with
    /// targets t1 and t2, and scrape config B has static configs with t3 and with t4 and t5. The
    /// result is five entries, t1 to t5, each keeping references to its parent configs.
    /// </summary>
    private static List<TaskConfigFlatProjection> ConvertToFlatConfigs(TaskConfig taskConfig)
    {
        return taskConfig
            .ScrapeConfigs
            .SelectMany(scrapeConfig => scrapeConfig
                .StaticConfigs
                .SelectMany(staticConfig => staticConfig
                    .Targets
                    .Select(target =>
                        new TaskConfigFlatProjection
                        {
                            TaskConfig = taskConfig,
                            ScrapeConfig = scrapeConfig,
                            StaticConfig = staticConfig,
                            Target = target,
                        })))
            .ToList();
    }
}
