/*
 * Holds one process-wide, settable server base URI, defaulting to "Undefined".
 */
namespace Dravotra.Communs.Front;

public static class DravotraUtilisateursConfig
{
    public static string ServerBaseUri { get; set; } = "Undefined";
}
