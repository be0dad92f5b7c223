/*
 * CarLoss roles: Utilisateur, priority 1, is listed before Administrateur, priority 2.
 */
namespace Dravotra.Utilisateurs.Models.Roles.CarLoss;

public class RUtilisateurCarLoss() : AbstractDravotraRole(EDravotraTool.CarLoss, "Utilisateur", 1);

public class RAdminCarLoss() : AbstractDravotraRole(EDravotraTool.CarLoss, "Administrateur", 2);
