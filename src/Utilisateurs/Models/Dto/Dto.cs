/*
 * A generic outcome with an optional message, and a page of items with a total.
 */
namespace Dravotra.Utilisateurs.Models.Dto;

public class Result
{
    public bool Succeeded { get; set; }
    public string? Message { get; set; }
}

public class ApiPaginationContainer<T>
{
    public IEnumerable<T> Items { get; set; } = [];
    public int Total { get; set; }
}
