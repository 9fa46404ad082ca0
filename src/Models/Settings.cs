/*
 * Holds the base address, which defaults to local HTTP, and is bound from configuration in
 * PluginTaskBootstrap.
 */
namespace Agent.Plugins.MetricsFromStaticTargets.Models;

public class Settings
{
    public string BaseUri { get; set; } = "http://localhost";
}
