// Stand-in for R2API (the Risk of Rain 2 modding API): types the mod uses.
namespace R2API
{
    public class AssetBundleResourcesProvider { }
}
namespace R2API.Utils
{
    public static class Reflection { }
}
namespace R2API.AssetPlus
{
    public static class SoundBanks { }
}
namespace R2API.Utils
{
    [System.AttributeUsage(System.AttributeTargets.Class)] public sealed class R2APISubmoduleDependency : System.Attribute { public R2APISubmoduleDependency(params string[] submodules) { } }
}
