/*
 * Calls the server's agency endpoints over HTTP to list agencies, load one agency's edit form and
 * save that form. Each public method builds its URL from the configured server base, then
 * Server/Agence, then its own method name. It adds headers generated from the caller's
 * ClaimsPrincipal when one is given. It then sends the request through the injected HttpClient and
 * either reads the JSON reply or checks the status.
 */
using Dravotra.Abstractions.Extents;
using Dravotra.Utilisateurs.Abstractions.IServices;
using Dravotra.Communs.Front;
using Dravotra.Utilisateurs.Models.Dto.Agences;
using Hydra.Http;
using Hydra.Http.Body;
using Hydra.Http.Extents;
using Hydra.Http.Header;
using Hydra.Uri.Extents;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Dravotra.Utilisateurs.Front.Services
{
    public class AgenceService : IAgenceService
    {
        /// <summary>
        /// Injected client used by every call here; requests carry absolute URLs, so its base
        /// address takes no part in routing.
        /// </summary>
        private HttpClient HttpClient { get; }

        public AgenceService(HttpClient httpClient)
        {
            HttpClient = httpClient;
        }

        /// <summary>
        /// Posts the form as JSON; a failed status is thrown to the caller as an HttpRequestException.
        /// </summary>
        public async Task EditAgence(AgenceFormData form, ClaimsPrincipal? claimsPrincipal = null)
        {
            // The last path segment comes from nameof, so renaming this method changes the
            // endpoint it reaches.
            var uri = GetBasePathController().Combine(nameof(EditAgence));
            IBody body = new JsonBody()
            {
                Data = form
            };
            var request = RequestBuilder.Create()
                .SetUrl(uri)
                .SetMethod(HttpMethod.Post)
                .SetBody(body);

            // Without a principal the request is sent with no generated headers at all.
            if (claimsPrincipal is not null)
            {
                request.SetHeaders(claimsPrincipal.GenerateHeaders());
            }
            (await HttpClient.SendAsync(request.Build())).EnsureSuccessStatusCode();
        }

        public async Task<IEnumerable<AgenceViewData>> GetAgences(ClaimsPrincipal? claimsPrincipal = null)
        {
            var uri = GetBasePathController().Combine(nameof(GetAgences));
            var request = RequestBuilder.Create()
                .SetUrl(uri)
                .SetMethod(HttpMethod.Get);
            if (claimsPrincipal is not null)
            {
                request.SetHeaders(claimsPrincipal.GenerateHeaders());
            }
            HttpResponseMessage response = await HttpClient.SendAsync(request.Build());
            return await response.ReadJsonContent<IEnumerable<AgenceViewData>>();
        }

        public async Task<AgenceFormData> GetEditAgence(string idAgence, ClaimsPrincipal? claimsPrincipal = null)
        {
            // The query key is the parameter's name taken with nameof, so the server side must
            // expect exactly idAgence.
            Dictionary<string, object?> parameters = new ()
            {
                [nameof(idAgence)] = idAgence
            };
            var uri = GetBasePathController().Combine(nameof(GetEditAgence));
            var request = RequestBuilder.Create()
                .SetUrl(uri)
                .SetUrlParameters(parameters)
                .SetMethod(HttpMethod.Get);

            if (claimsPrincipal is not null)
            {
                request.SetHeaders(claimsPrincipal.GenerateHeaders());
            }
            var response = await HttpClient.SendAsync(request.Build());

            return await response.ReadJsonContent<AgenceFormData>();
        }

        private Uri GetBasePathController()
        {
            // The base comes from static configuration rather than the current page, so every
            // instance targets the same server; for example, GetAgences ends at
            // Server/Agence/GetAgences under that base.
            return new Uri(DravotraUtilisateursConfig.ServerBaseUri)
                .Combine("Server", "Agence");
        }
    }
}
