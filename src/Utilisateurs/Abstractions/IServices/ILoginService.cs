/*
 * Front contract for sign-in and session: signing in with password and MFA code, signing out,
 * reading the connected user by principal, identifiant or token, issuing and revoking tokens, and
 * requesting and resetting a password.
 */
using System.Security.Claims;
using Dravotra.Utilisateurs.Models.Dto;
using Dravotra.Utilisateurs.Models.Dto.Login;

namespace Dravotra.Utilisateurs.Abstractions.IServices;

public interface ILoginService
{
    Task<ConnectedUserInfo> GetConnectedUserInfoByClaim(ClaimsPrincipal? claimsPrincipal = null);
    Task<ConnectedUserInfo> GetConnectedUserInfo(string? identifiant = null);
    Task<ConnectedUserInfo> GetConnectedUserInfoByToken(string token);
    Task<TokenResult> GenerateToken(string? identifiant = null);
    Task<Result> RevokeUserTokens(string token);
    Task<LoginResult> Login(string identifiant, string password, string mfaCode, bool isPersistent = false, bool rememberClient = false);
    Task Logout();
    Task RequestPassword(string email);
    Task<Result> ResetPassword(string identifiant, string password, string token);
}
