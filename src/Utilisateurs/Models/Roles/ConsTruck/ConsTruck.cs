/*
 * ConsTruck has two roles: Utilisateur at priority 1, then Administrateur at priority 2.
 */
namespace Dravotra.Utilisateurs.Models.Roles.ConsTruck;

public class RUtilisateurConsTruck() : AbstractDravotraRole(EDravotraTool.ConsTruck, "Utilisateur", 1);

public class RAdminConsTruck() : AbstractDravotraRole(EDravotraTool.ConsTruck, "Administrateur", 2);
