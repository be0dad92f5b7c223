namespace Dravotra.Utilisateurs.Abstractions.IServices;

/// <summary>
/// The hub connections of the hosting app, which hands it in.
/// </summary>
public interface IHubConnexionService
{
    Task DisconnectHubs();
}
