// Stand-in for the NavigationManager that a Blazor host hands in: it knows the app's base URI and nothing more.
using Microsoft.AspNetCore.Components;

namespace Stubs.Server;

public class StubNavigationManager : NavigationManager
{
    public StubNavigationManager(Uri baseUri) => Initialize(baseUri.AbsoluteUri, baseUri.AbsoluteUri);
}
