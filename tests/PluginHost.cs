using System.Text.Json;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

// Mapster's global settings are scanned again by every host, so tests don't run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Agent.Plugins.MetricsFromStaticTargets.Tests;

/// <summary>
/// Joins the services as the agent does: the plug-in's own registrations, logging (captured here)
/// and the HTTP client factory.
/// </summary>
internal sealed class PluginHost : IDisposable
{
    private readonly List<string> _logged = new();
    private readonly ServiceProvider _provider;

    public PluginHost(string baseUri = "http://localhost")
    {
        var configuration = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string> { ["BaseUri"] = baseUri })
            .Build();
        var services = new ServiceCollection()
            .AddLogging(logging => logging.AddProvider(new CapturingLoggerProvider(_logged)))
            .AddHttpClient();

        new PluginTaskBootstrap().RegisterServiceProvider(services, configuration);
        _provider = services.BuildServiceProvider();
    }

    /// <summary>
    /// The JSON events written so far.
    /// </summary>
    public List<JsonElement> Events
    {
        get
        {
            lock (_logged)
                return _logged.Where(line => line.StartsWith('{')).Select(line => JsonDocument.Parse(line).RootElement).ToList();
        }
    }

    public T Get<T>() => _provider.GetRequiredService<T>();

    public void Dispose() => _provider.Dispose();

    private sealed class CapturingLoggerProvider(List<string> logged) : ILoggerProvider, ILogger
    {
        public ILogger CreateLogger(string categoryName) => this;

        public IDisposable BeginScope<TState>(TState state) => null;

        public bool IsEnabled(LogLevel logLevel) => true;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            lock (logged)
                logged.Add(formatter(state, exception));
        }

        public void Dispose()
        {
        }
    }
}
