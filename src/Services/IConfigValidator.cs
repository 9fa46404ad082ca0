using Agent.Plugins.MetricsFromStaticTargets.Models.TaskConfigs;

namespace Agent.Plugins.MetricsFromStaticTargets.Services;

/// <summary>
/// Runs before any metrics cycle. Failure is logged and then reported by throwing, so callers must
/// catch StepFailedException to stop the task.
/// </summary>
public interface IConfigValidator
{
    /// <summary>
    /// Validates the given task configuration and a set of variables.
    /// Methods checks required fields, ranges and data types.
    /// </summary>
    /// <param name="config">The configuration to validate.</param>
    /// <param name="variables">Dictionary with variables for which you want to check the presence.</param>
    /// <exception cref="StepFailedException">Throws an exception if any check fails.</exception>
    Task Validate(TaskConfig config, IDictionary<string, object> variables);
}
