using Dravotra.Utilisateurs.Models.Roles;

namespace Dravotra.Utilisateurs.Models.Entities;

public class UserRole
{
    public EDravotraTool Tool { get; set; }
    /// <summary>
    /// The role class's full type name.
    /// </summary>
    public string FullName { get; set; } = "";
    /// <summary>
    /// The agency id the role holds on.
    /// </summary>
    public string IdentityValue { get; set; } = "";
}
