namespace Dravotra.EditUser.Lib.Abstractions.Dtos;

public class EditUserData
{
    public string? Id { get; set; }
    public string Nom { get; set; } = "";
    public string Prenom { get; set; } = "";
    public string Email { get; set; } = "";
    public string IdAgence { get; set; } = "";
    public string IdService { get; set; } = "";
    public string IdPoste { get; set; } = "";
}

public class ExistEmailData
{
    public bool Exist { get; set; }
}

/// <summary>
/// Why a user can't be disabled. Both members are required, so that another error body fails to read as one.
/// </summary>
public class CantDisableUser
{
    public required string IdUser { get; set; }
    public required string Motif { get; set; }
}
