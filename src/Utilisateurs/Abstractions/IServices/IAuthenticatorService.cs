/*
 * Front contract for two-factor sign-in: reading a user's authenticator state, and turning MFA on
 * with a code or off.
 */
using Dravotra.Utilisateurs.Models.Dto;
using Dravotra.Utilisateurs.Models.Dto.Login;

namespace Dravotra.Utilisateurs.Abstractions.IServices;

public interface IAuthenticatorService
{
    Task<Result> DisableMFA(string identifiant);
    Task<Result> EnableMFA(string code, string? identifiant = null);
    Task<AuthenticatorInfo> GetAuthenticatorInfos(string? identifiant = null);
}
