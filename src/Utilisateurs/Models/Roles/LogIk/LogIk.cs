/*
 * LogIk roles: Utilisateur at priority 1 comes before Administrateur at priority 2.
 */
namespace Dravotra.Utilisateurs.Models.Roles.LogIk;

public class RUtilisateurLogIk() : AbstractDravotraRole(EDravotraTool.LogIk, "Utilisateur", 1);

public class RAdminLogIk() : AbstractDravotraRole(EDravotraTool.LogIk, "Administrateur", 2);
