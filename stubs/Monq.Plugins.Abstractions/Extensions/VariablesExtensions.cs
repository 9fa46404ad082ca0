// Stand-in for the agent's plugin abstractions: written from this plug-in's calls, not the agent's library.
using Newtonsoft.Json;

namespace Monq.Plugins.Abstractions.Extensions;

/// <summary>
/// Turns a task's variables into a typed object.
/// </summary>
public static class VariablesExtensions
{
    /// <summary>
    /// Converts the variables through JSON. With <paramref name="ignoreErrors"/> a value that can't be
    /// converted is skipped and keeps its default; without it the conversion throws.
    /// </summary>
    public static T ToObject<T>(this IDictionary<string, object> variables, bool ignoreErrors = true)
    {
        var settings = new JsonSerializerSettings();

        if (ignoreErrors)
            settings.Error = (_, args) => args.ErrorContext.Handled = true;

        return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(variables), settings);
    }
}
