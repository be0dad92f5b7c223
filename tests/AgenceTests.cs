/*
 * Checks the agency service through a fresh Env. The first test opens an agency's edit form,
 * renames it, adds a new agency and checks the listing order. The second test has no signed-in
 * session and checks that saving fails unless the admin principal is passed along with the call.
 */
using System.Security.Claims;
using Dravotra.Utilisateurs.Models.Dto.Agences;

namespace Tests;

public class AgenceTests
{
    /// <summary>
    /// Carries only the seeded admin's name as its Name claim, which is enough for the service to
    /// act for that user when no session exists.
    /// </summary>
    private static readonly ClaimsPrincipal AdminPrincipal = new(new ClaimsIdentity([new Claim(ClaimTypes.Name, Env.Admin)], "test"));

    [Fact]
    public async Task AgenciesAreListedOpenedAndSaved()
    {
        await using var env = await Env.Start();
        var agences = env.Get<IAgenceService>();

        var form = await agences.GetEditAgence("A1", AdminPrincipal);
        Assert.Equal("Lyon", form.Nom);
        form.Nom = "Lyon Centre";
        await agences.EditAgence(form);
        // A form with no id is stored as another agency, and the listing shows it after the seeded
        // ones.
        await agences.EditAgence(new AgenceFormData { Nom = "Annecy" });

        Assert.Equal(["Lyon Centre", "Grenoble", "Annecy"], (await agences.GetAgences()).Select(a => a.Nom));
    }

    [Fact]
    public async Task WithoutSessionOnlyThePrincipalsHeadersLetTheAgencyBeSaved()
    {
        await using var env = await Env.Start(signIn: false);
        var agences = env.Get<IAgenceService>();

        await Assert.ThrowsAsync<HttpRequestException>(() => agences.EditAgence(new AgenceFormData { Nom = "Annecy" }));
        Assert.Equal(["Lyon", "Grenoble"], (await agences.GetAgences()).Select(a => a.Nom));

        await agences.EditAgence(new AgenceFormData { Nom = "Annecy" }, AdminPrincipal);
        Assert.Equal(["Lyon", "Grenoble", "Annecy"], (await agences.GetAgences(AdminPrincipal)).Select(a => a.Nom));
    }
}
