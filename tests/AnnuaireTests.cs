/*
 * Exercises the directory service against the stub server. It covers filtered and paged search,
 * the export with agency names, select lists that come from the server, and the portal roles that
 * can be assigned per agency. It also covers opening and saving the user form, turning a user off
 * and on, and how the server's refusals become typed exceptions. Tests that need extra users add
 * them through WithUsers before asserting.
 */
using Dravotra.EditUser.Lib.Abstractions.Dtos;
using Dravotra.EditUser.Lib.Abstractions.Exceptions;
using Dravotra.Utilisateurs.Front.Services;
using Dravotra.Utilisateurs.Models;
using Dravotra.Utilisateurs.Models.Dto.Annuaire;
using Dravotra.Utilisateurs.Models.Dto.Filters;
using ErrorHandler.Abstractions;

namespace Tests;

public class AnnuaireTests
{
    /// <summary>
    /// Adds each user with first name Jean and an email built from the name. No Id is set, so each
    /// call creates a user instead of editing one. It returns the same service instance so the test
    /// can keep using it.
    /// </summary>
    private static async Task<IAnnuaireService> WithUsers(Env env, params (string Nom, string IdAgence)[] users)
    {
        var annuaire = env.Get<IAnnuaireService>();
        foreach (var (nom, idAgence) in users)
        {
            await annuaire.AddOrEditUser(new EditUserData { Nom = nom, Prenom = "Jean", Email = $"{nom}@example.org", IdAgence = idAgence });
        }
        return annuaire;
    }

    [Fact]
    public async Task DirectorySearchIsFilteredThenPaged()
    {
        await using var env = await Env.Start();
        var annuaire = await WithUsers(env, ("Durand", "A1"), ("Dupont", "A2"), ("Duval", "A1"));

        // Worked case: "DU" matches Durand, Dupont and Duval. Agency A1 with the enabled state
        // keeps Durand and Duval, so Total is 2. With one item per page, page 2 holds only the
        // second of those, Duval.
        var page = await annuaire.GetApiPanigationContainer(new AnnuaireFilterData { Search = "DU", IdAgence = "A1", Etat = true, Page = 2, PageSize = 1 });

        Assert.Equal(2, page.Total);
        Assert.Equal("Duval", Assert.Single(page.Items).Nom);
    }

    [Fact]
    public async Task DirectoryExportNamesEachUsersAgency()
    {
        await using var env = await Env.Start();
        var annuaire = await WithUsers(env, ("Dupont", "A2"));

        // "example.org" matches every email, so the seeded Martin comes back along with Dupont.
        // Each row carries its agency's name rather than its id.
        var export = await annuaire.GetExportExcel(new AnnuaireFilterData { Search = "example.org" }, null!);

        Assert.Equal(2, export.Total);
        Assert.Equal([("Martin", "Lyon", true), ("Dupont", "Grenoble", true)], export.Items.Select(u => (u.Nom, u.Agence, u.Etat)));
    }

    [Fact]
    public async Task ServerSelectListsComeFromTheServer()
    {
        await using var env = await Env.Start();
        var annuaire = env.Get<IAnnuaireService>();
        static string Join(IEnumerable<SelectData<string>> items) => string.Join(",", items.Select(i => i.Value));

        // The agency list displays names while its values are ids, as the next line checks with
        // the same call.
        Assert.Equal(["Lyon", "Grenoble"], (await annuaire.GetAgenceSelectDatas()).Select(a => a.DisplayName));
        Assert.Equal("A1,A2", Join(await annuaire.GetAgenceSelectDatas()));
        Assert.Equal("P1,P2", Join(await annuaire.GetPosteSelectDatas()));
        Assert.Equal("S1,S2", Join(await annuaire.GetServiceSelectDatas()));
        // The by-agency and by-service lists are narrower than the full ones: only S2 comes back
        // for A2, and only T1 for S1.
        Assert.Equal("S2", Join(await annuaire.GetServiceSelectDatasByAgence("A2")));
        Assert.Equal("T1,T2", Join(await annuaire.GetTableauDeBordSelectDatas()));
        Assert.Equal("T1", Join(await annuaire.GetTableauDeBordSelectDatasByService("S1")));
        Assert.Equal("ST1,ST2", Join(await annuaire.GetSousTraitantSelectDatas()));
        Assert.Equal("C1,C2", Join(await annuaire.GetTypeContratSelectDatas()));
    }

    [Theory]
    [InlineData("A1", "Utilisateur,ROC,Superviseur,Specidev")]
    [InlineData("A2", "Utilisateur,ROC")]
    [InlineData("A9", "Utilisateur")]
    public async Task PortalRolesToAssignFollowTheSessionsRoleInTheAgency(string idAgence, string expected)
    {
        await using var env = await Env.Start();
        // Loads the admin's per-agency roles into the session, because the roles offered depend on
        // them. The admin has no role in A9, so only Utilisateur is offered there.
        await env.Get<SessionService>().UpdateConnectedUserInfo();

        var roles = await env.Get<IAnnuaireService>().GetRolePortailEditionUser(idAgence);

        Assert.Equal(expected, string.Join(",", roles.Select(r => r.DisplayName)));
    }

    [Fact]
    public async Task UserFormIsOpenedSavedAndChecked()
    {
        await using var env = await Env.Start();
        var annuaire = env.Get<IAnnuaireService>();

        var form = await annuaire.GetUserForm("U1");
        Assert.Equal(Env.Admin, form.Email);
        form.IdPoste = "P2";
        await annuaire.AddOrEditUser(form);

        Assert.Equal("P2", (await annuaire.GetUserForm("U1")).IdPoste);
        await Assert.ThrowsAsync<HttpRequestException>(() => annuaire.AddOrEditUser(new EditUserData { Id = "U9", Nom = "Inconnu" }));
        // When the admin's own id U1 is passed as the one to ignore, the email is not counted as
        // taken. With nothing to ignore, the next line finds it taken.
        Assert.False((await annuaire.GetExistEmail(Env.Admin, "U1")).Exist);
        Assert.True((await annuaire.GetExistEmail(Env.Admin, null!)).Exist);
        Assert.Equal(["A1", "A2"], await annuaire.GetAgenceIdsEnabledByUser("U1", "A1"));
        Assert.Equal(Env.Admin, Assert.Single(await annuaire.GetAdminContacts("A2")).Email);
    }

    [Fact]
    public async Task UserIsDisabledThenEnabledInAnAgency()
    {
        await using var env = await Env.Start();
        var annuaire = await WithUsers(env, ("Durand", "A1"));
        async Task<UserAnnuaire> Durand() => Assert.Single((await annuaire.GetApiPanigationContainer(new AnnuaireFilterData { Search = "Durand" })).Items);
        var idUser = (await Durand()).Id;

        // The last argument names the agency in which the user's state is toggled. Durand belongs
        // to A1.
        await annuaire.ToggleEtatUser(false, idUser, "A1");
        Assert.False((await Durand()).Etat);
        await annuaire.ToggleEtatUser(true, idUser, "A1");
        Assert.True((await Durand()).Etat);
    }

    [Fact]
    public async Task ToggleRefusalsThrowWhatTheServerSaid()
    {
        await using var env = await Env.Start();
        var annuaire = env.Get<IAnnuaireService>();

        // The admin U1 cannot be disabled. The server's refusal arrives as CantDisableUser data,
        // and its reason also becomes the exception message.
        var refusal = await Assert.ThrowsAsync<CantDisableUserException>(() => annuaire.ToggleEtatUser(false, "U1", "A1"));
        Assert.Equal("U1", refusal.CantDisableUser.IdUser);
        Assert.Equal(refusal.CantDisableUser.Motif, refusal.Message);
        // Other refusals surface as ErrorDataException with the server's ErrorData. Its second
        // value is true for an unknown user and false for an unknown agency.
        var unknownUser = await Assert.ThrowsAsync<ErrorDataException>(() => annuaire.ToggleEtatUser(true, "U9", "A1"));
        Assert.Equal(new ErrorData("Utilisateur inconnu", true), unknownUser.ErrorData);
        var unknownAgence = await Assert.ThrowsAsync<ErrorDataException>(() => annuaire.ToggleEtatUser(true, "U1", "A9"));
        Assert.Equal(new ErrorData("Agence inconnue", false), unknownAgence.ErrorData);
    }
}
