/*
 * Front-end client for the user directory: it fetches paged and exportable user lists, option
 * lists for filter and edit forms, a user's edit form and related lookups, and it saves users and
 * switches their active state. Server calls go to Server/Annuaire/<method name> under the running
 * application's base URI. Filters and users travel as JSON bodies, ids travel as query parameters,
 * and replies are read as JSON. Role option lists are built locally from the role factory, and the
 * Portail list offered for editing is narrowed by authorization checks for the target agency.
 * SelectDataRoleFactory turns one tool's roles into ordered display options.
 */
using Dravotra.Abstractions.Extents;
using Dravotra.Communs.Front;
using Dravotra.EditUser.Lib.Abstractions.Dtos;
using Dravotra.EditUser.Lib.Abstractions.Exceptions;
using Dravotra.Utilisateurs.Abstractions.IServices;
using Dravotra.Utilisateurs.Models;
using Dravotra.Utilisateurs.Models.Dto;
using Dravotra.Utilisateurs.Models.Dto.Annuaire;
using Dravotra.Utilisateurs.Models.Dto.Filters;
using Dravotra.Utilisateurs.Models.Entities;
using Dravotra.Utilisateurs.Models.Roles.Portail;
using Dravotra.Utilisateurs.Models.Rights;
using Dravotra.Utilisateurs.Models.Roles;
using ErrorHandler.Abstractions;
using Humbaba.Authorization.Services;
using Hydra.Enum.Extents;
using Hydra.Http;
using Hydra.Http.Body;
using Hydra.Http.Extents;
using Hydra.Uri.Extents;
using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Threading.Tasks;
using static System.Net.WebRequestMethods;
using System.IO;
using Humbaba.Authorization.Entities;
using HttpMethod = System.Net.Http.HttpMethod;

namespace Dravotra.Utilisateurs.Front.Services
{
    public class AnnuaireService : IAnnuaireService
    {
        /// <summary>
        /// Supplies the application's base URI, which anchors every endpoint this class calls.
        /// </summary>
        private readonly NavigationManager _navigationManager;
        /// <summary>
        /// Used only to decide which restricted Portail roles may be offered in
        /// GetRolePortailEditionUser.
        /// </summary>
        private readonly IHumbabaAuthorizationService _authorizationService;
        /// <summary>
        /// Injected client used for every server call except ToggleEtatUser.
        /// </summary>
        private HttpClient HttpClient { get; }

        public AnnuaireService(NavigationManager navigationManager, IHumbabaAuthorizationService authorizationService, HttpClient httpClient)
        {
            _navigationManager = navigationManager;
            _authorizationService = authorizationService;
            HttpClient = httpClient;
        }
        /// <summary>
        /// Posts the whole filter as JSON and reads back one page of directory users wrapped in the
        /// pagination container.
        /// </summary>
        public async Task<ApiPaginationContainer<UserAnnuaire>> GetApiPanigationContainer(AnnuaireFilterData filter, ClaimsPrincipal? claims = null)
        {
            // The last path segment comes from nameof, so renaming a method here changes the route
            // it calls; the same holds for every endpoint in this class.
            var uri = GetBasePathController().Combine(nameof(GetApiPanigationContainer));
            IBody body = new JsonBody()
            {
                Data = filter
            };
            var request = RequestBuilder.Create()
                .SetUrl(uri)
                .SetMethod(HttpMethod.Post)
                .SetBody(body);
            HttpResponseMessage response = await HttpClient.SendAsync(request.Build());
            return await response.ReadJsonContent<ApiPaginationContainer<UserAnnuaire>>();
        }

        public async Task<IEnumerable<SelectData<string>>> GetAgenceSelectDatas(string? identifiant = null)
        {
            // Any non-blank identifiant is refused before a request is built; null, empty and
            // whitespace-only values all fall through to the plain call.
            if (!string.IsNullOrWhiteSpace(identifiant))
            {
                throw new NotSupportedException("On ne peut récupérer les informations de l'utilisateur connecté");
            }
            var uri = GetBasePathController().Combine(nameof(GetAgenceSelectDatas));
            // The option-list endpoints are called with POST and no body, so the server routes
            // must accept POST.
            var request = RequestBuilder.Create()
                .SetUrl(uri)
                .SetMethod(HttpMethod.Post);
            HttpResponseMessage response = await HttpClient.SendAsync(request.Build());
            return await response.ReadJsonContent<IEnumerable<SelectData<string>>>();
        }

        public async Task<IEnumerable<SelectData<string>>> GetPosteSelectDatas()
        {
            var uri = GetBasePathController().Combine(nameof(GetPosteSelectDatas));
            var request = RequestBuilder.Create()
                .SetUrl(uri)
                .SetMethod(HttpMethod.Post);
            HttpResponseMessage response = await HttpClient.SendAsync(request.Build());
            return await response.ReadJsonContent<IEnumerable<SelectData<string>>>();
        }

        public async Task<IEnumerable<SelectData<string>>> GetServiceSelectDatas()
        {
            var uri = GetBasePathController().Combine(nameof(GetServiceSelectDatas));
            var request = RequestBuilder.Create()
                .SetUrl(uri)
                .SetMethod(HttpMethod.Post);
            HttpResponseMessage response = await HttpClient.SendAsync(request.Build());
            return await response.ReadJsonContent<IEnumerable<SelectData<string>>>();
        }

        public async Task<IEnumerable<SelectData<string>>> GetServiceSelectDatasByAgence(string idAgence)
        {
            var uri = GetBasePathController().Combine(nameof(GetServiceSelectDatasByAgence));
            // The agency id travels as a query parameter even though the request is a POST.
            Dictionary<string, object?> parameters = new()
            {
                { nameof(idAgence), idAgence },
            };
            var request = RequestBuilder.Create()
                .SetUrl(uri)
                .SetUrlParameters(parameters)
                .SetMethod(HttpMethod.Post);
            HttpResponseMessage response = await HttpClient.SendAsync(request.Build());
            return await response.ReadJsonContent<IEnumerable<SelectData<string>>>();
        }

        public async Task<IEnumerable<SelectData<string>>> GetTableauDeBordSelectDatas()
        {
            var uri = GetBasePathController().Combine(nameof(GetTableauDeBordSelectDatas));
            var request = RequestBuilder.Create()
                .SetUrl(uri)
                .SetMethod(HttpMethod.Post);
            HttpResponseMessage response = await HttpClient.SendAsync(request.Build());
            return await response.ReadJsonContent<IEnumerable<SelectData<string>>>();
        }

        public async Task<IEnumerable<SelectData<string>>> GetTableauDeBordSelectDatasByService(string serviceId)
        {
            var uri = GetBasePathController().Combine(nameof(GetTableauDeBordSelectDatasByService));
            // serviceId is sent as a query parameter whose key is the C# parameter name.
            Dictionary<string, object?> parameters = new()
            {
                { nameof(serviceId), serviceId }
            };
            var request = RequestBuilder.Create()
                .SetUrl(uri)
                .SetUrlParameters(parameters)
                .SetMethod(HttpMethod.Post);
            HttpResponseMessage response = await HttpClient.SendAsync(request.Build());
            return await response.ReadJsonContent<IEnumerable<SelectData<string>>>();
        }

        public async Task<IEnumerable<SelectData<string>>> GetSousTraitantSelectDatas()
        {
            var uri = GetBasePathController().Combine(nameof(GetSousTraitantSelectDatas));
            var request = RequestBuilder.Create()
                .SetUrl(uri)
                .SetMethod(HttpMethod.Post);
            HttpResponseMessage response = await HttpClient.SendAsync(request.Build());
            return await response.ReadJsonContent<IEnumerable<SelectData<string>>>();
        }

        public async Task<IEnumerable<SelectData<string>>> GetTypeContratSelectDatas()
        {
            var uri = GetBasePathController().Combine(nameof(GetTypeContratSelectDatas));
            var request = RequestBuilder.Create()
                .SetUrl(uri)
                .SetMethod(HttpMethod.Post);
            HttpResponseMessage response = await HttpClient.SendAsync(request.Build());
            return await response.ReadJsonContent<IEnumerable<SelectData<string>>>();
        }

        /// <summary>
        /// Built locally with no server call: two options, true labelled as enabled first, then
        /// false labelled as disabled.
        /// </summary>
        public async Task<IEnumerable<SelectData<bool>>> GetEtatSelectDatas()
        {
            // Actif ou inactif
            return new SelectData<bool>[]
            {
                new()
                {
                    Value = true,
                    DisplayName = "Activé"
                },
                new()
                {
                    Value = false,
                    DisplayName = "Désactivé"
                },
            };
        }

        /// <summary>
        /// This method and the other single-tool role methods below map one tool to its role
        /// options through SelectDataRoleFactory, with no server call.
        /// </summary>
        public async Task<IEnumerable<SelectData<string>>> GetRoleCarLossSelectDatas() => SelectDataRoleFactory
            .MakeRoles(EDravotraTool.CarLoss);

        public async Task<IEnumerable<SelectData<string>>> GetRoleConsTrukSelectDatas() => SelectDataRoleFactory
            .MakeRoles(EDravotraTool.ConsTruck);

        public async Task<IEnumerable<SelectData<string>>> GetRoleCreSusSelectDatas() => SelectDataRoleFactory
            .MakeRoles(EDravotraTool.CreSus);

        public async Task<IEnumerable<SelectData<EKizeoRole>>> GetRoleKizeoSelectDatas()
        {
            List<SelectData<EKizeoRole>> selects = new();
            // Enum.GetValues returns the values sorted by their underlying numbers, so the options
            // follow that order, each labelled by GetDescription.
            foreach (EKizeoRole kizeoRole in Enum.GetValues<EKizeoRole>())
            {
                selects.Add(new SelectData<EKizeoRole>()
                {
                    DisplayName = kizeoRole.GetDescription(),
                    Value = kizeoRole
                });
            }
            return selects;
        }

        public async Task<IEnumerable<SelectData<string>>> GetRoleLogikSelectDatas() => SelectDataRoleFactory
            .MakeRoles(EDravotraTool.LogIk);

        public async Task<IEnumerable<SelectData<string>>> GetRoleOMSSelectDatas() => SelectDataRoleFactory
            .MakeRoles(EDravotraTool.OMs);

        public async Task<IEnumerable<SelectData<string>>> GetRolePortailSelectDatas() => SelectDataRoleFactory
            .MakeRoles(EDravotraTool.Portail);

        public async Task<IEnumerable<SelectData<string>>> GetRoleSoPlanningSelectDatas() => SelectDataRoleFactory
            .MakeRoles(EDravotraTool.SoPlanning);

        public async Task<IEnumerable<SelectData<string>>> GetRoleWooStokSelectDatas() => SelectDataRoleFactory
            .MakeRoles(EDravotraTool.WooStok);

        public async Task<IEnumerable<SelectData<string>>> GetRoleReportsSelectDatas() => SelectDataRoleFactory
            .MakeRoles(EDravotraTool.Report);

        public async Task<IEnumerable<SelectData<string>>> GetRoleQHSESelectDatas() => SelectDataRoleFactory
            .MakeRoles(EDravotraTool.Qhse);

        /// <summary>
        /// GET with idUser as a query parameter; the reply is read as the edit form data for that
        /// user.
        /// </summary>
        public async Task<EditUserData> GetUserForm(string idUser)
        {
            var uri = GetBasePathController().Combine(nameof(GetUserForm));
            Dictionary<string, object?> parameters = new()
            {
                [nameof(idUser)] = idUser
            };
            var request = RequestBuilder.Create()
                .SetUrl(uri)
                .SetUrlParameters(parameters)
                .SetMethod(HttpMethod.Get);
            HttpResponseMessage response = await HttpClient.SendAsync(request.Build());
            return await response.ReadJsonContent<EditUserData>();
        }

        public async Task<IEnumerable<SelectData<string>>> GetRolePortailEditionUser(string idAgence)
        {
            // Starts from the full ordered Portail role list; each failed check below removes one
            // role, matched by its IdentityName.
            IEnumerable<SelectData<string>> roles = SelectDataRoleFactory.MakeRoles(EDravotraTool.Portail);
            // The checks run one after another, each scoped to idAgence, so three awaited
            // authorization calls are made even when all of them pass.
            var authorizeROC = await _authorizationService
                .AuthorizeAsync<SetRoleROC>(idAgence);
            if (!authorizeROC.Succeeded)
            {
                // Where is deferred: the filters and the factory's ordering run when the caller
                // enumerates the result, and run again on each enumeration. For example, if only
                // the Superviseur check fails, the result is every Portail role except
                // RSuperviseurPortail's.
                roles = roles.Where(r => r.Value != new RRocPortail().IdentityName);
            }
            var authorizeSuperviseur = await _authorizationService
                .AuthorizeAsync<SetRoleSuperviseur>(idAgence);
            if (!authorizeSuperviseur.Succeeded)
            {
                roles = roles.Where(r => r.Value != new RSuperviseurPortail().IdentityName);
            }
            var authorizeSpecidev = await _authorizationService
                .AuthorizeAsync<SetRoleSpecidev>(idAgence);
            if (!authorizeSpecidev.Succeeded)
            {
                roles = roles.Where(r => r.Value != new RSpecidevPortail().IdentityName);
            }
            return roles;
        }

        /// <summary>
        /// An error status from the server is thrown as an HttpRequestException.
        /// </summary>
        public async Task AddOrEditUser(EditUserData user)
        {
            var uri = GetBasePathController().Combine(nameof(AddOrEditUser));
            IBody body = new JsonBody()
            {
                Data = user
            };
            var request = RequestBuilder.Create()
                .SetUrl(uri)
                .SetMethod(HttpMethod.Post)
                .SetBody(body);
            (await HttpClient.SendAsync(request.Build())).EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Asks the server to set a user's active state for an agency; success returns nothing, and
        /// any non-success status becomes an exception.
        /// </summary>
        public async Task ToggleEtatUser(bool etat, string idUser, string idAgence, string? identifiant = null)
        {
            if (!string.IsNullOrWhiteSpace(identifiant))
            {
                throw new NotSupportedException("On ne peut récupérer les informations de l'utilisateur connecté");
            }
            var uri = GetBasePathController().Combine(nameof(ToggleEtatUser));

            // etat, idUser and idAgence all go as query parameters on a GET.
            Dictionary<string, object?> parameters = new()
            {
                { nameof(etat), etat },
                { nameof(idUser), idUser },
                { nameof(idAgence), idAgence },
            };
            var request = RequestBuilder.Create()
                .SetUrl(uri)
                .SetUrlParameters(parameters)
                .SetMethod(HttpMethod.Get);
            // Sent through a newly created HttpClient, not the injected HttpClient property, so
            // settings on the injected client do not apply to this call.
            var response = await new HttpClient()
                .SendAsync(request.Build());
            if (!response.IsSuccessStatusCode)
            {
                CantDisableUser cantDisableUser;
                try
                {
                    // The error body is tried as CantDisableUser first; if that read succeeds,
                    // CantDisableUserException is thrown below.
                    cantDisableUser = await response.ReadJsonContent<CantDisableUser>();
                }
                catch
                {
                    // If that read throws, the body is tried as ErrorData, and failing that its
                    // raw text becomes the message of a new ErrorData; either way
                    // ErrorDataException is thrown from inside the catch.
                    ErrorData errorData;
                    try
                    {
                        errorData = await response.ReadJsonContent<ErrorData>();
                    }
                    catch
                    {
                        var message = await response.ReadContentAsString();
                        errorData = new ErrorData(message, false);
                    }
                    throw new ErrorDataException(errorData);
                }
                throw new CantDisableUserException(cantDisableUser);
            }
        }

        public async Task<ExistEmailData> GetExistEmail(string email, string idUser)
        {
            var uri = GetBasePathController().Combine(nameof(GetExistEmail));

            // Both values go as query parameters; a null idUser is replaced before sending so the
            // key is still present.
            Dictionary<string, object?> parameters = new()
            {
                { nameof(email), email },
                { nameof(idUser), idUser ?? "" },
            };
            var request = RequestBuilder.Create()
                .SetUrl(uri)
                .SetUrlParameters(parameters)
                .SetMethod(HttpMethod.Get);
            var response = await HttpClient
                .SendAsync(request.Build());
            return await response.ReadJsonContent<ExistEmailData>();
        }

        /// <summary>
        /// GET that passes idUser and idAgence as query parameters and reads back a list of agency
        /// ids.
        /// </summary>
        public async Task<IEnumerable<string>> GetAgenceIdsEnabledByUser(string idUser, string idAgence)
        {
            var uri = GetBasePathController().Combine(nameof(GetAgenceIdsEnabledByUser));

            Dictionary<string, object?> parameters = new()
            {
                { nameof(idUser), idUser },
                { nameof(idAgence), idAgence }
            };
            var request = RequestBuilder.Create()
                .SetUrl(uri)
                .SetUrlParameters(parameters)
                .SetMethod(HttpMethod.Get);
            var response = await HttpClient
                .SendAsync(request.Build());
            return await response.ReadJsonContent<IEnumerable<string>>();
        }

        /// <summary>
        /// GET with idAgence as a query parameter; the reply is read as a list of contact entries.
        /// </summary>
        public async Task<IEnumerable<UserContact>> GetAdminContacts(string idAgence)
        {
            var uri = GetBasePathController().Combine(nameof(GetAdminContacts));

            Dictionary<string, object?> parameters = new()
            {
                { nameof(idAgence), idAgence },
            };
            var request = RequestBuilder.Create()
                .SetUrl(uri)
                .SetUrlParameters(parameters)
                .SetMethod(HttpMethod.Get);
            var response = await HttpClient
                .SendAsync(request.Build());
            return await response.ReadJsonContent<IEnumerable<UserContact>>();
        }

        /// <summary>
        /// Posts the same kind of filter body as GetApiPanigationContainer to its own endpoint and
        /// reads the reply as a page of export rows.
        /// </summary>
        public async Task<ApiPaginationContainer<ExportExcelAnnuaireData>> GetExportExcel(AnnuaireFilterData filter, ClaimsPrincipal claimsPrincipal)
        {
            var uri = GetBasePathController().Combine(nameof(GetExportExcel));
            IBody body = new JsonBody()
            {
                Data = filter
            };
            var request = RequestBuilder.Create()
                .SetUrl(uri)
                .SetBody(body)
                .SetMethod(HttpMethod.Post);
            HttpResponseMessage response = await HttpClient.SendAsync(request.Build());
            return await response
                .ReadJsonContent<ApiPaginationContainer<ExportExcelAnnuaireData>>();
        }

        private Uri GetBasePathController()
        {
            // NavigationManager.BaseUri follows the running application, so requests go to
            // Server/Annuaire under the host serving the front end.
            return new Uri(_navigationManager.BaseUri)
                .Combine("Server", "Annuaire");
        }
    }

    /// <summary>
    /// Shared by the role option methods above to turn one tool's roles into sorted options.
    /// </summary>
    public static class SelectDataRoleFactory
    {
        public static IEnumerable<SelectData<string>> MakeRoles(EDravotraTool tool)
        {
            // Roles are ordered by ascending Priority, and OrderBy is stable, so equal priorities
            // keep the factory's order. Each option's Value is the role's IdentityName, which
            // GetRolePortailEditionUser compares against. The sequence is lazy and is rebuilt on
            // each enumeration.
            return DravotraRoleFactory.GetRolesByTool(tool)
                .OrderBy(r => r.Priority)
                .Select(r => new SelectData<string>() { Value = r.IdentityName, DisplayName = r.DisplayName })
                ;
        }
    }
}
