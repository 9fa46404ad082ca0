/*
 * Tells the plugin host the task's names and its strategy type, and registers the strategy with
 * the services it needs in the container. Registration also scans every loaded assembly for
 * Mapster mapping configuration, which the strategy and the steps rely on when they call Adapt.
 */
using System;
using Agent.Plugins.MetricsFromStaticTargets.Configuration;
using Agent.Plugins.MetricsFromStaticTargets.HttpServices;
using Agent.Plugins.MetricsFromStaticTargets.HttpServices.Implementation;
using Agent.Plugins.MetricsFromStaticTargets.Services;
using Agent.Plugins.MetricsFromStaticTargets.Services.Implementation;
using Mapster;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Monq.Plugins.Abstractions;
using Monq.Plugins.Abstractions.Models;

namespace Agent.Plugins.MetricsFromStaticTargets;

public class PluginTaskBootstrap : IPluginTaskBootstrap
{
    public PluginTask PluginTask => new(
        PluginConstants.PluginLongName,
        PluginConstants.PluginShortName,
        typeof(PluginTaskStrategy));

    public void RegisterServiceProvider(IServiceCollection services, IConfiguration configuration)
    {
        // Scans every loaded assembly for mapping registrations, so Adapt calls elsewhere follow
        // any custom rules found there, not only default name matching.
        TypeAdapterConfig.GlobalSettings.Scan(AppDomain.CurrentDomain.GetAssemblies());

        // The strategy is transient, while the steps are scoped, so within one scope they share a
        // single EventLogger instance.
        services.AddTransient<PluginTaskStrategy>();
        services.AddScoped<IConfigValidator, ConfigValidator>();
        services.AddScoped<IMetricsGetter, MetricsGetter>();
        services.AddScoped<IMetricsSender, MetricsSender>();
        services.AddScoped<IEventLogger, EventLogger>();
        services.AddScoped<IMetricsProcessor, MetricsProcessor>();
        // Binds Settings from the whole configuration root, not from a named section.
        services.Configure<Models.Settings>(configuration);
    }
}
