/*
 * Role forms share one user, agency and role shape; the three empty subclasses only give each
 * tool's form its own type, and the dashboard row holds an id and name.
 */
namespace Dravotra.Utilisateurs.Models.Dto.GestionRoleDravotra;

public class EditRoleData
{
    public string IdUser { get; set; } = "";
    public string IdAgence { get; set; } = "";
    /// <summary>
    /// A role's IdentityName, null for none.
    /// </summary>
    public string? Role { get; set; }
}

public class EditRoleQHSEData : EditRoleData;

public class EditRoleOmsData : EditRoleData;

public class EditRolePortailData : EditRoleData;

public class TdBEditRolePortailViewModel
{
    public string Id { get; set; } = "";
    public string Nom { get; set; } = "";
}
