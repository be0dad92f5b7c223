/*
 * Sign-in shapes: the connected user with expiry and roles, an issued token, a sign-in outcome
 * that also tells whether an MFA code is needed, and the authenticator state with its shared key.
 */
using Dravotra.Utilisateurs.Models.Entities;

namespace Dravotra.Utilisateurs.Models.Dto.Login;

public class ConnectedUserInfo
{
    public bool IsConnected { get; set; }
    public string? Identifiant { get; set; }
    /// <summary>
    /// UTC.
    /// </summary>
    public DateTime? Expire { get; set; }
    public List<UserRole> Roles { get; set; } = [];
}

public class TokenResult
{
    public string Token { get; set; } = "";
}

public class LoginResult : Result
{
    public bool RequiresMfa { get; set; }
}

public class AuthenticatorInfo
{
    public bool IsEnabled { get; set; }
    public string SharedKey { get; set; } = "";
}
