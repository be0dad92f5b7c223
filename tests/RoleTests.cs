/*
 * Checks the role management service for each tool. One test reads the admin's portal role in A1,
 * saves portal, QHSE and OMS roles, and reads them back. It also checks that an unknown user gives
 * a null form but a failed save. A second test checks which dashboards are offered when editing
 * portal roles for an agency.
 */
using Dravotra.Utilisateurs.Models.Dto.GestionRoleDravotra;

namespace Tests;

public class RoleTests
{
    [Fact]
    public async Task RoleFormsAreOpenedAndSavedPerTool()
    {
        await using var env = await Env.Start();
        var roles = env.Get<IGestionRoleDravotraService>();

        Assert.Equal("Portail.RSpecidevPortail", (await roles.GetRolePortailForm("U1", "A1"))?.Role);
        await roles.EditRolePortail(new EditRolePortailData { IdUser = "U1", IdAgence = "A1", Role = "Portail.RRocPortail" });
        await roles.EditRoleQHSE(new EditRoleQHSEData { IdUser = "U1", IdAgence = "A1", Role = "Qhse.RAdminQhse" });
        await roles.EditRoleOMS(new EditRoleOmsData { IdUser = "U1", IdAgence = "A2", Role = "OMs.RUtilisateurOMs" });

        Assert.Equal("Portail.RRocPortail", (await roles.GetRolePortailForm("U1", "A1"))?.Role);
        Assert.Equal("Qhse.RAdminQhse", (await roles.GetRoleQHSEForm("U1", "A1"))?.Role);
        Assert.Equal("OMs.RUtilisateurOMs", (await roles.GetRoleOMSForm("U1", "A2"))?.Role);
        // Reading a role for an unknown user yields null rather than throwing, unlike the two
        // saves below.
        Assert.Null(await roles.GetRoleQHSEForm("U9", "A1"));
        await Assert.ThrowsAsync<HttpRequestException>(() => roles.EditRolePortail(new EditRolePortailData { IdUser = "U9", IdAgence = "A1" }));
        await Assert.ThrowsAsync<HttpRequestException>(() => roles.EditRoleOMS(new EditRoleOmsData { IdUser = "U9", IdAgence = "A1" }));
    }

    [Fact]
    public async Task PortalRoleDashboardsAreThoseOfTheAgencysServices()
    {
        await using var env = await Env.Start();

        var dashboards = await env.Get<IGestionRoleDravotraService>().GetTdBEditRolePortailByAgence("A2");

        Assert.Equal([("T2", "Chantiers Grenoble")], dashboards.Select(d => (d.Id, d.Nom)));
    }
}
