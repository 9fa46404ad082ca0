/*
 * Registers a Mapster mapping that fills a MetricsProcessorConfig from a TaskConfigFlatProjection.
 * It takes the identity and logging fields from TaskConfig, the job name and timestamp settings
 * from ScrapeConfig, the Target, and the static labels from StaticConfig.
 */
using Agent.Plugins.MetricsFromStaticTargets.Models;
using Agent.Plugins.MetricsFromStaticTargets.Models.ServicesConfigs;
using Agent.Plugins.MetricsFromStaticTargets.Models.TaskConfigs;
using Mapster;

namespace Agent.Plugins.MetricsFromStaticTargets.Configuration.MapperProfiles;

internal class MetricsProcessorConfigProfile : IRegister
{
    public void Register(TypeAdapterConfig config)
    {
        // No cancellation token is mapped here, unlike the getter and sender mappings.
        config.NewConfig<TaskConfigFlatProjection, MetricsProcessorConfig>()
            .Map(dst => dst.StreamKey, src => src.TaskConfig.StreamKey)
            .Map(dst => dst.UserspaceId, src => src.TaskConfig.UserspaceId)
            .Map(dst => dst.SyncLogLevel, src => src.TaskConfig.SyncLogLevel)
            .Map(dst => dst.SyncUuid, src => src.TaskConfig.SyncUuid)
            .Map(dst => dst.JobName, src => src.ScrapeConfig.JobName)
            .Map(dst => dst.TimestampsConfig, src => src.ScrapeConfig.TimestampsConfig)
            .Map(dst => dst.Target, src => src.Target)
            .Map(dst => dst.Labels, src => src.StaticConfig.Labels);
    }
}
