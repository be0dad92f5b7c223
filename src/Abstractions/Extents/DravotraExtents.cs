/*
 * Two front helpers: one gives a principal's identity header, empty when it has no name, and the
 * other registers by reflection each class of an assembly marked with FrontServiceAttribute.
 */
using System.Reflection;
using System.Security.Claims;
using Dravotra.Abstractions.Attributes;
using Hydra.Http.Header;
using Microsoft.Extensions.DependencyInjection;

namespace Dravotra.Abstractions.Extents;

public static class DravotraExtents
{
    /// <summary>
    /// The identity headers that tell the server who calls: the principal's name as "Identifiant".
    /// </summary>
    public static IEnumerable<HttpHeader> GenerateHeaders(this ClaimsPrincipal claimsPrincipal)
        => [new HttpHeader("Identifiant", claimsPrincipal.Identity?.Name ?? "")];

    public static IServiceCollection AddFrontServices(this IServiceCollection services, Assembly assembly)
    {
        foreach (var type in assembly.GetTypes())
        {
            if (type.GetCustomAttribute<FrontServiceAttribute>() is { } attribute)
            {
                // Registered as itself, so it is resolved by its class and not by an interface.
                services.Add(new ServiceDescriptor(type, type, attribute.Lifetime));
            }
        }
        return services;
    }
}
