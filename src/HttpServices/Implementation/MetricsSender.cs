/*
 * Pushes time series to a remote-write endpoint in batches of at most MaxSamplesPerSend, each sent
 * as a Snappy-compressed protobuf WriteRequest. PushMetrics logs a begin event, resolves the URL
 * and adds the userspace and stream key headers to a factory client. It then loops: a failed batch
 * is retried after a doubling delay capped at MaxBackoff. The loop ends when every batch succeeds
 * or when RemoteTimeout seconds have passed since the step began. On that timeout it logs a failed
 * event with counts and the last error. Other errors are logged and turned into
 * StepFailedException.
 */
using System.Net.Http.Headers;

using Agent.Plugins.MetricsFromStaticTargets.Configuration;
using Agent.Plugins.MetricsFromStaticTargets.Models;
using Agent.Plugins.MetricsFromStaticTargets.Models.ServicesConfigs;
using Agent.Plugins.MetricsFromStaticTargets.Services;

using Google.Protobuf;

using IronSnappy;

using Mapster;

using Microsoft.Extensions.Options;

using PrometheusGrpc;

namespace Agent.Plugins.MetricsFromStaticTargets.HttpServices.Implementation;

/// <summary>
///     Реализация отправки метрик
/// </summary>
public class MetricsSender : IMetricsSender
{
    /// <summary>
    ///     Наименование текущего шага
    /// </summary>
    private const StepName CurrentStepName = StepName.SendMetrics;
        
    /// <summary>
    ///     Content type для отправки метрик
    /// </summary>
    private const string ProtobufContentType = "application/x-protobuf";

    /// <summary>
    ///     Фабрика создания HTTP-клиентов для запросов
    /// </summary>
    private readonly IHttpClientFactory _httpClientFactory;

    /// <summary>
    ///     Сервис логирования событий
    /// </summary>
    private readonly IEventLogger _eventLogger;

    /// <summary>
    ///     Конфигурация приложения
    /// </summary>
    private readonly IOptions<Settings> _settings;

    /// <summary>
    ///     ctor
    /// </summary>
    /// <param name="httpClientFactory"></param>
    /// <param name="eventLogger"></param>
    /// <param name="settings"></param>
    public MetricsSender(IHttpClientFactory httpClientFactory, IEventLogger eventLogger, IOptions<Settings> settings)
    {
        _httpClientFactory = httpClientFactory;
        _eventLogger = eventLogger;
        _settings = settings;
    }

    /// <inheritdoc />
    public async Task PushMetrics(MetricsSenderConfig config, IEnumerable<TimeSeries> metrics)
    {
        var stepBeginAt = DateTime.Now;
        var logConfig = config.Adapt<EventLoggerConfig>();

        var sentCount = 0;

        try
        {
            await _eventLogger.SendLog(logConfig, LogEventGenerator.GetStepBeginEvent(logConfig, CurrentStepName));

            // With MinBackoff 0.03 and MaxBackoff 5 the delays are 0.03, 0.06, 0.12, and so on up
            // to 3.84, then 5 for each later failure. The value is not reset after a successful
            // batch.
            double backoff = config.MinBackoff;

            Exception? lastException = null;
            var uri = GetUri(config);

            using var client = _httpClientFactory.CreateClient();
            client.DefaultRequestHeaders.TryAddWithoutValidation(PluginConstants.UserspaceHeader, config.UserspaceId.ToString());
            client.DefaultRequestHeaders.TryAddWithoutValidation(PluginConstants.StreamKeyHeader, config.StreamKey);

            // A chain of Skip calls over the input, so Any, Take and Count enumerate metrics again
            // each time, and the input must yield the same items on every pass.
            var restMetrics = metrics;
            while (restMetrics.Any())
            {
                // Checked before each attempt, including the first, and only between attempts. The
                // limit covers the whole step, not a single request.
                if ((DateTime.Now - stepBeginAt).TotalSeconds > config.RemoteTimeout)
                {
                    var failEvent = LogEventGenerator.GetStepFailedEvent(logConfig, CurrentStepName);
                    failEvent.Messages.Add("totalMetricsCount", metrics.Count());
                    failEvent.Messages.Add("metricsSentCount", sentCount);
                    await _eventLogger.SendLog(logConfig, failEvent);
                    if (lastException != null)
                    {
                        await _eventLogger.SendLog(logConfig, LogEventGenerator.GetStepExceptionEvent(logConfig, CurrentStepName, lastException));
                    }
                    
                    // The catch below rethrows StepFailedException unchanged, so this failure is
                    // not logged a second time.
                    throw new StepFailedException(CurrentStepName);
                }
                
                try
                {
                    var request = new WriteRequest();
                    // Example: 4500 series with MaxSamplesPerSend 2000 are sent as batches of
                    // 2000, 2000 and 500.
                    request.Timeseries.AddRange(restMetrics.Take(config.MaxSamplesPerSend));
                    await SendRequest(config, uri, client, request);
                    // Counted only after a successful POST, so a retried batch is sent whole again
                    // but counted once.
                    sentCount += request.Timeseries.Count;
                    restMetrics = restMetrics.Skip(config.MaxSamplesPerSend);
                }
                catch (Exception exception) when (!config.CancellationToken.IsCancellationRequested)
                {
                    // A cancelled token is not retried: it ends the step, during a send or a delay.
                    await Task.Delay(TimeSpan.FromSeconds(backoff), config.CancellationToken);
                    // The delay runs before the doubling, so the first wait is exactly MinBackoff.
                    backoff = Math.Min(backoff * 2, config.MaxBackoff);
                    lastException = exception;
                }
            }

            var successEvent = LogEventGenerator.GetStepCompleteEvent(logConfig, CurrentStepName, stepBeginAt);
            // On success, every item has been sent, so metricsSentCount equals totalMetricsCount.
            successEvent.Messages.Add("totalMetricsCount", metrics.Count());
            successEvent.Messages.Add("metricsSentCount", sentCount);
            await _eventLogger.SendLog(logConfig, successEvent);
        }
        catch (StepFailedException)
        {
            throw;
        }
        catch (Exception e)
        {
            // Reached for errors outside the retry loop: a bad URL in GetUri, a failing log call,
            // or cancellation seen during a send or a delay.
            await _eventLogger.SendLog(logConfig, LogEventGenerator.GetStepExceptionEvent(logConfig, CurrentStepName, e));
            throw new StepFailedException(CurrentStepName);
        }
    }

    private static async Task SendRequest(MetricsSenderConfig config, Uri uri, HttpClient client, WriteRequest request)
    {
        // The protobuf bytes are Snappy-compressed. The body carries only the protobuf content
        // type set below.
        var data = Snappy.Encode(request.ToByteArray());
        using var content = new ByteArrayContent(data);

        content.Headers.ContentType = new MediaTypeHeaderValue(ProtobufContentType);
        using var response = await client.PostAsync(uri, content, config.CancellationToken);
        response.EnsureSuccessStatusCode();
    }

    private Uri GetUri(MetricsSenderConfig config)
    {
        if (config.Url.Contains(PluginConstants.BaseUriPlaceholder))
        {
            var baseUri = new Uri(_settings.Value.BaseUri);
            var uriPath = config.Url.Split(PluginConstants.BaseUriPlaceholder).Last();
            return new Uri(baseUri, uriPath);
        }

        return new Uri(config.Url);
    }
}
