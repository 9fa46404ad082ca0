/*
 * Scrapes a TestServer target three times, each with different authorization settings, and checks
 * the returned lines and the Authorization header each request carried; a path that answers 404 is
 * then expected to fail the step.
 */
using Agent.Plugins.MetricsFromStaticTargets.HttpServices;
using Agent.Plugins.MetricsFromStaticTargets.Models;
using Agent.Plugins.MetricsFromStaticTargets.Models.ServicesConfigs;
using Agent.Plugins.MetricsFromStaticTargets.Models.TaskConfigs;

namespace Agent.Plugins.MetricsFromStaticTargets.Tests;

/// <summary>
/// Scraping one target.
/// </summary>
public class MetricsGetterTests
{
    [Fact]
    public async Task GetMetricsString_SendsTheCredentialsAndReturnsTheLines()
    {
        // Only "/metrics" returns content, two lines split by "\n"; any other path gets 404 with
        // an empty body.
        using var target = new TestServer(request => request.Path == "/metrics" ? (200, "a 1\nb 2") : (404, ""));
        // BaseUri points at the target, so the "$.baseUri/" placeholder in the first config is
        // expected to resolve to it.
        using var host = new PluginHost($"http://{target.Address}");
        var getter = host.Get<IMetricsGetter>();
        var passwordFile = Path.GetTempFileName();
        await File.WriteAllTextAsync(passwordFile, "secret\n");
        var credentialsFile = Path.GetTempFileName();
        // Both files end in a line break ("\n" and "\r\n"); the header assertions below expect
        // that break to be trimmed from the secret.
        await File.WriteAllTextAsync(credentialsFile, "file-token\r\n");

        var lines = await getter.GetMetricsString(Config("$.baseUri/", basicAuth: new BasicAuthConfig { UserName = "user", PasswordFile = passwordFile }));
        await getter.GetMetricsString(Config(target.Address, authorization: new AuthorizationConfig { Credentials = "token" }));
        await getter.GetMetricsString(Config(target.Address, authorization: new AuthorizationConfig { CredentialsFile = credentialsFile }));

        Assert.Equal(new[] { "a 1", "b 2" }, lines);
        // The Basic value is built from the user name and the password file's contents, the first
        // request's settings.
        Assert.Equal("Basic dXNlcjpzZWNyZXQ=", target.Received[0].Headers["Authorization"]);
        Assert.Equal("Bearer token", target.Received[1].Headers["Authorization"]);
        Assert.Equal("Bearer file-token", target.Received[2].Headers["Authorization"]);
        var missing = Config(target.Address);
        // Only the path changes, so the TestServer's 404 is what is expected to raise
        // StepFailedException.
        missing.MetricsPath = "/missing";
        await Assert.ThrowsAsync<StepFailedException>(() => getter.GetMetricsString(missing));
    }

    private static MetricsGetterConfig Config(string uri, BasicAuthConfig basicAuth = null, AuthorizationConfig authorization = null) => new()
    {
        Uri = uri,
        Scheme = ServerProtocol.Http,
        MetricsPath = "/metrics",
        Timeout = 10,
        BasicAuth = basicAuth,
        Authorization = authorization
    };
}
