/*
 * Front contract for the user directory: a paged, filtered user search and an export built from
 * the same filter shape, option lists for the directory's dropdowns (agencies, services,
 * dashboards, posts, subcontractors, contract types, states and one role list per tool), and user
 * edits: loading a user form, saving it, switching a user's state in an agency, checking an email
 * and listing an agency's admin contacts.
 */
using System.Security.Claims;
using Dravotra.EditUser.Lib.Abstractions.Dtos;
using Dravotra.Utilisateurs.Models;
using Dravotra.Utilisateurs.Models.Dto;
using Dravotra.Utilisateurs.Models.Dto.Annuaire;
using Dravotra.Utilisateurs.Models.Dto.Filters;
using Dravotra.Utilisateurs.Models.Roles;

namespace Dravotra.Utilisateurs.Abstractions.IServices;

public interface IAnnuaireService
{
    /// <summary>
    /// Gives one page of users with a total, chosen by the filter; the principal is optional here.
    /// </summary>
    Task<ApiPaginationContainer<UserAnnuaire>> GetApiPanigationContainer(AnnuaireFilterData filter, ClaimsPrincipal? claims = null);
    Task<IEnumerable<SelectData<string>>> GetAgenceSelectDatas(string? identifiant = null);
    Task<IEnumerable<SelectData<string>>> GetPosteSelectDatas();
    Task<IEnumerable<SelectData<string>>> GetServiceSelectDatas();
    Task<IEnumerable<SelectData<string>>> GetServiceSelectDatasByAgence(string idAgence);
    Task<IEnumerable<SelectData<string>>> GetTableauDeBordSelectDatas();
    Task<IEnumerable<SelectData<string>>> GetTableauDeBordSelectDatasByService(string serviceId);
    Task<IEnumerable<SelectData<string>>> GetSousTraitantSelectDatas();
    Task<IEnumerable<SelectData<string>>> GetTypeContratSelectDatas();
    /// <summary>
    /// The only bool-valued list, so it offers at most true and false.
    /// </summary>
    Task<IEnumerable<SelectData<bool>>> GetEtatSelectDatas();
    Task<IEnumerable<SelectData<string>>> GetRoleCarLossSelectDatas();
    Task<IEnumerable<SelectData<string>>> GetRoleConsTrukSelectDatas();
    Task<IEnumerable<SelectData<string>>> GetRoleCreSusSelectDatas();
    /// <summary>
    /// Values are EKizeoRole members rather than strings.
    /// </summary>
    Task<IEnumerable<SelectData<EKizeoRole>>> GetRoleKizeoSelectDatas();
    Task<IEnumerable<SelectData<string>>> GetRoleLogikSelectDatas();
    Task<IEnumerable<SelectData<string>>> GetRoleOMSSelectDatas();
    Task<IEnumerable<SelectData<string>>> GetRolePortailSelectDatas();
    Task<IEnumerable<SelectData<string>>> GetRoleSoPlanningSelectDatas();
    Task<IEnumerable<SelectData<string>>> GetRoleWooStokSelectDatas();
    Task<IEnumerable<SelectData<string>>> GetRoleReportsSelectDatas();
    Task<IEnumerable<SelectData<string>>> GetRoleQHSESelectDatas();
    Task<EditUserData> GetUserForm(string idUser);
    Task<IEnumerable<SelectData<string>>> GetRolePortailEditionUser(string idAgence);
    Task AddOrEditUser(EditUserData user);
    Task ToggleEtatUser(bool etat, string idUser, string idAgence, string? identifiant = null);
    Task<ExistEmailData> GetExistEmail(string email, string idUser);
    Task<IEnumerable<string>> GetAgenceIdsEnabledByUser(string idUser, string idAgence);
    Task<IEnumerable<UserContact>> GetAdminContacts(string idAgence);
    /// <summary>
    /// Unlike the search, this call requires a principal.
    /// </summary>
    Task<ApiPaginationContainer<ExportExcelAnnuaireData>> GetExportExcel(AnnuaireFilterData filter, ClaimsPrincipal claimsPrincipal);
}
