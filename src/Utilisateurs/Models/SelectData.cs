/*
 * One dropdown option: a typed value and the text shown for it.
 */
namespace Dravotra.Utilisateurs.Models;

public class SelectData<T>
{
    public T Value { get; set; } = default!;
    public string DisplayName { get; set; } = "";
}
