using Microsoft.Extensions.DependencyInjection;

namespace Dravotra.Abstractions.Attributes;

/// <summary>
/// Marks a front class that AddFrontServices registers as itself, with this lifetime.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class FrontServiceAttribute(ServiceLifetime lifetime) : Attribute
{
    public ServiceLifetime Lifetime { get; } = lifetime;
}
