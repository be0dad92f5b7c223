/*
 * SoPlanning has two roles: Utilisateur at priority 1, then Administrateur at priority 2.
 */
namespace Dravotra.Utilisateurs.Models.Roles.SoPlanning;

public class RUtilisateurSoPlanning() : AbstractDravotraRole(EDravotraTool.SoPlanning, "Utilisateur", 1);

public class RAdminSoPlanning() : AbstractDravotraRole(EDravotraTool.SoPlanning, "Administrateur", 2);
