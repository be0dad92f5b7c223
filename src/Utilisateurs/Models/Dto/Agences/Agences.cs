/*
 * Agency form, whose Id is nullable, and agency list row, whose Id is never null.
 */
namespace Dravotra.Utilisateurs.Models.Dto.Agences;

public class AgenceFormData
{
    public string? Id { get; set; }
    public string Nom { get; set; } = "";
}

public class AgenceViewData
{
    public string Id { get; set; } = "";
    public string Nom { get; set; } = "";
}
