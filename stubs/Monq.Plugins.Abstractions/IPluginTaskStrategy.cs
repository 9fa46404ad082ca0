// Stand-in for the agent's plugin abstractions: written from this plug-in's calls, not the agent's library.
namespace Monq.Plugins.Abstractions;

/// <summary>
/// Runs one task with the variables that the agent hands in.
/// </summary>
public interface IPluginTaskStrategy
{
    /// <summary>
    /// Runs the task and returns its output variables.
    /// </summary>
    Task<IDictionary<string, object>> Run(
        IDictionary<string, object> variables,
        IEnumerable<string> securedVariables,
        CancellationToken cancellationToken);
}
