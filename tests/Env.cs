global using Dravotra.Utilisateurs.Abstractions.IServices;
global using Xunit;
using Example;
using Microsoft.Extensions.DependencyInjection;
using Stubs.Server;

// The setting DravotraUtilisateursConfig.ServerBaseUri is process-wide: one server at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests;

/// <summary>
/// A fresh server stand-in, and the front services wired to it as the example wires them, signed in as the
/// seeded admin unless asked otherwise.
/// </summary>
public sealed class Env : IAsyncDisposable
{
    public const string Admin = "admin@example.org";

    public required StubServer Server { get; init; }
    private ServiceProvider Provider { get; init; } = null!;
    private IServiceScope Scope { get; init; } = null!;

    public T Get<T>() where T : notnull => Scope.ServiceProvider.GetRequiredService<T>();

    public static async Task<Env> Start(bool signIn = true)
    {
        var server = await StubServer.StartAsync();
        var provider = App.Wire(server.BaseUri);
        var env = new Env { Server = server, Provider = provider, Scope = provider.CreateScope() };
        if (signIn)
        {
            Assert.True((await env.Get<ILoginService>().Login(Admin, "admin", "")).Succeeded);
        }
        return env;
    }

    public async ValueTask DisposeAsync()
    {
        Scope.Dispose();
        await Provider.DisposeAsync();
        await Server.DisposeAsync();
    }
}
