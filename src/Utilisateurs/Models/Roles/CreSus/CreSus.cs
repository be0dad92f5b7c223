/*
 * CreSus roles: Utilisateur, priority 1, is listed before Administrateur, priority 2.
 */
namespace Dravotra.Utilisateurs.Models.Roles.CreSus;

public class RUtilisateurCreSus() : AbstractDravotraRole(EDravotraTool.CreSus, "Utilisateur", 1);

public class RAdminCreSus() : AbstractDravotraRole(EDravotraTool.CreSus, "Administrateur", 2);
