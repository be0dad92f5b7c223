/*
 * Covers the login and authenticator services against the stub server. The tests sign in and out,
 * generate, read and revoke tokens, reset a password with the token the server recorded as mailed,
 * and turn MFA on and off. They also check that logout disconnects the hubs only after the server
 * session has ended. Calls that name another user must throw NotSupportedException, and a blank
 * agency id must throw ArgumentNullException.
 */
using Dravotra.Utilisateurs.Front.Services;

namespace Tests;

public class LoginTests
{
    [Fact]
    public async Task UserSignsInAndOut()
    {
        await using var env = await Env.Start(signIn: false);
        var login = env.Get<ILoginService>();

        Assert.False((await login.Login(Env.Admin, "wrong", "")).Succeeded);
        Assert.True((await login.Login(Env.Admin, "admin", "")).Succeeded);
        Assert.Equal(Env.Admin, (await login.GetConnectedUserInfo()).Identifiant);
        await login.Logout();
        Assert.False((await login.GetConnectedUserInfo()).IsConnected);
    }

    /// <summary>
    /// Records whether the login service still reported a connected user at the moment
    /// DisconnectHubs ran. It stays null if DisconnectHubs was never called.
    /// </summary>
    private class Hubs(ILoginService login) : IHubConnexionService
    {
        public bool? ConnectedWhenDisconnected { get; private set; }

        public async Task DisconnectHubs() => ConnectedWhenDisconnected = (await login.GetConnectedUserInfo()).IsConnected;
    }

    [Fact]
    public async Task LogoutDisconnectsHandedInHubsAfterTheServerLogout()
    {
        await using var env = await Env.Start();
        var login = (LoginService)env.Get<ILoginService>();
        var hubs = new Hubs(login);
        // Set on the concrete LoginService, so Logout calls DisconnectHubs on these hubs.
        login.HubConnexionService = hubs;

        await login.Logout();

        // False rather than null: the hubs were disconnected, and by then the server already saw
        // no session.
        Assert.False(hubs.ConnectedWhenDisconnected);
    }

    [Fact]
    public async Task TokensAreGeneratedReadAndRevoked()
    {
        await using var env = await Env.Start();
        var login = env.Get<ILoginService>();

        var token = (await login.GenerateToken()).Token;
        Assert.Equal(Env.Admin, (await login.GetConnectedUserInfoByToken(token)).Identifiant);
        Assert.True((await login.RevokeUserTokens(token)).Succeeded);
        Assert.False((await login.GetConnectedUserInfoByToken(token)).IsConnected);
    }

    [Fact]
    public async Task PasswordIsResetWithTheMailedToken()
    {
        await using var env = await Env.Start(signIn: false);
        var login = env.Get<ILoginService>();

        await login.RequestPassword(Env.Admin);
        // The stub server keeps each password mail as an email and token pair. Exactly one pair is
        // expected here.
        var (email, token) = Assert.Single(env.Server.Outbox);
        Assert.True((await login.ResetPassword(email, "n3w", token)).Succeeded);

        Assert.True((await login.Login(Env.Admin, "n3w", "")).Succeeded);
    }

    [Fact]
    public async Task MfaIsEnabledThenDisabledForAUser()
    {
        await using var env = await Env.Start();
        var authenticator = env.Get<IAuthenticatorService>();

        var info = await authenticator.GetAuthenticatorInfos();
        Assert.False(info.IsEnabled);
        Assert.False((await authenticator.EnableMFA("wrong")).Succeeded);
        // The shared key itself counts as a valid code for the stub server, while any other code
        // is refused.
        Assert.True((await authenticator.EnableMFA(info.SharedKey)).Succeeded);
        Assert.True((await authenticator.GetAuthenticatorInfos()).IsEnabled);
        Assert.True((await authenticator.DisableMFA(Env.Admin)).Succeeded);
        Assert.False((await authenticator.GetAuthenticatorInfos()).IsEnabled);
    }

    [Fact]
    public async Task WithMfaOnlyTheRightCodeSignsIn()
    {
        await using var env = await Env.Start();
        var login = env.Get<ILoginService>();
        var authenticator = env.Get<IAuthenticatorService>();
        // The shared key serves both to enable MFA and, later, as the right code to sign in.
        var code = (await authenticator.GetAuthenticatorInfos()).SharedKey;
        await authenticator.EnableMFA(code);
        await login.Logout();

        // With MFA on, a wrong code fails and sets RequiresMfa, so the caller knows a code is
        // needed.
        var refused = await login.Login(Env.Admin, "admin", "000000");
        Assert.True(refused.RequiresMfa);
        Assert.False(refused.Succeeded);
        Assert.True((await login.Login(Env.Admin, "admin", code)).Succeeded);
        Assert.True((await login.GetConnectedUserInfo()).IsConnected);
    }

    [Fact]
    public async Task CallsForAnotherUserThrowBeforeAnyRequest()
    {
        await using var env = await Env.Start();
        var login = env.Get<ILoginService>();
        var authenticator = env.Get<IAuthenticatorService>();
        var annuaire = env.Get<IAnnuaireService>();

        await Assert.ThrowsAsync<NotSupportedException>(() => login.GetConnectedUserInfo("bob"));
        await Assert.ThrowsAsync<NotSupportedException>(() => login.GenerateToken("bob"));
        await Assert.ThrowsAsync<NotSupportedException>(() => authenticator.EnableMFA("code", "bob"));
        await Assert.ThrowsAsync<NotSupportedException>(() => authenticator.GetAuthenticatorInfos("bob"));
        await Assert.ThrowsAsync<NotSupportedException>(() => annuaire.GetAgenceSelectDatas("bob"));
        await Assert.ThrowsAsync<NotSupportedException>(() => annuaire.ToggleEtatUser(false, "U1", "A2", "bob"));
        await Assert.ThrowsAsync<ArgumentNullException>(() => env.Get<IGestionRoleDravotraService>().GetTdBEditRolePortailByAgence(" "));
    }
}
