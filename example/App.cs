using Dravotra.Abstractions.Extents;
using Dravotra.Communs.Front;
using Dravotra.Utilisateurs.Abstractions.IServices;
using Dravotra.Utilisateurs.Front.Services;
using Humbaba.Authorization.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Stubs.Server;

namespace Example;

public static class App
{
    /// <summary>
    /// Wires the front services the way the Blazor app does, against the server at that base URI.
    /// </summary>
    public static ServiceProvider Wire(Uri serverBaseUri)
    {
        // A static setting, so every provider wired in this process shares it and the last call
        // wins.
        DravotraUtilisateursConfig.ServerBaseUri = serverBaseUri.AbsoluteUri;
        // AddFrontServices adds the marked classes of SessionService's assembly as themselves
        // only; services used through an interface are added by hand below.
        return new ServiceCollection()
            .AddSingleton(new HttpClient())
            .AddSingleton<NavigationManager>(new StubNavigationManager(serverBaseUri))
            .AddFrontServices(typeof(SessionService).Assembly)
            .AddScoped<ILoginService, LoginService>()
            .AddScoped<IAgenceService, AgenceService>()
            .AddScoped<IAnnuaireService, AnnuaireService>()
            .AddScoped<IAuthenticatorService, AuthenticatorService>()
            .AddScoped<IGestionRoleDravotraService, GestionRoleDravotraService>()
            .AddScoped<IHumbabaAuthorizationService, AuthorizationService>()
            .BuildServiceProvider();
    }
}
