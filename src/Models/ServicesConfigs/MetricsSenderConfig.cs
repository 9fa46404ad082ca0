using Microsoft.Extensions.Logging;

namespace Agent.Plugins.MetricsFromStaticTargets.Models.ServicesConfigs;

/// <summary>
///     Конфигурация сервиса MetricsSender
/// </summary>
public class MetricsSenderConfig
{
    /// <summary>
    ///     Идентификатор запуска синхронизации
    /// </summary>
    public Guid SyncUuid { get; set; }

    /// <summary>
    ///     Url сервера для отправки
    /// </summary>
    public string Url { get; set; }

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
    ///     Токен отмены операций
    /// </summary>
    public CancellationToken CancellationToken { get; set; }

    /// <summary>
    ///     Таймаут последней попытки отправки метрик, сек
    /// </summary>
    public double RemoteTimeout { get; set; }

    /// <summary>
    ///     Минимальный интервал, при ошибке, перед новой попыткой отправки метрик, сек
    /// </summary>
    public double MinBackoff { get; set; }

    /// <summary>
    ///     Максимальный интервал, при ошибке, перед новой попыткой отправки метрик, сек
    /// </summary>
    public double MaxBackoff { get; set; }

    /// <summary>
    ///     Максимальное количество метрик для единоразовой отправки
    /// </summary>
    public int MaxSamplesPerSend { get; set; } = 2000;
}
