// Stand-in for the game program (Risk of Rain 2 with BepInEx): boots the game and its plug-ins, then carries out the
// script's commands as the player and the game would, and prints what the player sees.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using BepInEx;
using RoR2;
using RoR2.Networking;
using RoR2.Projectile;
using RoR2.Skills;
using RoR2.UI;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

namespace Host
{
    public class Game
    {
        /// <summary>
        /// Time here moves in fixed steps of 1/60 second, whereas the real game's frame time
        /// varies. Seconds therefore rounds a duration to whole frames, with a minimum of one: 0.2
        /// s becomes 12 frames and 0.001 s becomes 1.
        /// </summary>
        private const int FramesPerSecond = 60;
        private static readonly string[] SlotNames = { "primary", "secondary", "utility", "special" };
        private static readonly string[] Buttons = { "skill1", "skill2", "skill3", "skill4", "jump", "sprint" };

        private GameNetworkManager m_networkManager;
        private GameObject m_mainMenu;
        private CharacterSelectController m_characterSelect;
        private PauseScreenController m_pauseScreen;
        private SurvivorDef m_survivor;
        private readonly Dictionary<int, SkillDef> m_loadout = new Dictionary<int, SkillDef>();
        private readonly List<CharacterMaster> m_players = new List<CharacterMaster>();
        private readonly List<CharacterMaster> m_monsters = new List<CharacterMaster>();
        private readonly HashSet<string> m_held = new HashSet<string>();
        private Vector3 m_move;
        private Vector3? m_aimPoint;
        private int m_soundsRead;
        private int m_logsRead;

        private CharacterBody Player => m_players.Count > 0 ? m_players[0].GetBody() : null;

        // As BepInEx in the game: content first, then each plug-in on its own GameObject, then the catalogs.
        public void Boot(string pluginPath)
        {
            NetworkServer.active = true;
            NetworkClient.active = true;
            GameContent.Build();
            Assembly plugin = Assembly.LoadFrom(pluginPath);
            foreach (Type type in plugin.GetTypes().Where(t => typeof(BaseUnityPlugin).IsAssignableFrom(t) && t.GetCustomAttribute<BepInPlugin>() != null))
            {
                BepInPlugin info = type.GetCustomAttribute<BepInPlugin>();
                new GameObject(info.Name).AddComponent(type);
                System.Console.WriteLine("Loaded plug-in " + info.Name + " " + info.Version + " (" + info.GUID + ")");
            }
            BodyCatalog.Init(GameContent.Bodies);
            SurvivorCatalog.Init(GameContent.Survivors);
            SkillCatalog.Init(GameContent.SkillDefs, GameContent.SkillFamilies);
            ProjectileCatalog.Init(GameContent.Projectiles);
            System.Console.WriteLine("Survivors: " + string.Join(", ", SurvivorCatalog.allSurvivorDefs.Select(s => s.bodyPrefab.name)));
            foreach (SkillFamily family in SkillCatalog.allSkillFamilies)
            {
                System.Console.WriteLine("Skill family " + family.name + ": " + string.Join(", ", family.variants.Select(v => v.skillDef.skillNameToken)));
            }
            System.Console.WriteLine("Projectiles: " + string.Join(", ", Enumerable.Range(0, ProjectileCatalog.projectilePrefabCount).Select(i => ProjectileCatalog.GetProjectilePrefab(i).name)));
            m_networkManager = new GameObject("NetworkManager").AddComponent<GameNetworkManager>();
            m_networkManager.OnClientConnect(new NetworkConnection());
            Tick(1);
        }

        public void Run(string line)
        {
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string rest = line.Substring(words[0].Length).Trim();
            switch (words[0])
            {
                case "menu": Menu(); break;
                case "select": Select(rest); break;
                case "tab": Tab(rest); break;
                case "click": Click(rest); break;
                case "loadout": Loadout(words[1], string.Join(" ", words.Skip(2))); break;
                case "ready": Ready(); break;
                case "respawn": Respawn(); break;
                case "spawn": Spawn(words[1], Vector(words, 2)); break;
                case "level": RequireRun(); TeamManager.instance.SetTeamLevel(TeamIndex.Player, uint.Parse(words[1])); Tick(1); break;
                case "hit": Hit(Number(words[1])); break;
                case "move": m_move = new Vector3(Number(words[1]), 0f, Number(words[2])); break;
                case "aim": m_aimPoint = Vector(words, 1); break;
                case "hold": if (words.Length > 2) { Hold(words[1], Number(words[2])); } else { SetButton(words[1], true); } break;
                case "release": SetButton(words[1], false); break;
                case "press": Hold(words[1], 1f / FramesPerSecond); break;
                case "wait": Tick(Seconds(Number(words[1]))); break;
                case "pause": Pause(); break;
                case "unpause": Unpause(); break;
                case "join": Join(); break;
                case "status": Status(); break;
                case "enemies": Enemies(); break;
                case "screen": Screen(); break;
                case "sounds": Sounds(); break;
                case "anim": Anim(); break;
                case "log": Log(); break;
                default: throw new GameException("unknown command " + words[0]);
            }
        }

        private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);
        private static Vector3 Vector(string[] words, int at) => new Vector3(Number(words[at]), Number(words[at + 1]), Number(words[at + 2]));
        private static int Seconds(float seconds) => Math.Max(1, (int)Math.Round(seconds * FramesPerSecond));
        private static string Format(Vector3 v) => string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", v.x, v.y, v.z);
        private static string Format(float f) => f.ToString("0.##", CultureInfo.InvariantCulture);

        // One frame: the local player's input reaches the body's input bank, then the engine runs the frame.
        private void Tick(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                CharacterBody body = Player;
                if (body != null && body.inputBank != null)
                {
                    InputBankTest input = body.inputBank;
                    // Input is written straight into the body's input bank each frame. In the
                    // game, the player's master controller fills the bank from the player's
                    // devices.
                    input.moveVector = m_move;
                    if (m_aimPoint.HasValue && m_aimPoint.Value != input.aimOrigin)
                    {
                        input.aimDirection = m_aimPoint.Value - input.aimOrigin;
                    }
                    input.skill1.PushState(m_held.Contains("skill1"));
                    input.skill2.PushState(m_held.Contains("skill2"));
                    input.skill3.PushState(m_held.Contains("skill3"));
                    input.skill4.PushState(m_held.Contains("skill4"));
                    input.jump.PushState(m_held.Contains("jump"));
                    input.sprint.PushState(m_held.Contains("sprint"));
                }
                Engine.Tick();
            }
        }

        private void Click(string text)
        {
            GUI.Click(text);
            Tick(1);
            if (!GUI.Recorded.Any(line => line.StartsWith("Button [") && line.EndsWith("] " + text)))
            {
                throw new GameException("no button " + text + " on screen");
            }
            Tick(1);
        }

        private void RequireRun()
        {
            if (RoR2.Run.instance == null)
            {
                throw new GameException("no run: 'ready' starts one");
            }
        }

        private void Menu()
        {
            CloseCharacterSelect();
            if (m_mainMenu == null)
            {
                m_mainMenu = GameContent.CreateMainMenu().gameObject;
            }
            Tick(1);
            System.Console.WriteLine("Main menu (effects: " + string.Join(", ", Enumerable.Range(0, EffectCatalog.effectCount).Select(i => EffectCatalog.GetEffectDef((EffectIndex)i).prefabName)) + ")");
        }

        private void Select(string survivorName)
        {
            if (m_characterSelect == null)
            {
                if (m_mainMenu != null)
                {
                    Object.Destroy(m_mainMenu);
                }
                EndRun();
                m_characterSelect = GameContent.CreateCharacterSelect();
                Tick(1);
            }
            SurvivorDef survivor = SurvivorCatalog.allSurvivorDefs.FirstOrDefault(s => s.bodyPrefab.name == survivorName + "Body" || s.name == survivorName);
            if (survivor == null)
            {
                throw new GameException("no survivor " + survivorName + "; survivors: " + string.Join(", ", SurvivorCatalog.allSurvivorDefs.Select(s => s.bodyPrefab.name)));
            }
            m_survivor = survivor;
            m_loadout.Clear();
            m_characterSelect.SelectSurvivor(survivor.survivorIndex);
            Tick(Seconds(0.2f));
            System.Console.WriteLine("Selected " + survivorName + " (body " + survivor.bodyPrefab.name + ")");
        }

        private HGHeaderNavigationController Headers()
        {
            if (m_characterSelect == null)
            {
                throw new GameException("character select is not open");
            }
            return m_characterSelect.GetComponentInChildren<HGHeaderNavigationController>();
        }

        private static string Label(HGHeaderNavigationController.Header header)
        {
            return header.headerButton.GetComponentInChildren<HGTextMeshProUGUI>().text;
        }

        private void Tab(string label)
        {
            HGHeaderNavigationController headers = Headers();
            HGHeaderNavigationController.Header[] found = headers.headers.Where(h => Label(h) == label || h.headerName == label).ToArray();
            if (found.Length == 0)
            {
                throw new GameException("no tab " + label);
            }
            headers.ChooseHeader(found[0].headerName);
            Tick(2);
        }

        // The loadout's skill slots of a body, in the order of SlotNames.
        private static GenericSkill[] Slots(GameObject body)
        {
            SkillLocator locator = body.GetComponent<SkillLocator>();
            return new[] { locator.primary, locator.secondary, locator.utility, locator.special };
        }

        private static string Health(HealthComponent health)
        {
            return "health " + Format(health.health) + " / " + Format(health.fullHealth) + (health.alive ? "" : " (dead)");
        }

        private static CharacterMaster NewMaster(string name, GameObject bodyPrefab, TeamIndex team)
        {
            GameObject masterObject = new GameObject(name);
            masterObject.AddComponent<Inventory>();
            CharacterMaster master = masterObject.AddComponent<CharacterMaster>();
            master.bodyPrefab = bodyPrefab;
            master.teamIndex = team;
            return master;
        }

        private void Loadout(string slot, string skillName)
        {
            if (m_survivor == null)
            {
                throw new GameException("no survivor selected");
            }
            int index = int.TryParse(slot, out int number) ? number - 1 : Array.IndexOf(SlotNames, slot.ToLowerInvariant());
            if (index < 0 || index >= SlotNames.Length)
            {
                throw new GameException("no skill slot " + slot);
            }
            SkillFamily.Variant[] variants = Slots(m_survivor.bodyPrefab)[index].skillFamily.variants;
            SkillDef skillDef = variants.Select(v => v.skillDef).FirstOrDefault(s => s != null && (s.skillNameToken == skillName || s.skillName == skillName));
            if (skillDef == null)
            {
                throw new GameException("no skill " + skillName + " in " + SlotNames[index] + "; choices: " + string.Join(", ", variants.Select(v => v.skillDef.skillNameToken)));
            }
            m_loadout[index] = skillDef;
            System.Console.WriteLine("Loadout " + SlotNames[index] + ": " + skillDef.skillNameToken);
        }

        private void CloseCharacterSelect()
        {
            if (m_characterSelect != null)
            {
                Object.Destroy(m_characterSelect.gameObject);
                m_characterSelect = null;
            }
        }

        // The player readies: the run starts and each player's master spawns its body.
        private void Ready()
        {
            if (m_characterSelect == null || m_survivor == null)
            {
                throw new GameException("select a survivor first");
            }
            m_characterSelect.ClientSetReady();
            CloseCharacterSelect();
            Tick(1);
            new GameObject("Run").AddComponent<RoR2.Run>();
            Tick(1);
            foreach (NetworkUser user in NetworkUser.readOnlyInstancesList)
            {
                AddPlayer(user);
            }
            Tick(Seconds(0.5f));
            System.Console.WriteLine("Run started: " + string.Join(", ", m_players.Select(p => p.GetBody().name)) + " spawned");
        }

        // Back to the lobby: the run in progress ends with its players' and monsters' bodies.
        private void EndRun()
        {
            if (RoR2.Run.instance == null)
            {
                return;
            }
            foreach (CharacterMaster master in m_players.Concat(m_monsters))
            {
                if (master.GetBody() != null)
                {
                    Object.Destroy(master.GetBody().gameObject);
                }
                Object.Destroy(master.gameObject);
            }
            m_players.Clear();
            m_monsters.Clear();
            Object.Destroy(RoR2.Run.instance.gameObject);
            Tick(1);
        }

        private void AddPlayer(NetworkUser user)
        {
            CharacterMaster master = NewMaster("PlayerMaster", m_survivor.bodyPrefab, TeamIndex.Player);
            m_players.Add(master);
            SpawnPlayerBody(master, user.isLocalPlayer, new Vector3(3f * (m_players.Count - 1), 0f, 0f));
        }

        private void SpawnPlayerBody(CharacterMaster master, bool local, Vector3 position)
        {
            CharacterBody body = master.SpawnBody(position, Quaternion.identity);
            // Authority is assigned directly here. In UNet, hasAuthority is a read-only property
            // that the network layer sets when the object is spawned with a client's authority.
            body.GetComponent<NetworkIdentity>().hasAuthority = local;
            if (local)
            {
                GenericSkill[] slots = Slots(body.gameObject);
                foreach (KeyValuePair<int, SkillDef> pick in m_loadout)
                {
                    slots[pick.Key].SetBaseSkill(pick.Value);
                }
            }
        }

        private void Respawn()
        {
            RequireRun();
            CharacterMaster master = m_players[0];
            CharacterBody old = master.GetBody();
            if (old != null && old.healthComponent.alive)
            {
                throw new GameException("the player is alive");
            }
            Vector3 position = old != null ? old.transform.position : Vector3.zero;
            if (old != null)
            {
                Object.Destroy(old.gameObject);
            }
            Tick(1);
            SpawnPlayerBody(master, true, new Vector3(position.x, 0f, position.z));
            Tick(Seconds(0.5f));
            System.Console.WriteLine("Respawned " + master.GetBody().name);
        }

        private void Spawn(string bodyName, Vector3 position)
        {
            RequireRun();
            GameObject prefab = BodyCatalog.GetBodyPrefab(BodyCatalog.FindBodyIndex(bodyName));
            if (prefab == null)
            {
                throw new GameException("no body " + bodyName);
            }
            CharacterMaster master = NewMaster("MonsterMaster", prefab, TeamIndex.Monster);
            m_monsters.Add(master);
            master.SpawnBody(position, Quaternion.identity);
            Tick(1);
            System.Console.WriteLine("Spawned " + bodyName + " at " + Format(position));
        }

        // A monster's attack lands on the player.
        private void Hit(float damage)
        {
            CharacterBody body = Player;
            if (body == null)
            {
                throw new GameException("no player body");
            }
            CharacterBody attacker = m_monsters.Select(m => m.GetBody()).FirstOrDefault(b => b != null);
            body.healthComponent.TakeDamage(new DamageInfo { damage = damage, attacker = attacker != null ? attacker.gameObject : null, position = body.transform.position, procCoefficient = 1f });
            Tick(1);
            System.Console.WriteLine("Hit for " + Format(damage) + ": " + Health(body.healthComponent));
        }

        private void Hold(string button, float seconds)
        {
            SetButton(button, true);
            Tick(Seconds(seconds) - 1);
            SetButton(button, false);
        }

        // A button or key goes down (and stays down until released) or up; one frame passes.
        private void SetButton(string button, bool down)
        {
            bool isButton = Buttons.Contains(button);
            KeyCode key = KeyCode.None;
            if (!isButton && !Enum.TryParse(button, out key))
            {
                throw new GameException("no button or key " + button);
            }
            if (!isButton)
            {
                Input.SetKey(key, down);
            }
            else if (down)
            {
                m_held.Add(button);
            }
            else
            {
                m_held.Remove(button);
            }
            Tick(1);
        }

        private void Pause()
        {
            if (m_pauseScreen == null)
            {
                m_pauseScreen = new GameObject("PauseScreen").AddComponent<PauseScreenController>();
            }
            Tick(1);
            System.Console.WriteLine("Paused");
        }

        private void Unpause()
        {
            if (m_pauseScreen != null)
            {
                Object.Destroy(m_pauseScreen.gameObject);
                m_pauseScreen = null;
            }
            Tick(2);
            System.Console.WriteLine("Unpaused");
        }

        // A second player connects; in a run, its body spawns too, owned by that player (no authority here).
        private void Join()
        {
            m_networkManager.OnClientConnect(new NetworkConnection());
            NetworkUser user = NetworkUser.readOnlyInstancesList.Last();
            if (RoR2.Run.instance != null)
            {
                AddPlayer(user);
            }
            Tick(Seconds(0.5f));
            System.Console.WriteLine("Player " + NetworkUser.readOnlyInstancesList.Count + " joined");
        }

        private void Status()
        {
            CharacterBody body = Player;
            if (body == null)
            {
                throw new GameException("no player body");
            }
            System.Console.WriteLine("Body " + body.name + " (" + body.baseNameToken + "): " + Health(body.healthComponent) + ", level " + Format(body.level));
            System.Console.WriteLine("Stats: damage " + Format(body.damage) + ", armor " + Format(body.armor) + ", attack speed " + Format(body.attackSpeed) + ", move speed " + Format(body.moveSpeed) + ", regen " + Format(body.regen) + ", jumps " + body.maxJumpCount + ", crit " + Format(body.crit));
            System.Console.WriteLine("Buffs: " + string.Join(", ", body.activeBuffsList.Select(b => b + " x" + body.GetBuffCount(b))));
            System.Console.WriteLine("States: " + string.Join(", ", body.GetComponents<EntityStateMachine>().Select(m => m.customName + " " + (m.state != null ? m.state.GetType().FullName : "none"))));
            System.Console.WriteLine("Position " + Format(body.transform.position) + ", velocity " + Format(body.characterMotor.velocity) + (body.characterMotor.isGrounded ? ", grounded" : ", airborne"));
            System.Console.WriteLine("Model: " + Looks(body.gameObject));
            System.Console.WriteLine("Skills: " + string.Join(", ", body.GetComponents<GenericSkill>().Select(s => (s.skillFamily != null ? s.skillFamily.name : s.skillName) + " = " + (s.skillDef != null ? s.skillDef.skillNameToken : "none"))));
            System.Console.WriteLine("Skill slots: " + string.Join(", ", Slots(body.gameObject).Select((s, i) => SlotNames[i] + " = " + (s != null && s.skillDef != null ? s.skillDef.skillNameToken : "none"))));
        }

        // What the player sees of a model: its shown skin and transformation parts, hair and eye materials, and the aura
        // beside it (auras are placed under the model's root).
        private static string Looks(GameObject model)
        {
            List<string> looks = model.GetComponentsInChildren<Transform>().Select(t => t.name).Where(n => (n.StartsWith("Skin_") && !n.Contains("_BP_")) || n.StartsWith("T_")).ToList();
            foreach (Renderer renderer in model.GetComponentsInChildren<Renderer>().Where(r => r.name.EndsWith("Hair") || r.name.EndsWith("_BP_HAIR") || r.name.EndsWith("_BP_EYES")))
            {
                looks.Add((renderer.name.EndsWith("_BP_EYES") ? "eyes " : "hair " + renderer.name + " ") + string.Join("/", renderer.sharedMaterials.Where(m => m != null).Select(m => m.name).Distinct()));
            }
            Material skin = model.GetComponentsInChildren<Renderer>().Where(r => r.name.EndsWith("_BP_HANDS")).SelectMany(r => r.sharedMaterials).FirstOrDefault(m => m != null);
            if (skin != null && (skin.color.g < 1f || skin.color.b < 1f))
            {
                looks.Add(string.Format(CultureInfo.InvariantCulture, "skin tint {0:0.##},{1:0.##},{2:0.##}", skin.color.r, skin.color.g, skin.color.b));
            }
            Transform root = model.transform.root;
            looks.AddRange(Enumerable.Range(0, root.childCount).Select(i => root.GetChild(i)).Where(t => t.name.StartsWith("Aura") && t.gameObject.activeInHierarchy).Select(t => "aura " + t.name));
            return string.Join(", ", looks);
        }

        private void Enemies()
        {
            foreach (CharacterMaster master in m_monsters)
            {
                CharacterBody body = master.GetBody();
                if (body != null)
                {
                    System.Console.WriteLine(body.name + ": " + Health(body.healthComponent) + " at " + Format(body.transform.position) + ", state " + string.Join(", ", body.GetComponents<EntityStateMachine>().Where(m => m.state != null).Select(m => m.state.GetType().Name)));
                }
            }
        }

        private void Screen()
        {
            if (m_mainMenu != null)
            {
                System.Console.WriteLine("[Main menu]");
            }
            if (m_characterSelect != null)
            {
                HGHeaderNavigationController headers = Headers();
                System.Console.WriteLine("[Character select] " + (m_survivor != null ? m_survivor.bodyPrefab.name : "") + " tabs: " + string.Join(" | ", headers.headers.Select((h, i) => i == headers.currentHeaderIndex ? "*" + Label(h) + "*" : Label(h))));
                SkillLocator.PassiveSkill passive = m_survivor != null ? m_survivor.bodyPrefab.GetComponent<SkillLocator>().passiveSkill : default;
                if (passive.enabled)
                {
                    System.Console.WriteLine("  Passive " + passive.skillNameToken + ": " + System.Text.RegularExpressions.Regex.Replace(passive.skillDescriptionToken, "<[^>]*>", "").Replace("\n", " "));
                }
                foreach (string row in m_characterSelect.GetComponentInChildren<LoadoutPanelController>().rowTexts)
                {
                    System.Console.WriteLine("  " + row);
                }
                GameObject display = m_characterSelect.characterDisplayPads[0].displayInstance;
                if (display != null)
                {
                    System.Console.WriteLine("  Display " + display.name + ": " + Looks(display));
                }
            }
            if (m_pauseScreen != null)
            {
                System.Console.WriteLine("[Paused]");
            }
            foreach (string line in GUI.Recorded)
            {
                System.Console.WriteLine(line);
            }
        }

        private void Sounds()
        {
            foreach (AkPostedEvent posted in AkSoundEngine.Posted.Skip(m_soundsRead))
            {
                System.Console.WriteLine("sound " + (posted.eventName ?? posted.eventId.ToString()) + " on " + posted.objectName);
            }
            m_soundsRead = AkSoundEngine.Posted.Count;
        }

        private static void Anim()
        {
            foreach (Animator animator in Object.FindObjectsOfType<Animator>())
            {
                string layers = string.Join(", ", animator.layers.Select((l, i) => "layer " + i + " " + l.state + " " + Format(l.time) + "s"));
                string parameters = string.Join(", ", animator.parameters.Select(p => p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
                System.Console.WriteLine("Animator " + animator.transform.root.name + "/" + animator.name + ": " + layers + (parameters.Length > 0 ? "; " + parameters : ""));
            }
        }

        private void Log()
        {
            foreach (string line in UnityEngine.Debug.Logs.Skip(m_logsRead))
            {
                System.Console.WriteLine("log " + line);
            }
            m_logsRead = UnityEngine.Debug.Logs.Count;
        }
    }
}
