// Stand-in for the agent's plugin abstractions: written from this plug-in's calls, not the agent's library.
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Monq.Plugins.Abstractions.Models;

namespace Monq.Plugins.Abstractions;

/// <summary>
/// The entry point that the agent loads from a plug-in: it names the task and registers its services.
/// </summary>
public interface IPluginTaskBootstrap
{
    /// <summary>
    /// The task that the plug-in offers.
    /// </summary>
    PluginTask PluginTask { get; }

    /// <summary>
    /// Adds the plug-in's services to the agent's service collection.
    /// </summary>
    void RegisterServiceProvider(IServiceCollection services, IConfiguration configuration);
}
