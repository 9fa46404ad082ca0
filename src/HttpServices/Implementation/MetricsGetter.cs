/*
 * Scrapes one target over HTTP and returns the response body split into lines. GetMetricsString
 * logs a begin event and then builds a fresh handler and client from the config: base address,
 * headers, timeout, auth and HTTP version. It fetches MetricsPath and logs completion with the
 * line count. Any failure, including a non-success status and cancellation, is logged as an
 * exception event and rethrown as a StepFailedException for this step.
 */
using System.Net;
using System.Net.Http.Headers;

using Agent.Plugins.MetricsFromStaticTargets.Configuration;
using Agent.Plugins.MetricsFromStaticTargets.Models;
using Agent.Plugins.MetricsFromStaticTargets.Models.ServicesConfigs;
using Agent.Plugins.MetricsFromStaticTargets.Models.TaskConfigs;
using Agent.Plugins.MetricsFromStaticTargets.Services;

using Mapster;

using Microsoft.Extensions.Options;

namespace Agent.Plugins.MetricsFromStaticTargets.HttpServices.Implementation;

/// <summary>
///     Реализация получения метрик
/// </summary>
public class MetricsGetter : IMetricsGetter
{
    /// <summary>
    ///     Наименование текущего шага
    /// </summary>
    private const StepName CurrentStepName = StepName.GetMetrics;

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
    /// <param name="eventLogger"></param>
    /// <param name="settings"></param>
    public MetricsGetter(IEventLogger eventLogger, IOptions<Settings> settings)
    {
        _eventLogger = eventLogger;
        _settings = settings;
    }

    /// <inheritdoc />
    public async Task<IEnumerable<string>> GetMetricsString(MetricsGetterConfig config)
    {
        // Taken before any work, so the completion event receives the start time of the whole
        // step.
        var stepBeginAt = DateTime.Now;
        var logConfig = config.Adapt<EventLoggerConfig>();

        try
        {
            await _eventLogger.SendLog(logConfig, LogEventGenerator.GetStepBeginEvent(logConfig, CurrentStepName));

            // AllowAutoRedirect follows FollowRedirects. A new handler and client pair is made on
            // each scrape and disposed when the call ends.
            using var handler = ConfigureHttpClientHandler(config.FollowRedirects);
            using var client = new HttpClient(handler);
            ConfigureClient(client, config);
            // MetricsPath is resolved against BaseAddress, so a rooted path such as "/metrics"
            // replaces any path already in the base address.
            using var response = await client.GetAsync(config.MetricsPath, config.CancellationToken);
            response.EnsureSuccessStatusCode();

            var responseString = await response.Content.ReadAsStringAsync(config.CancellationToken);

            // The body is split on '\n' only, so a '\r' from CRLF bodies stays on each line. A
            // trailing newline adds an empty entry: "a\nb\n" gives three entries, and linesCount
            // is 3.
            var metricsStringList = responseString.Split('\n');

            var successEvent = LogEventGenerator.GetStepCompleteEvent(logConfig, CurrentStepName, stepBeginAt);
            successEvent.Messages.Add("linesCount", metricsStringList.Length);

            await _eventLogger.SendLog(logConfig, successEvent);

            return metricsStringList;
        }
        catch (Exception e)
        {
            await _eventLogger.SendLog(logConfig, LogEventGenerator.GetStepExceptionEvent(logConfig, CurrentStepName, e));
            // The original exception reaches the log only. Callers get a StepFailedException that
            // names this step.
            throw new StepFailedException(CurrentStepName);
        }
    }

    private static HttpClientHandler ConfigureHttpClientHandler(bool allowAutoRedirect)
    {
        return new HttpClientHandler
        {
            AllowAutoRedirect = allowAutoRedirect
        };
    }
        

    private void ConfigureClient(HttpClient client, MetricsGetterConfig config)
    {
        // The placeholder is replaced as plain text with the configured BaseUri. A Uri without it,
        // such as "host:9100", is kept as is.
        var baseAddress = config.Uri.Replace(PluginConstants.BaseUriPlaceholder, _settings.Value.BaseUri);

        // BaseUri carries its own scheme; a plain host:port target takes the configured one.
        client.BaseAddress = new Uri(baseAddress.Contains("://") ? baseAddress : $"{config.Scheme}://{baseAddress}");
        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("text/plain"));
        client.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/json");
        // HttpClient rejects a zero or negative timeout, so Timeout must be positive. For example,
        // a ScrapeTimeout of "10s" arrives here as 10.
        client.Timeout = TimeSpan.FromSeconds(config.Timeout);

        if (config.Authorization != null)
        {
            AddAuthorization(client, config.Authorization);
        }
            
        // When both are set, BasicAuth runs second and its header replaces the one from
        // Authorization.
        if (config.BasicAuth != null)
        {
            AddBasicAuth(client, config.BasicAuth);
        }

        if (config.EnableHttp2)
        {
            // The request version is raised only when this flag is set; otherwise the client
            // default is kept.
            client.DefaultRequestVersion = HttpVersion.Version20;
        }
    }
        
    /// <summary>
    /// Builds a header of the form "&lt;Type&gt; &lt;credentials&gt;", e.g. Type "Bearer" with
    /// credentials "abc" gives "Bearer abc".
    /// </summary>
    private static void AddAuthorization(HttpClient client, AuthorizationConfig config)
    {
        var credentials = config.Credentials;

        // A non-blank credentials file takes precedence over inline credentials. The file's trailing
        // line break is not part of the credentials.
        if (!string.IsNullOrWhiteSpace(config.CredentialsFile))
        {
            credentials = File.ReadAllText(config.CredentialsFile).TrimEnd('\r', '\n');
        }

        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
            scheme: config.Type,
            parameter: credentials
        );
    }
        
    private static void AddBasicAuth(HttpClient client, BasicAuthConfig config)
    {
        var password = config.Password;

        // A non-blank password file overrides the inline password; its trailing line break is not
        // part of the password.
        if (!string.IsNullOrWhiteSpace(config.PasswordFile))
        {
            password = File.ReadAllText(config.PasswordFile).TrimEnd('\r', '\n');
        }

        // Example: user "u" and password "p" become "u:p", which is encoded as UTF-8 and then
        // Base64, giving "Basic dTpw".
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
            scheme: "Basic",
            parameter: Convert.ToBase64String(
                System.Text.Encoding.UTF8.GetBytes(
                    s: $"{config.UserName}:{password}"
                )
            )
        );
    }
}
