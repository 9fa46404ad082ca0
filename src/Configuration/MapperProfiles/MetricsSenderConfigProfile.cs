/*
 * Registers a Mapster mapping that builds a MetricsSenderConfig from a TaskConfigFlatProjection.
 * It copies the task identity, log level and cancellation token, plus the remote write settings
 * from TaskConfig.RemoteWrite, and reads nothing from ScrapeConfig or Target.
 */
using Agent.Plugins.MetricsFromStaticTargets.Models;
using Agent.Plugins.MetricsFromStaticTargets.Models.ServicesConfigs;
using Agent.Plugins.MetricsFromStaticTargets.Models.TaskConfigs;
using Mapster;


namespace Agent.Plugins.MetricsFromStaticTargets.Configuration.MapperProfiles;

public class MetricsSenderConfigProfile : IRegister
{
    public void Register(TypeAdapterConfig config)
    {
        // RemoteTimeout, MinBackoff and MaxBackoff are filled from the fields ending in Sec with
        // no unit conversion configured here.
        config.NewConfig<TaskConfigFlatProjection, MetricsSenderConfig>()
            .Map(dst => dst.StreamKey, src => src.TaskConfig.StreamKey)
            .Map(dst => dst.UserspaceId, src => src.TaskConfig.UserspaceId)
            .Map(dst => dst.SyncLogLevel, src => src.TaskConfig.SyncLogLevel)
            .Map(dst => dst.SyncUuid, src => src.TaskConfig.SyncUuid)
            .Map(dst => dst.CancellationToken, src => src.TaskConfig.CancellationToken)
            .Map(dst => dst.Url, src => src.TaskConfig.RemoteWrite.Url)
            .Map(dst => dst.RemoteTimeout, src => src.TaskConfig.RemoteWrite.RemoteTimeoutSec)
            .Map(dst => dst.MinBackoff, src => src.TaskConfig.RemoteWrite.MinBackoffSec)
            .Map(dst => dst.MaxBackoff, src => src.TaskConfig.RemoteWrite.MaxBackoffSec)
            .Map(dst => dst.MaxSamplesPerSend, src => src.TaskConfig.RemoteWrite.MaxSamplesPerSend);
    }
}
