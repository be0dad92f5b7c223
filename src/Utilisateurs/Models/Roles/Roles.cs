/*
 * Defines the tools, the Kizeo roles with their Description labels, and the base of every tool
 * role, whose IdentityName joins tool and class name, as in Portail.RSpecidevPortail. The factory
 * works by reflection over the base class's assembly: it instantiates each concrete subclass and
 * keeps those of one tool, or rebuilds one role from a stored full type name with the identity
 * value it holds on.
 */
using System.ComponentModel;
using Humbaba.Authorization;

namespace Dravotra.Utilisateurs.Models.Roles;

public enum EDravotraTool
{
    Portail,
    CarLoss,
    ConsTruck,
    CreSus,
    LogIk,
    OMs,
    Report,
    Qhse,
    SoPlanning,
    WooStok
}

public enum EKizeoRole
{
    [Description("Lecture seule")]
    Lecteur,
    [Description("Saisie des formulaires")]
    Saisie,
    [Description("Administration")]
    Administrateur
}

/// <summary>
/// A role of one tool, named "Tool.ClassName"; the lower the priority, the earlier it is listed.
/// </summary>
public abstract class AbstractDravotraRole(EDravotraTool tool, string displayName, int priority) : Role
{
    public EDravotraTool Tool { get; } = tool;
    public override string IdentityName => $"{Tool}.{GetType().Name}";
    public string DisplayName { get; } = displayName;
    public int Priority { get; } = priority;
}

public static class DravotraRoleFactory
{
    /// <summary>
    /// One instance of each concrete role class of the tool.
    /// </summary>
    public static IEnumerable<AbstractDravotraRole> GetRolesByTool(EDravotraTool tool)
        => typeof(AbstractDravotraRole).Assembly.GetTypes()
            .Where(t => !t.IsAbstract && t.IsSubclassOf(typeof(AbstractDravotraRole)))
            .Select(t => (AbstractDravotraRole)Activator.CreateInstance(t)!)
            .Where(r => r.Tool == tool);

    public static AbstractDravotraRole MakeRole(string fullName, string? identityValue)
    {
        // GetType with true throws for an unknown name instead of giving null.
        var role = (AbstractDravotraRole)Activator.CreateInstance(typeof(AbstractDravotraRole).Assembly.GetType(fullName, true)!)!;
        role.IdentityValue = identityValue;
        return role;
    }
}
