/*
 * Turns text exposition lines into Prometheus gRPC TimeSeries, one series with one sample for each
 * line that parses as a metric. Other lines are dropped without error. After processing it logs a
 * complete event with the input and output counts. Any exception is logged and rethrown as
 * StepFailedException, so the caller stops this target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Agent.Plugins.MetricsFromStaticTargets.Configuration;
using Agent.Plugins.MetricsFromStaticTargets.Models;
using Agent.Plugins.MetricsFromStaticTargets.Models.ServicesConfigs;
using Fennel.CSharp;
using Mapster;
using PrometheusGrpc;

namespace Agent.Plugins.MetricsFromStaticTargets.Services.Implementation;

public class MetricsProcessor : IMetricsProcessor
{
    private const StepName CurrentStepName = StepName.ProcessMetrics;

    private readonly IEventLogger _eventLogger;

    public MetricsProcessor(IEventLogger eventLogger) =>
        _eventLogger = eventLogger;

    public async Task<IEnumerable<TimeSeries>> Process(MetricsProcessorConfig config, IEnumerable<string> metricLines)
    {
        var stepBeginAt = DateTime.Now;

        var logConfig = config.Adapt<EventLoggerConfig>();

        try
        {
            var result = ProcessCore(config, metricLines);

            var stepCompleteEvent = LogEventGenerator.GetStepCompleteEvent(logConfig, CurrentStepName, stepBeginAt);

            // Comparing the two counts shows how many lines were dropped: 10 input lines of which
            // 3 fail to parse or are not metrics give metricLinesCount 10 and metricsCount 7.
            stepCompleteEvent.Messages.Add("metricLinesCount", metricLines.Count());
            stepCompleteEvent.Messages.Add("metricsCount", result.Count());

            await _eventLogger.SendLog(logConfig, stepCompleteEvent);
            
            return result;
        }
        catch (Exception ex)
        {
            await _eventLogger.SendLog(logConfig, LogEventGenerator.GetStepExceptionEvent(logConfig, CurrentStepName, ex));

            throw new StepFailedException(CurrentStepName);
        }
    }

    private static IEnumerable<TimeSeries> ProcessCore(MetricsProcessorConfig config, IEnumerable<string> metricLines)
    {
        var timeSeries = new List<TimeSeries>();

        // Read once, so that every sample without its own timestamp in this batch gets the same
        // time, in Unix milliseconds.
        var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        foreach (var metricLine in metricLines)
        {
            ILine line;
            
            // Only a comma directly before the closing brace is removed; for example, m{a="1",}
            // becomes m{a="1"}.
            try
            {
                //Metrics dump agent sometimes produces an extra ','. Need to delete it, otherwise the library won't parse this line
                line = Fennel.CSharp.Prometheus.ParseLine(metricLine.Replace(",}", "}"));
            }
            catch (Exception)
            {
                // A line that fails to parse is skipped rather than failing the whole batch.
                continue;
            }

            if (!line.IsMetric)
                continue;

            if (line is Metric m)
            {
                var ts = new TimeSeries();

                // Label order is metric name, the metric's own labels, target, job, then
                // configured labels. Duplicate names are not merged, so a configured label with
                // the same name as a metric label appears twice.
                ts.Labels.Add(new Label { Name = "__name__", Value = m.MetricName });
                ts.Labels.AddRange(m.Labels.Select(x => new Label { Name = x.Key, Value = x.Value }));

                if (!string.IsNullOrEmpty(config.Target))
                    ts.Labels.Add(new Label { Name = PluginConstants.MetricsRequestLabels.TargetLabelName, Value = config.Target });

                if (!string.IsNullOrEmpty(config.JobName))
                    ts.Labels.Add(new Label { Name = PluginConstants.MetricsRequestLabels.JobLabelName, Value = config.JobName });

                if (config.Labels != null)
                    ts.Labels.AddRange(config.Labels.Select(x => new Label { Name = x.Key, Value = x.Value }));

                var timestamp = now;

                // With TimestampsConfig on, a metric's own timestamp is used when present and
                // scrape time otherwise; with it off, scrape time is always used.
                if (config.TimestampsConfig)
                    timestamp = m.Timestamp.HasValue ? m.Timestamp.Value.ToUnixTimeMilliseconds() : now;

                // A metric without a value is sent as 0.
                ts.Samples.Add(new Sample { Timestamp = timestamp, Value = m.MetricValue ?? default });
                
                timeSeries.Add(ts);
            }
        }
            
        return timeSeries;
    }
}
