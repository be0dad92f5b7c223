/*
 * Front contract for listing agencies, loading one for editing and saving one, each call taking an
 * optional principal.
 */
using System.Security.Claims;
using Dravotra.Utilisateurs.Models.Dto.Agences;

namespace Dravotra.Utilisateurs.Abstractions.IServices;

public interface IAgenceService
{
    Task EditAgence(AgenceFormData form, ClaimsPrincipal? claimsPrincipal = null);
    Task<IEnumerable<AgenceViewData>> GetAgences(ClaimsPrincipal? claimsPrincipal = null);
    Task<AgenceFormData> GetEditAgence(string idAgence, ClaimsPrincipal? claimsPrincipal = null);
}
