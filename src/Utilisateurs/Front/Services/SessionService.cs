using Dravotra.Abstractions.Attributes;
using Dravotra.Utilisateurs.Abstractions.IServices;
using Dravotra.Utilisateurs.Models.Dto.Login;
using Dravotra.Utilisateurs.Models.Entities;
using Dravotra.Utilisateurs.Models.Roles;
using Microsoft.Extensions.DependencyInjection;

namespace Dravotra.Utilisateurs.Front.Services;

/// <summary>
/// Scoped, so each circuit or client holds its own signed-in user and expiry timer.
/// </summary>
[FrontService(ServiceLifetime.Scoped)]
public class SessionService
{
    private readonly ILoginService _loginService;
    private CancellationTokenSource? _cancellationTokenSource;
    private Task? _expireSessionJob;

    public ConnectedUserInfo ConnectedUserInfo { get; private set; } = new ConnectedUserInfo();

    /// <summary>
    /// Raised when the session reaches its expiry time, before the job faults with the expiration exception.
    /// </summary>
    public event Action? SessionExpired;


    public SessionService(ILoginService loginService)
    {
        _loginService = loginService;
    }

    public async Task Logout()
    {
        // Cancel the expiry timer first so a logged-out session never raises the expiration
        // exception.
        _cancellationTokenSource?.Cancel();
        await _loginService.Logout();
        ConnectedUserInfo = new();
    }

    public async Task UpdateConnectedUserInfo()
    {
        // Stop the previous timer before loading new info, so only one expiry job runs per
        // session.
        _cancellationTokenSource?.Cancel();
        ConnectedUserInfo = await _loginService.GetConnectedUserInfo();
        _cancellationTokenSource = new CancellationTokenSource();
        // The task is kept but not awaited; SessionExpired tells subscribers when the session expires.
        _expireSessionJob = ExpireSessionJob(_cancellationTokenSource.Token
                    );
    }
    private async Task ExpireSessionJob(CancellationToken cancellationToken)
    {
        if (!ConnectedUserInfo.IsConnected)
            return;

        // A null or past Expire gives a zero delay, so the job ends at once and raises the
        // expiration exception.
        var delay = (ConnectedUserInfo.Expire ?? DateTime.UtcNow) - DateTime.UtcNow;
        if (delay < TimeSpan.Zero)
            delay = TimeSpan.Zero;
        try
        {
            await Task.Delay(delay, cancellationToken);
        }
        catch (TaskCanceledException)
        {
            return;
        }

        // Reached only when the delay ran out without cancellation.
        SessionExpired?.Invoke();
        throw new ExpirationSessionException("Veuillez-vous reconnecter !");
    }

    public AbstractDravotraRole? GetRole(EDravotraTool tool, string ressourceValue)
    {
        // First throws when the session holds no role for this tool and resource value.
        return DravotraRoleFactory.MakeRole(ConnectedUserInfo.Roles.First(r => r.Tool == tool && r.IdentityValue == ressourceValue).FullName, ressourceValue);
    }
}

public class ExpirationSessionException : Exception
{
    public ExpirationSessionException()
    {
    }

    public ExpirationSessionException(string? message) : base(message)
    {
    }
}
