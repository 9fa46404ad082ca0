using Agent.Plugins.MetricsFromStaticTargets.Models.ServicesConfigs;
using PrometheusGrpc;

namespace Agent.Plugins.MetricsFromStaticTargets.HttpServices;

/// <summary>
/// Pushes already built time series to the remote write endpoint given in the config.
/// </summary>
public interface IMetricsSender
{
    /// <summary>
    /// Send Timeseries to specified http target
    /// </summary>
    /// <param name="config">Send configuration</param>
    /// <param name="metrics">Timeseries to send</param>
    /// <returns>Task</returns>
    public Task PushMetrics(MetricsSenderConfig config, IEnumerable<TimeSeries> metrics);
}
