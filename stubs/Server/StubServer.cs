// Stand-in for the users server that the front services call: a minimal-API app on 127.0.0.1 over an in-memory
// store, seeded afresh at each start. Sign-in and MFA are a plain stand-in of a sign-in service: the MFA code is
// the user's shared key itself, and reset mails go to Outbox.
using Dravotra.EditUser.Lib.Abstractions.Dtos;
using Dravotra.Utilisateurs.Models;
using Dravotra.Utilisateurs.Models.Dto;
using Dravotra.Utilisateurs.Models.Dto.Agences;
using Dravotra.Utilisateurs.Models.Dto.Annuaire;
using Dravotra.Utilisateurs.Models.Dto.Filters;
using Dravotra.Utilisateurs.Models.Dto.GestionRoleDravotra;
using Dravotra.Utilisateurs.Models.Dto.Login;
using Dravotra.Utilisateurs.Models.Entities;
using Dravotra.Utilisateurs.Models.Roles;
using Dravotra.Utilisateurs.Models.Roles.Portail;
using ErrorHandler.Abstractions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Logging;

namespace Stubs.Server;

public sealed class StubServer : IAsyncDisposable
{
    private class Item(string id, string nom, string? parent = null)
    {
        public string Id = id, Nom = nom;
        public string? Parent = parent;
    }

    private class User(EditUserData data, params string[] enabledAgences)
    {
        public EditUserData Data = data;
        public string Password = "";
        public HashSet<string> EnabledAgences = [.. enabledAgences];
        public List<UserRole> Roles = [];
        public bool Mfa;
        public string? SharedKey;
    }

    private record Credentials(string Identifiant, string Password, string? MfaCode, string? Token);

    private readonly WebApplication _app;
    private readonly List<Item> _agences = [new("A1", "Lyon"), new("A2", "Grenoble")];
    private readonly List<Item> _services = [new("S1", "Travaux Lyon", "A1"), new("S2", "Travaux Grenoble", "A2")];
    private readonly List<Item> _tableauxDeBord = [new("T1", "Chantiers Lyon", "S1"), new("T2", "Chantiers Grenoble", "S2")];
    private readonly List<Item> _postes = [new("P1", "Conducteur de travaux"), new("P2", "Chef d'équipe")];
    private readonly List<Item> _sousTraitants = [new("ST1", "Terrassements Martin"), new("ST2", "Électricité Roux")];
    private readonly List<Item> _typesContrat = [new("C1", "CDI"), new("C2", "CDD")];
    private readonly List<User> _users = [];
    private readonly Dictionary<string, (User User, DateTime Expire)> _sessions = [];
    private readonly Dictionary<string, User> _tokens = [];
    private readonly Dictionary<string, User> _resetTokens = [];

    public Uri BaseUri => new(_app.Urls.First() + "/");

    /// <summary>
    /// The mailbox stand-in: each password reset mail sent, as its address and reset token.
    /// </summary>
    public List<(string Email, string Token)> Outbox { get; } = [];

    public static async Task<StubServer> StartAsync()
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        var server = new StubServer(builder.Build());
        await server._app.StartAsync();
        return server;
    }

    public async ValueTask DisposeAsync()
    {
        await _app.StopAsync();
        await _app.DisposeAsync();
    }

    private StubServer(WebApplication app)
    {
        _app = app;
        var admin = new User(new EditUserData
        {
            Id = "U1", Nom = "Martin", Prenom = "Alice", Email = "admin@example.org", IdAgence = "A1", IdService = "S1", IdPoste = "P1"
        }, "A1", "A2") { Password = "admin" };
        admin.Roles.Add(new UserRole { Tool = EDravotraTool.Portail, FullName = typeof(RSpecidevPortail).FullName!, IdentityValue = "A1" });
        admin.Roles.Add(new UserRole { Tool = EDravotraTool.Portail, FullName = typeof(RSuperviseurPortail).FullName!, IdentityValue = "A2" });
        _users.Add(admin);

        var login = app.MapGroup("/Server/Login");
        login.MapPost("Login", (Credentials form, HttpContext context) =>
        {
            var user = ByEmail(form.Identifiant);
            if (user is null || user.Password != form.Password)
                return new LoginResult { Message = "Identifiant ou mot de passe incorrect" };
            if (user.Mfa && form.MfaCode != user.SharedKey)
                return new LoginResult { RequiresMfa = true };
            var id = NewId();
            var expire = DateTime.UtcNow.AddMinutes(30);
            _sessions[id] = (user, expire);
            context.Response.Cookies.Append("session", id, new CookieOptions { Expires = expire, HttpOnly = true });
            return new LoginResult { Succeeded = true };
        });
        login.MapGet("Logout", (HttpContext context) =>
        {
            _sessions.Remove(context.Request.Cookies["session"] ?? "");
            context.Response.Cookies.Delete("session");
        });
        login.MapGet("GetConnectedUserInfo", (HttpContext context) =>
            Session(context) is { } session ? Info(session.User, session.Expire) : new ConnectedUserInfo());
        login.MapGet("GenerateToken", (HttpContext context) =>
        {
            if (Session(context) is not { } session)
                return Results.Unauthorized();
            var token = NewId();
            _tokens[token] = session.User;
            return Results.Ok(new TokenResult { Token = token });
        });
        login.MapPost("GetConnectedUserInfoByToken", ([FromBody] string token) =>
            _tokens.GetValueOrDefault(token) is { } user ? Info(user, null) : new ConnectedUserInfo());
        login.MapPost("RevokeUserTokens", ([FromBody] string token) =>
        {
            if (!_tokens.TryGetValue(token, out var user))
                return Outcome(false);
            foreach (var (other, owner) in _tokens)
            {
                if (owner == user)
                    _tokens.Remove(other);
            }
            return Outcome(true);
        });
        login.MapGet("RequestPassword", (string email) =>
        {
            if (ByEmail(email) is { } user)
            {
                var token = NewId();
                _resetTokens[token] = user;
                Outbox.Add((user.Data.Email, token));
            }
        });
        login.MapPost("ResetPassword", (Credentials form) =>
        {
            if (_resetTokens.GetValueOrDefault(form.Token ?? "") is not { } user || user != ByEmail(form.Identifiant))
                return Outcome(false);
            _resetTokens.Remove(form.Token!);
            user.Password = form.Password;
            return Outcome(true);
        });

        var authenticator = app.MapGroup("/Server/Authenticator");
        authenticator.MapGet("GetAuthenticatorInfos", (HttpContext context) => Session(context)?.User is { } user
            ? Results.Ok(new AuthenticatorInfo { IsEnabled = user.Mfa, SharedKey = user.SharedKey ??= NewId() })
            : Results.Unauthorized());
        authenticator.MapPost("EnableMFA", ([FromBody] string code, HttpContext context) =>
        {
            var user = Session(context)?.User;
            if (user?.SharedKey is null || user.SharedKey != code)
                return Outcome(false);
            user.Mfa = true;
            return Outcome(true);
        });
        authenticator.MapGet("DisableFor", (string identifiant) =>
        {
            var user = ByEmail(identifiant);
            user?.Mfa = false;
            return Outcome(user is not null);
        });

        var agence = app.MapGroup("/Server/Agence");
        agence.MapGet("GetAgences", () => _agences.Select(a => new AgenceViewData { Id = a.Id, Nom = a.Nom }));
        agence.MapGet("GetEditAgence", (string idAgence) =>
            _agences.Find(a => a.Id == idAgence) is { } a ? new AgenceFormData { Id = a.Id, Nom = a.Nom } : null);
        agence.MapPost("EditAgence", (AgenceFormData form, HttpContext context) =>
        {
            // The caller is known by its session cookie or by the identity header.
            if (Session(context) is null && ByEmail(context.Request.Headers["Identifiant"]) is null)
                return Results.Unauthorized();
            if (string.IsNullOrEmpty(form.Id))
                _agences.Add(new(NewId(), form.Nom));
            else if (_agences.Find(a => a.Id == form.Id) is { } a)
                a.Nom = form.Nom;
            return Results.Ok();
        });

        var annuaire = app.MapGroup("/Server/Annuaire");
        annuaire.MapPost("GetApiPanigationContainer", (AnnuaireFilterData filter) =>
        {
            var users = Filter(filter).ToList();
            var page = filter.PageSize == 0 ? users : users.Skip((filter.Page - 1) * filter.PageSize).Take(filter.PageSize);
            return new ApiPaginationContainer<UserAnnuaire>
            {
                Total = users.Count,
                Items = page.Select(u => new UserAnnuaire
                {
                    Id = u.Data.Id!, Nom = u.Data.Nom, Prenom = u.Data.Prenom, Email = u.Data.Email, IdAgence = u.Data.IdAgence, Etat = Etat(u)
                }).ToList()
            };
        });
        annuaire.MapPost("GetExportExcel", (AnnuaireFilterData filter) =>
        {
            var items = Filter(filter).Select(u => new ExportExcelAnnuaireData
            {
                Nom = u.Data.Nom, Prenom = u.Data.Prenom, Email = u.Data.Email, Etat = Etat(u),
                Agence = _agences.Find(a => a.Id == u.Data.IdAgence)?.Nom ?? ""
            }).ToList();
            return new ApiPaginationContainer<ExportExcelAnnuaireData> { Items = items, Total = items.Count };
        });
        annuaire.MapPost("GetAgenceSelectDatas", () => Select(_agences));
        annuaire.MapPost("GetPosteSelectDatas", () => Select(_postes));
        annuaire.MapPost("GetServiceSelectDatas", () => Select(_services));
        annuaire.MapPost("GetServiceSelectDatasByAgence", (string idAgence) => Select(_services.Where(s => s.Parent == idAgence)));
        annuaire.MapPost("GetTableauDeBordSelectDatas", () => Select(_tableauxDeBord));
        annuaire.MapPost("GetTableauDeBordSelectDatasByService", (string serviceId) =>
            Select(_tableauxDeBord.Where(t => t.Parent == serviceId)));
        annuaire.MapPost("GetSousTraitantSelectDatas", () => Select(_sousTraitants));
        annuaire.MapPost("GetTypeContratSelectDatas", () => Select(_typesContrat));
        annuaire.MapGet("GetUserForm", (string idUser) => Find(idUser)?.Data);
        annuaire.MapPost("AddOrEditUser", (EditUserData form) =>
        {
            if (string.IsNullOrEmpty(form.Id))
            {
                form.Id = NewId();
                _users.Add(new(form, form.IdAgence));
            }
            else if (Find(form.Id) is { } user)
            {
                user.Data = form;
            }
            else
            {
                return Results.NotFound();
            }
            return Results.Ok();
        });
        annuaire.MapGet("ToggleEtatUser", (bool etat, string idUser, string idAgence) =>
        {
            if (Find(idUser) is not { } user)
                return Results.NotFound(new ErrorData("Utilisateur inconnu", true));
            if (!_agences.Exists(a => a.Id == idAgence))
                return Results.Text("Agence inconnue", statusCode: StatusCodes.Status400BadRequest);
            if (!etat && HasPortailRights(user, idAgence))
                return Results.BadRequest(new CantDisableUser
                {
                    IdUser = idUser, Motif = "L'utilisateur administre le portail de cette agence"
                });
            if (etat)
                user.EnabledAgences.Add(idAgence);
            else
                user.EnabledAgences.Remove(idAgence);
            return Results.Ok();
        });
        annuaire.MapGet("GetExistEmail", (string email, string? idUser) => new ExistEmailData
        {
            Exist = _users.Any(u => u.Data.Id != idUser && string.Equals(u.Data.Email, email, StringComparison.OrdinalIgnoreCase))
        });
        annuaire.MapGet("GetAgenceIdsEnabledByUser", (string idUser) => Find(idUser)?.EnabledAgences);
        annuaire.MapGet("GetAdminContacts", (string idAgence) => _users.Where(u => HasPortailRights(u, idAgence))
            .Select(u => new UserContact { Nom = u.Data.Nom, Prenom = u.Data.Prenom, Email = u.Data.Email }));

        var roles = app.MapGroup("/Server/GestionRoleDravotra");
        MapRoleForm<EditRoleQHSEData>(roles, "QHSE", EDravotraTool.Qhse);
        MapRoleForm<EditRoleOmsData>(roles, "OMS", EDravotraTool.OMs);
        MapRoleForm<EditRolePortailData>(roles, "Portail", EDravotraTool.Portail);
        roles.MapGet("GetTdBEditRolePortailByAgence", (string idAgence) => _tableauxDeBord
            .Where(t => _services.Exists(s => s.Id == t.Parent && s.Parent == idAgence))
            .Select(t => new TdBEditRolePortailViewModel { Id = t.Id, Nom = t.Nom }));
    }

    private void MapRoleForm<T>(RouteGroupBuilder group, string name, EDravotraTool tool) where T : EditRoleData, new()
    {
        group.MapGet($"GetRole{name}Form", (string idUser, string idAgence) => Find(idUser) is { } user
            ? new T
            {
                IdUser = idUser, IdAgence = idAgence,
                Role = user.Roles.Where(r => r.Tool == tool && r.IdentityValue == idAgence)
                    .Select(r => DravotraRoleFactory.MakeRole(r.FullName, idAgence).IdentityName).FirstOrDefault()
            }
            : null);
        group.MapPost($"EditRole{name}", (T form) =>
        {
            if (Find(form.IdUser) is not { } user)
                return Results.NotFound();
            user.Roles.RemoveAll(r => r.Tool == tool && r.IdentityValue == form.IdAgence);
            if (DravotraRoleFactory.GetRolesByTool(tool).FirstOrDefault(r => r.IdentityName == form.Role) is { } role)
                user.Roles.Add(new UserRole { Tool = tool, FullName = role.GetType().FullName!, IdentityValue = form.IdAgence });
            return Results.Ok();
        });
    }

    private static string NewId() => Guid.NewGuid().ToString("N");

    private static Result Outcome(bool succeeded) => new() { Succeeded = succeeded };

    private static IEnumerable<SelectData<string>> Select(IEnumerable<Item> items)
        => items.Select(i => new SelectData<string> { Value = i.Id, DisplayName = i.Nom });

    private static ConnectedUserInfo Info(User user, DateTime? expire)
        => new() { IsConnected = true, Identifiant = user.Data.Email, Expire = expire, Roles = user.Roles };

    private User? Find(string? idUser) => _users.Find(u => u.Data.Id == idUser);

    private User? ByEmail(string? email) => _users.Find(u => string.Equals(u.Data.Email, email, StringComparison.OrdinalIgnoreCase));

    private (User User, DateTime Expire)? Session(HttpContext context)
        => context.Request.Cookies["session"] is { } id && _sessions.TryGetValue(id, out var session) && session.Expire > DateTime.UtcNow
            ? session
            : null;

    /// <summary>
    /// Enabled means enabled in the user's home agency.
    /// </summary>
    private static bool Etat(User user) => user.EnabledAgences.Contains(user.Data.IdAgence);

    private static bool HasPortailRights(User user, string idAgence) => user.Roles.Any(r =>
        r.Tool == EDravotraTool.Portail && r.IdentityValue == idAgence && DravotraRoleFactory.MakeRole(r.FullName, idAgence).Rights.Length > 0);

    private IEnumerable<User> Filter(AnnuaireFilterData filter) => _users.Where(u =>
        (string.IsNullOrEmpty(filter.Search)
            || new[] { u.Data.Nom, u.Data.Prenom, u.Data.Email }.Any(s => s.Contains(filter.Search, StringComparison.OrdinalIgnoreCase)))
        && (string.IsNullOrEmpty(filter.IdAgence) || u.Data.IdAgence == filter.IdAgence)
        && (filter.Etat is null || filter.Etat == Etat(u)));
}
