/*
 * Client-side proxy for sign-in, session, token and password requests, sent to the Server/Login
 * path under the app's base URI through the injected HttpClient. Each method builds one request
 * with RequestBuilder. Parameterless actions and the email lookup use GET, while credentials and
 * tokens travel in a JSON POST body, and most replies are read back as JSON. Methods that take an
 * optional identifier serve only the connected user and throw for any non-blank value. Logout
 * alone has a follow-up step, closing hub connections when a hub service has been assigned.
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
using System.Security.Claims;

namespace Dravotra.Utilisateurs.Front.Services;

public class LoginService : ILoginService
{
    private NavigationManager _navigationManager;
    private HttpClient _httpClient;

    /// <summary>
    /// Set from outside rather than through the constructor; while it is null, Logout skips
    /// disconnecting hubs.
    /// </summary>
    public IHubConnexionService HubConnexionService { get; set; }

    public LoginService(NavigationManager navigationManager, HttpClient httpClient)
    {
        _navigationManager = navigationManager;
        _httpClient = httpClient;
    }

    /// <summary>
    /// The principal is ignored; the connected user is read from the server exactly as in
    /// GetConnectedUserInfo.
    /// </summary>
    public Task<ConnectedUserInfo> GetConnectedUserInfoByClaim(ClaimsPrincipal? claimsPrincipal = null)
    {
        return GetConnectedUserInfo();
    }

    /// <summary>
    /// A null, empty or whitespace identifier proceeds; any other value throws
    /// NotSupportedException before a request is sent.
    /// </summary>
    public async Task<ConnectedUserInfo> GetConnectedUserInfo(string? identifiant = null)
    {
        if (!string.IsNullOrWhiteSpace(identifiant))
        {
            throw new NotSupportedException("On ne peut récupérer les informations de l'utilisateur connecté");
        }
        var uri = GetBasePathController().Combine("GetConnectedUserInfo");
        var req = RequestBuilder.Create()
            .SetUrl(uri)
            .SetMethod(HttpMethod.Get);
        var response = await _httpClient.SendAsync(req.Build());
        return await response.ReadJsonContent<ConnectedUserInfo>();
    }

    /// <summary>
    /// The token travels in the POST body rather than in the URL.
    /// </summary>
    public async Task<ConnectedUserInfo> GetConnectedUserInfoByToken(string token)
    {
        var uri = GetBasePathController().Combine("GetConnectedUserInfoByToken");
        IBody body = new JsonBody()
        {
            Data = token
        };
        var req = RequestBuilder.Create()
            .SetUrl(uri)
            .SetMethod(HttpMethod.Post)
            .SetBody(body);
        var response = await _httpClient.SendAsync(req.Build());
        return await response.ReadJsonContent<ConnectedUserInfo>();
    }

    /// <summary>
    /// Throws for any non-blank identifier before a request; otherwise it asks for a token with a
    /// bare GET.
    /// </summary>
    public async Task<TokenResult> GenerateToken(string? identifiant = null)
    {
        if (!string.IsNullOrWhiteSpace(identifiant))
        {
            throw new NotSupportedException("On ne peut générer un token que pour l'utilisateur connecté");
        }
        var uri = GetBasePathController().Combine("GenerateToken");
        var req = RequestBuilder.Create()
            .SetUrl(uri)
            .SetMethod(HttpMethod.Get);
        var response = await _httpClient.SendAsync(req.Build());
        return await response.ReadJsonContent<TokenResult>();
    }

    public async Task<Result> RevokeUserTokens(string token)
    {
        var uri = GetBasePathController().Combine("RevokeUserTokens");
        IBody body = new JsonBody()
        {
            Data = token
        };
        var req = RequestBuilder.Create()
            .SetUrl(uri)
            .SetMethod(HttpMethod.Post)
            .SetBody(body);
        var response = await _httpClient.SendAsync(req.Build());
        return await response.ReadJsonContent<Result>();
    }

    /// <summary>
    /// Only identifiant, password and mfaCode are serialised, with those names as property names;
    /// isPersistent and rememberClient are not sent.
    /// </summary>
    public async Task<LoginResult> Login(string identifiant, string password, string mfaCode, bool isPersistent = false, bool rememberClient = false)
    {
        var uri = GetBasePathController().Combine("Login");
        IBody body = new JsonBody()
        {
            Data = new
            {
                identifiant, password, mfaCode
            }
        };
        var req = RequestBuilder.Create()
            .SetUrl(uri)
            .SetMethod(HttpMethod.Post)
            .SetBody(body);
        var response = await _httpClient.SendAsync(req.Build());
        return await response.ReadJsonContent<LoginResult>();
    }

    /// <summary>
    /// The server request is sent and awaited before the hubs are disconnected, and its response is
    /// not inspected.
    /// </summary>
    public async Task Logout()
    {
        var uri = GetBasePathController().Combine("Logout");
        var req = RequestBuilder.Create()
            .SetUrl(uri)
            .SetMethod(HttpMethod.Get);
        await _httpClient.SendAsync(req.Build());

        if (HubConnexionService is not null)
        {
            await HubConnexionService.DisconnectHubs();
        }
    }

    /// <summary>
    /// The email is sent as a URL parameter on a GET and the reply is discarded, so callers learn
    /// nothing of the outcome.
    /// </summary>
    public async Task RequestPassword(string email)
    {
        var args = new Dictionary<string, object>()
        {
            ["email"] = email
        };

        var uri = GetBasePathController().Combine("RequestPassword");
        var req = RequestBuilder.Create()
            .SetUrl(uri)
            .SetUrlParameters(args)
            .SetMethod(HttpMethod.Get);
        await _httpClient.SendAsync(req.Build());
    }

    /// <summary>
    /// Bundles the identifier, new password and reset token into one JSON object posted to
    /// ResetPassword.
    /// </summary>
    public async Task<Result> ResetPassword(string identifiant, string password, string token)
    {
        var uri = GetBasePathController().Combine("ResetPassword");
        IBody body = new JsonBody()
        {
            Data = new
            {
                identifiant, password, token
            }
        };
        var req = RequestBuilder.Create()
            .SetUrl(uri)
            .SetMethod(HttpMethod.Post)
            .SetBody(body);
        var response = await _httpClient.SendAsync(req.Build());
        return await response.ReadJsonContent<Result>();
    }

    /// <summary>
    /// The path is the app base URI combined with Server and Login, recomputed on every call.
    /// </summary>
    private Uri GetBasePathController()
        => new Uri(_navigationManager.BaseUri).Combine("Server", "Login");
}
