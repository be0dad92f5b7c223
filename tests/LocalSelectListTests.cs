using Dravotra.Utilisateurs.Front.Services;
using Dravotra.Utilisateurs.Models.Roles;
using Xunit;

namespace Tests;

public class LocalSelectListTests
{
    [Fact]
    public async Task EtatRolesAndKizeoListsAreBuiltLocally()
    {
        var annuaire = new AnnuaireService(null!, null!, null!);

        Assert.Equal([(true, "Activé"), (false, "Désactivé")],
            (await annuaire.GetEtatSelectDatas()).Select(s => (s.Value, s.DisplayName)));
        Assert.Equal([("Portail.RUtilisateurPortail", "Utilisateur"), ("Portail.RRocPortail", "ROC"),
                ("Portail.RSuperviseurPortail", "Superviseur"), ("Portail.RSpecidevPortail", "Specidev")],
            (await annuaire.GetRolePortailSelectDatas()).Select(s => (s.Value, s.DisplayName)));
        Assert.Equal([(EKizeoRole.Lecteur, "Lecture seule"), (EKizeoRole.Saisie, "Saisie des formulaires"),
                (EKizeoRole.Administrateur, "Administration")],
            (await annuaire.GetRoleKizeoSelectDatas()).Select(s => (s.Value, s.DisplayName)));
    }
}
