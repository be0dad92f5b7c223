/*
 * WooStok roles: Utilisateur, priority 1, is listed before Administrateur, priority 2.
 */
namespace Dravotra.Utilisateurs.Models.Roles.WooStok;

public class RUtilisateurWooStok() : AbstractDravotraRole(EDravotraTool.WooStok, "Utilisateur", 1);

public class RAdminWooStok() : AbstractDravotraRole(EDravotraTool.WooStok, "Administrateur", 2);
