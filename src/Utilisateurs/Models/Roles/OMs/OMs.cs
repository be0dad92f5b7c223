/*
 * OMs roles: Utilisateur, priority 1, is listed before Administrateur, priority 2.
 */
namespace Dravotra.Utilisateurs.Models.Roles.OMs;

public class RUtilisateurOMs() : AbstractDravotraRole(EDravotraTool.OMs, "Utilisateur", 1);

public class RAdminOMs() : AbstractDravotraRole(EDravotraTool.OMs, "Administrateur", 2);
