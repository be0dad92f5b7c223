/*
 * Feeds Humbaba authorization with the connected user's roles, taken from the scoped
 * SessionService rather than from a claims principal.
 */
using Dravotra.Utilisateurs.Abstractions;
using Dravotra.Utilisateurs.Models.Roles;
using Humbaba.Authorization;
using Humbaba.Authorization.Services;
using System.Security.Claims;

namespace Dravotra.Utilisateurs.Front.Services;

public class AuthorizationService : AbstractHumbabaAuthorizationService
{

    private readonly SessionService _sessionService;

    public AuthorizationService(SessionService sessionService)
    {
        _sessionService = sessionService;
    }

    /// <summary>
    /// The user argument is ignored; each session role is rebuilt through DravotraRoleFactory from
    /// its full name and identity value.
    /// </summary>
    protected override async Task<Role[]> GetUserRoles(ClaimsPrincipal? user = null)
    {
        return _sessionService.ConnectedUserInfo.Roles
            .Select(r => DravotraRoleFactory.MakeRole(r.FullName, r.IdentityValue))
            .ToArray();
    }
}
