/*
 * Each supported method builds a RequestBuilder request against a path derived from
 * NavigationManager.BaseUri and sends it through the injected HttpClient. It then either reads a
 * JSON reply or only checks the status code. Form reads pass the user and agency identifiers as
 * URL parameters on a GET, and saves post the whole form as a JSON body. The generation,
 * synchronisation and rights-maintenance members throw NotSupportedException instead of calling
 * the server. No state is kept between calls besides the two injected services.
 */
using Dravotra.Utilisateurs.Abstractions.IServices;
using Dravotra.Utilisateurs.Models.Dto.GestionRoleDravotra;
using Dravotra.Utilisateurs.Models.Dto.Login;
using Dravotra.Utilisateurs.Models.Roles;
using Hydra.Http;
using Hydra.Http.Body;
using Hydra.Http.Extents;
using Hydra.Uri.Extents;
using Microsoft.AspNetCore.Components;
using System.Net.Http;
using System.Security.Claims;
using static System.Net.WebRequestMethods;

namespace Dravotra.Utilisateurs.Front.Services;

/// <summary>
/// Client-side proxy reading and saving per-tool role forms through the Server/GestionRoleDravotra
/// controller.
/// </summary>
public class GestionRoleDravotraService : IGestionRoleDravotraService
{
    private NavigationManager _navigationManager;
    private HttpClient _httpClient;

    public GestionRoleDravotraService(NavigationManager navigationManager, HttpClient httpClient)
    {
        _navigationManager = navigationManager;
        _httpClient = httpClient;
    }

    /// <summary>
    /// Fetches the QHSE form for one user in one agency. The result type is nullable, so callers
    /// must be ready for a null form.
    /// </summary>
    public async Task<EditRoleQHSEData?> GetRoleQHSEForm(string idUser, string idAgence)
    {
        var uri = GetBasePathController().Combine("GetRoleQHSEForm");
        var args = new Dictionary<string, object?>()
        {
            ["idUser"] = idUser,
            ["idAgence"] = idAgence,
        };
        var req = RequestBuilder.Create()
                  .SetUrl(uri)
                  .SetUrlParameters(args)
                  .SetMethod(HttpMethod.Get);
        var response = await _httpClient.SendAsync(req.Build());

        return await response.ReadJsonContent<EditRoleQHSEData?>();
    }
    /// <summary>
    /// Posts the edited form as JSON; nothing is read back from the reply body.
    /// </summary>
    public async Task EditRoleQHSE(EditRoleQHSEData form)
    {
        var uri = GetBasePathController().Combine("EditRoleQHSE");
        IBody body = new JsonBody()
        {
            Data = form
        };
        var req = RequestBuilder.Create()
            .SetUrl(uri)
            .SetMethod(HttpMethod.Post)
            .SetBody(body);
        // A failed save is reported to the caller as an HttpRequestException.
        (await _httpClient.SendAsync(req.Build())).EnsureSuccessStatusCode();
    }

    /// <summary>
    /// Same query shape as GetRoleQHSEForm, sent to GetRoleOMSForm.
    /// </summary>
    public async Task<EditRoleOmsData?> GetRoleOMSForm(string idUser, string idAgence)
    {
        var uri = GetBasePathController().Combine("GetRoleOMSForm");
        var args = new Dictionary<string, object?>()
        {
            ["idUser"] = idUser,
            ["idAgence"] = idAgence,
        };
        var req = RequestBuilder.Create()
                  .SetUrl(uri)
                  .SetUrlParameters(args)
                  .SetMethod(HttpMethod.Get);
        var response = await _httpClient.SendAsync(req.Build());

        return await response.ReadJsonContent<EditRoleOmsData?>();
    }
    /// <summary>
    /// Same query shape as GetRoleQHSEForm, sent to GetRolePortailForm.
    /// </summary>
    public async Task<EditRolePortailData?> GetRolePortailForm(string idUser, string idAgence)
    {
        var uri = GetBasePathController().Combine("GetRolePortailForm");
        var args = new Dictionary<string, object?>()
        {
            ["idUser"] = idUser,
            ["idAgence"] = idAgence,
        };
        var req = RequestBuilder.Create()
                  .SetUrl(uri)
                  .SetUrlParameters(args)
                  .SetMethod(HttpMethod.Get);
        var response = await _httpClient.SendAsync(req.Build());

        return await response.ReadJsonContent<EditRolePortailData?>();
    }

    /// <summary>
    /// As in EditRoleQHSE, a non-success status makes EnsureSuccessStatusCode throw
    /// HttpRequestException to the caller.
    /// </summary>
    public async Task EditRolePortail(EditRolePortailData form)
    {
        var uri = GetBasePathController().Combine("EditRolePortail");
        IBody body = new JsonBody()
        {
            Data = form
        };
        var req = RequestBuilder.Create()
            .SetUrl(uri)
            .SetMethod(HttpMethod.Post)
            .SetBody(body);
        (await _httpClient.SendAsync(req.Build())).EnsureSuccessStatusCode();
    }
    /// <summary>
    /// The principal argument is not sent; the server decides whose rights apply.
    /// </summary>
    public async Task EditRoleOMS(EditRoleOmsData form, ClaimsPrincipal? claimsPrincipal = null)
    {
        var uri = GetBasePathController().Combine("EditRoleOMS");
        IBody body = new JsonBody()
        {
            Data = form
        };
        // Only the form is placed in the body; a non-success reply throws like the other save
        // methods.
        var req = RequestBuilder.Create()
            .SetUrl(uri)
            .SetMethod(HttpMethod.Post)
            .SetBody(body);
        (await _httpClient.SendAsync(req.Build())).EnsureSuccessStatusCode();
    }

    /// <summary>
    /// A null, empty or whitespace agency throws ArgumentNullException before any request, even
    /// when the value itself is not null.
    /// </summary>
    public async Task<IEnumerable<TdBEditRolePortailViewModel>> GetTdBEditRolePortailByAgence(string idAgence)
    {
        if (string.IsNullOrWhiteSpace(idAgence))
            throw new ArgumentNullException(nameof(idAgence));

        var uri = GetBasePathController().Combine("GetTdBEditRolePortailByAgence");
        // The parameter key here is spelled IdAgence, capitalised unlike the idAgence key used by
        // the form reads.
        var args = new Dictionary<string, object?>()
        {
            ["IdAgence"] = idAgence,
        };
        var req = RequestBuilder.Create()
        .SetUrl(uri)
        .SetUrlParameters(args)
        .SetMethod(HttpMethod.Get);
        var response = await _httpClient.SendAsync(req.Build());
        return await response.ReadJsonContent<IEnumerable<TdBEditRolePortailViewModel>>();
    }

    /// <summary>
    /// This and the other non-async NotSupported members throw at the call itself, before any Task
    /// is returned.
    /// </summary>
    public Task GenerateMissingRoleAndLink(string idUser)
    {
        throw new NotSupportedException();
    }

    public Task GenerateMissingApiRoles(string idUser)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Because this and the next two sync members are async, the NotSupportedException is stored in
    /// the returned Task. It surfaces only when that Task is awaited, not at the call.
    /// </summary>
    public async Task SyncAgencesOMS(DateTime lastUpdate)
    {
        throw new NotSupportedException();
    }

    public async Task SyncTableauxDeBordOMS(DateTime lastUpdate)
    {
        throw new NotSupportedException();
    }

    public async Task SyncUsersOms(DateTime lastUpdate)
    {
        throw new NotSupportedException();
    }


    /// <summary>
    /// Throws synchronously, like the generation members above.
    /// </summary>
    public Task UpdateSuperviseurRightsIfNecessary(string idUser)
    {
        throw new NotSupportedException();
    }

    public Task GestionChangementService(string userId, string agenceId, string oldIdService, string newIdService)
    {
        throw new NotSupportedException();
    }

    public Task GestionRoleManagerPortail(string idUser)
    {
        throw new NotSupportedException();
    }
    /// <summary>
    /// The path is the app base URI combined with Server and GestionRoleDravotra, recomputed on
    /// every call.
    /// </summary>
    private Uri GetBasePathController() => new Uri(_navigationManager.BaseUri).Combine("Server", "GestionRoleDravotra");
}
