using Agent.Plugins.MetricsFromStaticTargets.Models.ServicesConfigs;
using PrometheusGrpc;


namespace Agent.Plugins.MetricsFromStaticTargets.HttpServices;

/// <summary>
/// Fetches raw Prometheus exposition text for one target described by the config.
/// </summary>
public interface IMetricsGetter
{
    /// <summary>
    /// Gets Prometheus texts from the specified source and returns it as an IEnumerable string
    /// </summary>
    /// <param name="config">MetricsGetterConfig object with all parameters</param>
    /// <returns>List of metrics in prometheus text format</returns>
    Task<IEnumerable<string>> GetMetricsString(MetricsGetterConfig config);
}
