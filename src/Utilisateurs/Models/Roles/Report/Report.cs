/*
 * Report roles: Utilisateur at priority 1 comes before Administrateur at priority 2.
 */
namespace Dravotra.Utilisateurs.Models.Roles.Report;

public class RUtilisateurReport() : AbstractDravotraRole(EDravotraTool.Report, "Utilisateur", 1);

public class RAdminReport() : AbstractDravotraRole(EDravotraTool.Report, "Administrateur", 2);
