using Agent.Plugins.MetricsFromStaticTargets.Models.ServicesConfigs;
using PrometheusGrpc;

namespace Agent.Plugins.MetricsFromStaticTargets.Services;

/// <summary>
/// Converts scraped text lines into time series and applies the configured job, target and labels.
/// </summary>
public interface IMetricsProcessor
{
    /// <summary>
    /// Process the input line of metrics in prometheus format 
    /// </summary>
    /// <param name="config">Processing configuration object</param>
    /// <param name="metricLines">Input list of metric lines</param>
    /// <returns>List of timeseries</returns>
    Task<IEnumerable<TimeSeries>> Process(MetricsProcessorConfig config, IEnumerable<string> metricLines);
}
