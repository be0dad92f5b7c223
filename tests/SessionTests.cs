/*
 * Tests the session service. It checks loading the signed-in user and their per-agency roles, and
 * that logout ends the expiry job without fault. With a login service reporting a session that
 * expires at once or has already expired, it checks that subscribers are told and the job faults.
 * ExpiryJob reads the private _expireSessionJob task by reflection so tests can await it.
 */
using System.Reflection;
using Dravotra.Utilisateurs.Front.Services;
using Dravotra.Utilisateurs.Models.Dto.Login;
using Dravotra.Utilisateurs.Models.Roles;
using Dravotra.Utilisateurs.Models.Roles.Portail;

namespace Tests;

public class SessionTests
{
    private static Task ExpiryJob(SessionService session) => (Task)typeof(SessionService)
        .GetField("_expireSessionJob", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(session)!;

    [Fact]
    public async Task SessionLoadsTheUserAndLogoutEndsItsExpiryWithoutFault()
    {
        await using var env = await Env.Start();
        var session = env.Get<SessionService>();

        await session.UpdateConnectedUserInfo();
        Assert.Equal(Env.Admin, session.ConnectedUserInfo.Identifiant);
        Assert.IsType<RSuperviseurPortail>(session.GetRole(EDravotraTool.Portail, "A2"));
        var expiry = ExpiryJob(session);
        await session.Logout();

        // The job must finish within five seconds without throwing once logout has ended the
        // session.
        await expiry.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.False(session.ConnectedUserInfo.IsConnected);
    }

    /// <summary>
    /// The real login service, but for a session that expires at once.
    /// </summary>
    private class ExpiringLoginService(int expiresInMs) : LoginService(null!, null!), ILoginService
    {
        /// <summary>
        /// Hides the base method with new and re-implements ILoginService, so calls through the
        /// interface get a connected user expiring expiresInMs from now.
        /// </summary>
        public new Task<ConnectedUserInfo> GetConnectedUserInfo(string? identifiant = null)
            => Task.FromResult(new ConnectedUserInfo { IsConnected = true, Expire = DateTime.UtcNow.AddMilliseconds(expiresInMs) });
    }

    [Theory]
    [InlineData(100)]
    [InlineData(-60_000)]
    public async Task ExpiryTellsSubscribersAndFaultsTheJobAndMissingRolesThrow(int expiresInMs)
    {
        var session = new SessionService(new ExpiringLoginService(expiresInMs));
        var expired = false;
        session.SessionExpired += () => expired = true;

        await session.UpdateConnectedUserInfo();

        await Assert.ThrowsAsync<ExpirationSessionException>(() => ExpiryJob(session).WaitAsync(TimeSpan.FromSeconds(5)));
        Assert.True(expired);
        // The returned user info sets no roles, so asking for a role throws.
        Assert.Throws<InvalidOperationException>(() => session.GetRole(EDravotraTool.Portail, "A1"));
    }
}
