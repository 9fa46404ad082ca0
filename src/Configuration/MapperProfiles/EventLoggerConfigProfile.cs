/*
 * Registers Mapster mappings from the getter, sender and processor configs to EventLoggerConfig.
 * Each service can then call Adapt to copy the same-named SyncUuid, StreamKey, UserspaceId and
 * SyncLogLevel into its logging settings.
 */
using Agent.Plugins.MetricsFromStaticTargets.Models.ServicesConfigs;

using Mapster;

namespace Agent.Plugins.MetricsFromStaticTargets.Configuration.MapperProfiles;

/// <summary>
///     Профиль маппинга для конфигурации EventLogger
/// </summary>
public class EventLoggerConfigProfile : IRegister
{
    /// <inheritdoc />
    public void Register(TypeAdapterConfig config)
    {
        config.NewConfig<MetricsGetterConfig, EventLoggerConfig>();
        config.NewConfig<MetricsSenderConfig, EventLoggerConfig>();
        config.NewConfig<MetricsProcessorConfig, EventLoggerConfig>();
    }
}
