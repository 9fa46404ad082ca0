using Microsoft.Extensions.Logging;

namespace Agent.Plugins.MetricsFromStaticTargets.Models.ServicesConfigs;

/// <summary>
///     Конфигурация сервиса EventLogger
/// </summary>
public class EventLoggerConfig
{
    /// <summary>
    ///     Идентификатор запуска синхронизации
    /// </summary>
    public Guid SyncUuid { get; set; }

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
    public LogLevel SyncLogLevel { get; set; } = LogLevel.Error;
}
