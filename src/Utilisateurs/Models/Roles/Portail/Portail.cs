/*
 * Portal roles in priority order 1 to 4; only Superviseur and Specidev grant rights, Superviseur
 * just SetRoleROC and Specidev all three.
 */
using Dravotra.Utilisateurs.Models.Rights;

namespace Dravotra.Utilisateurs.Models.Roles.Portail;

public class RUtilisateurPortail() : AbstractDravotraRole(EDravotraTool.Portail, "Utilisateur", 1);

public class RRocPortail() : AbstractDravotraRole(EDravotraTool.Portail, "ROC", 2);

public class RSuperviseurPortail() : AbstractDravotraRole(EDravotraTool.Portail, "Superviseur", 3)
{
    public override Type[] Rights => [typeof(SetRoleROC)];
}

public class RSpecidevPortail() : AbstractDravotraRole(EDravotraTool.Portail, "Specidev", 4)
{
    public override Type[] Rights => [typeof(SetRoleROC), typeof(SetRoleSuperviseur), typeof(SetRoleSpecidev)];
}
