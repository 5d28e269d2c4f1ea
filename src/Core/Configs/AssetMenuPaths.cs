/*
 * Asset-menu path prefixes; config classes append their type name to them.
 */
namespace Core.Configs
{
    public static class AssetMenuPaths
    {
        public const string GameConfigurationsMain = "MainGameConfiguration/";
        public const string GameConfigurations = "GameConfigurations/";
    }
}
