/*
 * Declares three compile-time string constants identifying, naming and versioning the plugin.
 */
namespace CardLoaderMod;

public static class PluginInfo
{
    /// <summary>
    /// The identifier and the display name hold the same string.
    /// </summary>
    public const string PLUGIN_GUID = "StarterSideDecks";
    public const string PLUGIN_NAME = "StarterSideDecks";
    public const string PLUGIN_VERSION = "1.0.0";
}
