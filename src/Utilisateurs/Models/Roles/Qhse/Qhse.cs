/*
 * Qhse roles: Utilisateur, priority 1, is listed before Administrateur, priority 2.
 */
namespace Dravotra.Utilisateurs.Models.Roles.Qhse;

public class RUtilisateurQhse() : AbstractDravotraRole(EDravotraTool.Qhse, "Utilisateur", 1);

public class RAdminQhse() : AbstractDravotraRole(EDravotraTool.Qhse, "Administrateur", 2);
