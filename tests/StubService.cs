// Starts the stub service on a free loopback port and points the app's API_URL at it. The app's
// state is static, so every test that uses it is in this one collection and none runs in parallel.
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;

namespace _2020Election.Tests;

public sealed class StubService : IAsyncLifetime
{
    readonly WebApplication api = Own();

    /// <summary>A service of a test's own on a free loopback port, which the test may stop while the app runs.</summary>
    public static WebApplication Own() => StubApi.Build(["--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default", "Warning"]);

    public string Url { get; private set; } = "";

    /// <summary>An address on a loopback port that nothing listens on.</summary>
    public static string NothingListens()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        string nothing = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
        listener.Stop();
        return nothing;
    }

    public async Task InitializeAsync()
    {
        await api.StartAsync();
        Url = api.Urls.First() + "/";
        Environment.SetEnvironmentVariable("API_URL", Url);
    }

    public Task DisposeAsync() => api.StopAsync();
}

[CollectionDefinition("app")]
public sealed class AppCollection : ICollectionFixture<StubService>;
