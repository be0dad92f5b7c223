namespace Dravotra.Utilisateurs.Models.Dto.Filters;

public class AnnuaireFilterData
{
    public string? Search { get; set; }
    public string? IdAgence { get; set; }
    public bool? Etat { get; set; }
    /// <summary>
    /// Counted from 1.
    /// </summary>
    public int Page { get; set; } = 1;
    /// <summary>
    /// 0 gives every item.
    /// </summary>
    public int PageSize { get; set; }
}
