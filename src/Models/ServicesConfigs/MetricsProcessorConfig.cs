using Microsoft.Extensions.Logging;

namespace Agent.Plugins.MetricsFromStaticTargets.Models.ServicesConfigs;

/// <summary>
///     Конфигурация сервиса MetricsProcessor
/// </summary>
public class MetricsProcessorConfig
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
    public LogLevel SyncLogLevel { get; set; }

    /// <summary>
    ///     Имя таски
    /// </summary>
    public string JobName { get; set; }
    
    /// <summary>
    /// Таргет
    /// </summary>
    public string Target { get; set; }
    
    /// <summary>
    /// Брать метки времени из источника
    /// </summary>
    public bool TimestampsConfig { get; set; }
    
    /// <summary>
    /// Метки, для метрик, возвращаемых таргетом
    /// </summary>
    public Dictionary<string, string> Labels { get; set; } = new();
}
