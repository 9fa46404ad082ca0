// Example host: does the agent's part and no more. It builds the configuration from the command line,
// gives the plug-in the services the agent provides (console logging, the HTTP client factory), lets
// PluginTaskBootstrap register its own, and runs the task with the variables of a JSON file.
// Usage: dotnet run --project example -- VARIABLES.json [--BaseUri=http://127.0.0.1:9090]
using Agent.Plugins.MetricsFromStaticTargets;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Monq.Plugins.Abstractions;
using Newtonsoft.Json;

var configuration = new ConfigurationBuilder().AddCommandLine(args[1..]).Build();
var services = new ServiceCollection()
    .AddLogging(logging => logging.AddConsole())
    .AddHttpClient();

var bootstrap = new PluginTaskBootstrap();
bootstrap.RegisterServiceProvider(services, configuration);

using var provider = services.BuildServiceProvider();
using var scope = provider.CreateScope();
var strategy = (IPluginTaskStrategy)scope.ServiceProvider.GetRequiredService(bootstrap.PluginTask.StrategyType);

using var cancellation = new CancellationTokenSource();
Console.CancelKeyPress += (_, eventArgs) =>
{
    eventArgs.Cancel = true;
    cancellation.Cancel();
};

var variables = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(args[0]));
await strategy.Run(variables, Array.Empty<string>(), cancellation.Token);
