// The start: starts the server stand-in, wires the front services as the app does, runs them and prints results.
using Dravotra.Utilisateurs.Abstractions.IServices;
using Dravotra.Utilisateurs.Front.Services;
using Dravotra.Utilisateurs.Models.Dto.Agences;
using Dravotra.Utilisateurs.Models.Dto.Filters;
using Example;
using Microsoft.Extensions.DependencyInjection;
using Stubs.Server;

await using var server = await StubServer.StartAsync();
Console.WriteLine($"Server stand-in on {server.BaseUri}");
using var provider = App.Wire(server.BaseUri);
// All services below come from this one scope, so a scoped service resolved twice is the same
// instance.
using var scope = provider.CreateScope();
var services = scope.ServiceProvider;
var login = services.GetRequiredService<ILoginService>();
var session = services.GetRequiredService<SessionService>();
var agences = services.GetRequiredService<IAgenceService>();
var annuaire = services.GetRequiredService<IAnnuaireService>();

var signIn = await login.Login("admin@example.org", "admin", "");
Console.WriteLine($"Sign in as admin@example.org: {(signIn.Succeeded ? "succeeded" : "refused")}");

await session.UpdateConnectedUserInfo();
var user = session.ConnectedUserInfo;
// Expire is a nullable UTC time; the u format prints it in sortable form, and null prints nothing.
Console.WriteLine($"Session: {user.Identifiant}, expires {user.Expire:u}");
foreach (var role in user.Roles)
{
    Console.WriteLine($"  role {session.GetRole(role.Tool, role.IdentityValue)?.IdentityName} in {role.IdentityValue}");
}

// A local function, so the list is printed before and after the save.
async Task ListAgences() => Console.WriteLine("Agencies: " + string.Join(", ", (await agences.GetAgences()).Select(a => $"{a.Id} {a.Nom}")));
await ListAgences();
await agences.EditAgence(new AgenceFormData { Nom = "Chambéry" });
Console.WriteLine("Saved a new agency: Chambéry");
await ListAgences();

// Page stays at its default 1, so this asks for the first ten matches.
var found = await annuaire.GetApiPanigationContainer(new AnnuaireFilterData { Search = "MARTIN", PageSize = 10 });
Console.WriteLine($"Directory search \"MARTIN\": {found.Total} found");
foreach (var u in found.Items)
{
    Console.WriteLine($"  {u.Prenom} {u.Nom} <{u.Email}>, agency {u.IdAgence}, {(u.Etat ? "enabled" : "disabled")}");
}

// The seeded admin holds the Specidev portal role in A1 and the Superviseur one in A2.
foreach (var idAgence in new[] { "A1", "A2" })
{
    var roles = await annuaire.GetRolePortailEditionUser(idAgence);
    Console.WriteLine($"Portal roles the user may assign in {idAgence}: {string.Join(", ", roles.Select(r => r.DisplayName))}");
}

await session.Logout();
Console.WriteLine($"Signed out: connected {(await login.GetConnectedUserInfo()).IsConnected}");
