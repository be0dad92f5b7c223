/*
 * Front contract for a user's per-tool roles in an agency: get and edit form pairs for QHSE, OMS
 * and the portal, where the get forms may give null, the portal dashboards of an agency, and
 * upkeep calls that generate missing roles, adjust rights on a service change, or sync agencies,
 * dashboards and users with OMS from a last-update time.
 */
using System.Security.Claims;
using Dravotra.Utilisateurs.Models.Dto.GestionRoleDravotra;

namespace Dravotra.Utilisateurs.Abstractions.IServices;

public interface IGestionRoleDravotraService
{
    Task<EditRoleQHSEData?> GetRoleQHSEForm(string idUser, string idAgence);
    Task EditRoleQHSE(EditRoleQHSEData form);
    Task<EditRoleOmsData?> GetRoleOMSForm(string idUser, string idAgence);
    Task<EditRolePortailData?> GetRolePortailForm(string idUser, string idAgence);
    Task EditRolePortail(EditRolePortailData form);
    Task EditRoleOMS(EditRoleOmsData form, ClaimsPrincipal? claimsPrincipal = null);
    Task<IEnumerable<TdBEditRolePortailViewModel>> GetTdBEditRolePortailByAgence(string idAgence);
    Task GenerateMissingRoleAndLink(string idUser);
    Task GenerateMissingApiRoles(string idUser);
    Task SyncAgencesOMS(DateTime lastUpdate);
    Task SyncTableauxDeBordOMS(DateTime lastUpdate);
    Task SyncUsersOms(DateTime lastUpdate);
    Task UpdateSuperviseurRightsIfNecessary(string idUser);
    Task GestionChangementService(string userId, string agenceId, string oldIdService, string newIdService);
    Task GestionRoleManagerPortail(string idUser);
}
