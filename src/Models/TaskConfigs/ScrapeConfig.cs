using System.ComponentModel.DataAnnotations;

using Agent.Plugins.MetricsFromStaticTargets.Extensions;
using Agent.Plugins.MetricsFromStaticTargets.ValidationAttributes;

namespace Agent.Plugins.MetricsFromStaticTargets.Models.TaskConfigs;

/// <summary>
///     Конфигурация получения и отправки метрик
/// </summary>
public class ScrapeConfig
{
    /// <summary>
    ///     Таймаут запроса метрик
    /// </summary>
    [TimeString]
    public string ScrapeTimeout { get; set; } = "10s";

    /// <summary>
    ///     Таймаут запроса метрик, в секундах
    /// </summary>
    public double ScrapeTimeoutSec => ScrapeTimeout.ToSeconds();

    /// <summary>
    ///     Брать метки времени из источника
    /// </summary>
    public bool TimestampsConfig { get; set; } = true;

    /// <summary>
    ///     Тип сервера
    /// </summary>
    public ServerProtocol Scheme { get; set; }

    /// <summary>
    ///     Конфигурация BasicAuth
    /// </summary>
    [ValidateObject]
    public BasicAuthConfig BasicAuth { get; set; }

    /// <summary>
    ///     Конфигурация Authorization
    /// </summary>
    [ValidateObject]
    public AuthorizationConfig Authorization { get; set; }

    /// <summary>
    ///     Следовать редиректам
    /// </summary>
    public bool FollowRedirects { get; set; }

    /// <summary>
    ///     Включить Http2
    /// </summary>
    public bool EnableHttp2 { get; set; }

    /// <summary>
    ///     Имя таски
    /// </summary>
    [Required]
    public string JobName { get; set; } = string.Empty;

    /// <summary>
    ///     URL по которому запрашивать метрики
    /// </summary>
    public string MetricsPath { get; set; } = "/metrics";

    /// <summary>
    ///     Конфигурации статических таргетов
    /// </summary>
    [Required]
    [ValidateObject]
    public List<StaticTargetConfig> StaticConfigs { get; set; } = new();
}
