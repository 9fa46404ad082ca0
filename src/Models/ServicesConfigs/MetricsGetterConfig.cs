using Agent.Plugins.MetricsFromStaticTargets.Models.TaskConfigs;

using Microsoft.Extensions.Logging;

namespace Agent.Plugins.MetricsFromStaticTargets.Models.ServicesConfigs;

/// <summary>
///     Конфигурация сервиса MetricsGetter
/// </summary>
public class MetricsGetterConfig
{
    /// <summary>
    ///     Уник ключ
    /// </summary>
    public string StreamKey { get; set; }

    /// <summary>
    ///     Идентификатор информационного пространства
    /// </summary>
    public long UserspaceId { get; set; }

    /// <summary>
    ///     Уровень логгирования из Sync в Wardly
    /// </summary>
    public LogLevel SyncLogLevel { get; set; }

    /// <summary>
    ///     Следовать редиректам
    /// </summary>
    public bool FollowRedirects { get; set; }

    /// <summary>
    ///     Тип сервера
    /// </summary>
    public ServerProtocol Scheme { get; set; }

    /// <summary>
    ///     Конфигурация BasicAuth
    /// </summary>
    public BasicAuthConfig BasicAuth { get; set; }

    /// <summary>
    ///     Конфигурация Authorization
    /// </summary>
    public AuthorizationConfig Authorization { get; set; }

    /// <summary>
    ///     Ссылка до сервера
    /// </summary>
    public string Uri { get; set; }

    /// <summary>
    ///     Таймаут запроса метрик
    /// </summary>
    public double Timeout { get; set; }

    /// <summary>
    ///     Включить Http2
    /// </summary>
    public bool EnableHttp2 { get; set; }

    /// <summary>
    ///     URL по которому запрашивать метрики
    /// </summary>
    public string MetricsPath { get; set; }

    /// <summary>
    ///     Токен отмены операций
    /// </summary>
    public CancellationToken CancellationToken { get; set; }

    /// <summary>
    ///     Идентификатор запуска синхронизации
    /// </summary>
    public Guid SyncUuid { get; set; }
}
