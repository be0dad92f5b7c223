/*
 * Directory rows share a contact base of name, first name and email; the search row adds ids and
 * state, the export row the agency name and state.
 */
namespace Dravotra.Utilisateurs.Models.Dto.Annuaire;

public class UserContact
{
    public string Nom { get; set; } = "";
    public string Prenom { get; set; } = "";
    public string Email { get; set; } = "";
}

public class UserAnnuaire : UserContact
{
    public string Id { get; set; } = "";
    public string IdAgence { get; set; } = "";
    public bool Etat { get; set; }
}

public class ExportExcelAnnuaireData : UserContact
{
    /// <summary>
    /// The agency's name.
    /// </summary>
    public string Agence { get; set; } = "";
    public bool Etat { get; set; }
}
