// Stand-in for Risk of Rain 2's game code (RoR2 assembly): projectiles, effects, catalogs, survivors, UI, networking.
using UnityEngine;
namespace RoR2
{
    public class NetworkUser : UnityEngine.Networking.NetworkBehaviour { }
    public class EffectDef { }
    public class ShakeEmitter : MonoBehaviour { }
    public enum SurvivorIndex { Count }
}
namespace RoR2.UI
{
    public class CharacterSelectController : MonoBehaviour { }
    public class HGHeaderNavigationController : MonoBehaviour { public struct Header { } }
    public class LoadoutPanelController : MonoBehaviour { }
    public class PauseScreenController : MonoBehaviour { }
}
namespace RoR2.UI.MainMenu
{
    public class BaseMainMenuScreen : MonoBehaviour { }
    public class MainMenuController : MonoBehaviour { }
}
namespace RoR2.Networking
{
    public class GameNetworkManager : UnityEngine.Networking.NetworkManager { }
}
namespace RoR2.Projectile
{
    public class ProjectileController : MonoBehaviour { }
}
namespace RoR2.Navigation
{
    public class MapNodeGroup : MonoBehaviour { }
}
namespace RoR2.Orbs
{
    public class LightningOrb { }
}
