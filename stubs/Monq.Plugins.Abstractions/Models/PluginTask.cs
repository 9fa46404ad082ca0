// Stand-in for the agent's plugin abstractions: written from this plug-in's calls, not the agent's library.
namespace Monq.Plugins.Abstractions.Models;

/// <summary>
/// A task that a plug-in offers: its name, the command that starts it and the strategy type that runs it.
/// </summary>
public class PluginTask
{
    public PluginTask(string name, string command, Type strategyType)
    {
        Name = name;
        Command = command;
        StrategyType = strategyType;
    }

    public string Name { get; }

    public string Command { get; }

    public Type StrategyType { get; }
}
