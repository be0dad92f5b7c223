/*
 * Three empty rights that serve as type markers in a role's Rights list.
 */
using Humbaba.Authorization;

namespace Dravotra.Utilisateurs.Models.Rights;

public class SetRoleROC : Right;

public class SetRoleSuperviseur : Right;

public class SetRoleSpecidev : Right;
