/*
 * Registers a Mapster mapping that builds a MetricsGetterConfig from a TaskConfigFlatProjection.
 * It takes the task identity, log level and cancellation token from TaskConfig, the HTTP scrape
 * options from ScrapeConfig, and the request address from Target.
 */
using Agent.Plugins.MetricsFromStaticTargets.Models;
using Agent.Plugins.MetricsFromStaticTargets.Models.ServicesConfigs;
using Agent.Plugins.MetricsFromStaticTargets.Models.TaskConfigs;
using Mapster;

namespace Agent.Plugins.MetricsFromStaticTargets.Configuration.MapperProfiles;

public class MetricsGetterConfigProfile : IRegister
{
    public void Register(TypeAdapterConfig config)
    {
        // The destination names differ from the nested source paths, so each field is mapped
        // explicitly. For example, Timeout receives ScrapeTimeoutSec with no unit conversion, and
        // Uri receives Target.
        config.NewConfig<TaskConfigFlatProjection, MetricsGetterConfig>()
            .Map(dst => dst.StreamKey, src => src.TaskConfig.StreamKey)
            .Map(dst => dst.UserspaceId, src => src.TaskConfig.UserspaceId)
            .Map(dst => dst.SyncLogLevel, src => src.TaskConfig.SyncLogLevel)
            .Map(dst => dst.SyncUuid, src => src.TaskConfig.SyncUuid)
            .Map(dst => dst.CancellationToken, src => src.TaskConfig.CancellationToken)
            .Map(dst => dst.FollowRedirects, src => src.ScrapeConfig.FollowRedirects)
            .Map(dst => dst.Scheme, src => src.ScrapeConfig.Scheme)
            .Map(dst => dst.Timeout, src => src.ScrapeConfig.ScrapeTimeoutSec)
            .Map(dst => dst.EnableHttp2, src => src.ScrapeConfig.EnableHttp2)
            .Map(dst => dst.MetricsPath, src => src.ScrapeConfig.MetricsPath)
            .Map(dst => dst.BasicAuth, src => src.ScrapeConfig.BasicAuth)
            .Map(dst => dst.Authorization, src => src.ScrapeConfig.Authorization)
            .Map(dst => dst.Uri, src => src.Target);
    }
}
