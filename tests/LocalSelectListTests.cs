/*
 * Checks that the state, portal role and Kizeo role select lists come back with fixed values,
 * labels and order. The test runs without signing in to show these lists need no session.
 */
using Dravotra.Utilisateurs.Models.Roles;

namespace Tests;

public class LocalSelectListTests
{
    [Fact]
    public async Task EtatRolesAndKizeoListsAreBuiltLocally()
    {
        await using var env = await Env.Start(signIn: false);
        var annuaire = env.Get<IAnnuaireService>();

        Assert.Equal([(true, "Activé"), (false, "Désactivé")],
            (await annuaire.GetEtatSelectDatas()).Select(s => (s.Value, s.DisplayName)));
        // Portal role values are tool-prefixed role names, while the labels are short.
        Assert.Equal([("Portail.RUtilisateurPortail", "Utilisateur"), ("Portail.RRocPortail", "ROC"),
                ("Portail.RSuperviseurPortail", "Superviseur"), ("Portail.RSpecidevPortail", "Specidev")],
            (await annuaire.GetRolePortailSelectDatas()).Select(s => (s.Value, s.DisplayName)));
        Assert.Equal([(EKizeoRole.Lecteur, "Lecture seule"), (EKizeoRole.Saisie, "Saisie des formulaires"),
                (EKizeoRole.Administrateur, "Administration")],
            (await annuaire.GetRoleKizeoSelectDatas()).Select(s => (s.Value, s.DisplayName)));
    }
}
