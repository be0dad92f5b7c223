/*
 * Client-side proxy for multi-factor authentication. Each call becomes an HTTP request to the
 * Server/Authenticator path under the app's base URI, and the reply is read as JSON. Each public
 * method builds its own request through RequestBuilder and sends it on the injected HttpClient, so
 * calls share no state beyond the two injected services. Enabling MFA and reading its info serve
 * only the connected user, while disabling names its user explicitly.
 */
using Dravotra.Utilisateurs.Abstractions.IServices;
using Dravotra.Utilisateurs.Models.Dto;
using Dravotra.Utilisateurs.Models.Dto.Login;
using Hydra.Http;
using Hydra.Http.Body;
using Hydra.Http.Extents;
using Hydra.Uri.Extents;
using Microsoft.AspNetCore.Components;
using System.Net.Http;

namespace Dravotra.Utilisateurs.Front.Services;

public class AuthenticatorService : IAuthenticatorService
{
    private NavigationManager _navigationManager;
    private HttpClient _httpClient;

    public AuthenticatorService(NavigationManager navigationManager, HttpClient httpClient)
    {
        _navigationManager = navigationManager;
        _httpClient = httpClient;
    }

    /// <summary>
    /// The identifier is sent as a URL parameter on a GET to DisableFor, not in a request body.
    /// </summary>
    public async Task<Result> DisableMFA(string identifiant)
    {
        var args = new Dictionary<string, object>()
        {
            ["identifiant"] = identifiant
        };

        var uri = GetBasePathController().Combine("DisableFor");
        var req = RequestBuilder.Create()
            .SetUrl(uri)
            .SetUrlParameters(args)
            .SetMethod(HttpMethod.Get);
        var response = await _httpClient.SendAsync(req.Build());
        return await response.ReadJsonContent<Result>();

    }

    /// <summary>
    /// A null, empty or whitespace identifier is accepted; any other value throws
    /// NotSupportedException before a request is made, since the request carries no identifier.
    /// </summary>
    public async Task<Result> EnableMFA(string code, string? identifiant = null)
    {
        if (!string.IsNullOrWhiteSpace(identifiant))
        {
            throw new NotSupportedException("On ne peut activé le MFA que pour l'utilisateur connecté");
        }
        var uri = GetBasePathController().Combine("EnableMFA");
        // The MFA code alone is the JSON body of the POST.
        IBody body = new JsonBody()
        {
            Data = code
        };
        var req = RequestBuilder.Create()
            .SetUrl(uri)
            .SetMethod(HttpMethod.Post)
            .SetBody(body);
        var response = await _httpClient.SendAsync(req.Build());
        return await response.ReadJsonContent<Result>();
    }

    /// <summary>
    /// Same connected-user-only rule as EnableMFA, followed by a bare GET whose JSON reply is read
    /// as the AuthenticatorInfo.
    /// </summary>
    public async Task<AuthenticatorInfo> GetAuthenticatorInfos(string? identifiant = null)
    {
        if (!string.IsNullOrWhiteSpace(identifiant))
        {
            throw new NotSupportedException("On ne peut récupérer les informations de l'utilisateur connecté");
        }
        var uri = GetBasePathController().Combine("GetAuthenticatorInfos");
        var req = RequestBuilder.Create()
            .SetUrl(uri)
            .SetMethod(HttpMethod.Get);
        var response = await _httpClient.SendAsync(req.Build());
        return await response.ReadJsonContent<AuthenticatorInfo>();
    }

    /// <summary>
    /// The base URI is read from NavigationManager on every call and combined with the Server and
    /// Authenticator segments.
    /// </summary>
    private Uri GetBasePathController()
       => new Uri(_navigationManager.BaseUri).Combine("Server", "Authenticator");
}
