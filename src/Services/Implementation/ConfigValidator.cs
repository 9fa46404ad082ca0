/*
 * Runs the parameter-validation step and wraps it in begin and complete events. First it checks
 * that the raw variables convert to a TaskConfig. Then it applies the data-annotation attributes
 * of the already converted config. Either check, on failure, sends its own event and throws
 * StepFailedException. Any other exception is logged as a step exception and rethrown as
 * StepFailedException, so the caller always sees that single exception type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Agent.Plugins.MetricsFromStaticTargets.Models;
using Agent.Plugins.MetricsFromStaticTargets.Models.ServicesConfigs;
using Agent.Plugins.MetricsFromStaticTargets.Models.TaskConfigs;
using Mapster;
using Monq.Plugins.Abstractions.Extensions;

namespace Agent.Plugins.MetricsFromStaticTargets.Services.Implementation;

public class ConfigValidator : IConfigValidator
{
    /// <summary>
    /// All events from this class are tagged with this step.
    /// </summary>
    private const StepName CurrentStepName = StepName.ValidateParameters;

    private readonly IEventLogger _eventLogger;

    public ConfigValidator(IEventLogger eventLogger) => _eventLogger = eventLogger;

    public async Task Validate(TaskConfig config, IDictionary<string, object> variables)
    {
        var stepBeginAt = DateTime.Now;

        var logConfig = config.Adapt<EventLoggerConfig>();

        try
        {
            await _eventLogger.SendLog(logConfig, LogEventGenerator.GetStepBeginEvent(logConfig, CurrentStepName));

            // The conversion check runs before the attribute check, so a conversion failure is
            // reported alone, with cause "conversionError".
            await TryToConvertDictionaryToTaskConfig(logConfig, variables);

            await ValidateParameters(logConfig, config);

            await _eventLogger.SendLog(logConfig, LogEventGenerator.GetStepCompleteEvent(logConfig, CurrentStepName, stepBeginAt));
        }
        catch (Exception ex) when (ex is not StepFailedException)
        {
            await _eventLogger.SendLog(logConfig, LogEventGenerator.GetStepExceptionEvent(logConfig, CurrentStepName, ex));

            throw new StepFailedException(CurrentStepName);
        }
    }

    private async Task TryToConvertDictionaryToTaskConfig(EventLoggerConfig logConfig, IDictionary<string, object> variables)
    {
        try
        {
            // The converted object is discarded; only whether the call throws matters here.
            variables.ToObject<TaskConfig>(false);
        }
        catch (Exception e)
        {
            var logEvent = LogEventGenerator.GetStepExceptionEvent(logConfig, CurrentStepName, e);

            logEvent.Messages.Add("validationFailCause", "conversionError");

            await _eventLogger.SendLog(logConfig, logEvent);

            throw new StepFailedException(CurrentStepName);
        }
    }

    private async Task ValidateParameters(EventLoggerConfig config, TaskConfig taskConfig)
    {
        // TryValidateObject with validateAllProperties true applies every validation attribute on
        // the top-level properties. Nested objects are checked only where a property carries
        // ValidateObjectAttribute.
        var context = new ValidationContext(taskConfig);
        var results = new List<ValidationResult>();

        if (!Validator.TryValidateObject(taskConfig, context, results, true))
        {
            await _eventLogger.SendLog(config, CreateLogEvent(config, results));

            throw new StepFailedException(CurrentStepName);
        }
    }

    /// <summary>
    /// Each error is keyed by member name; a result naming no members adds nothing, and of two errors
    /// on the same member the first is kept.
    /// </summary>
    internal static LogEvent CreateLogEvent(EventLoggerConfig logConfig, List<ValidationResult> results)
    {
        // A failed event, not an exception event, because the input is invalid rather than the
        // code having thrown.
        var logEvent = LogEventGenerator.GetStepFailedEvent(logConfig, CurrentStepName);

        logEvent.Messages.Add("validationFailCause", "parametersValidationError");

        foreach (var result in results)
        {
            foreach (var memberName in result.MemberNames)
            {
                // Only the top-level ErrorMessage is recorded. The nested results of a
                // CompositeValidationResult do not appear here, so an invalid nested member shows
                // only its "Validation for X failed!" message.
                logEvent.Messages.TryAdd(memberName, result.ErrorMessage);
            }
        }

        return logEvent;
    }
}
