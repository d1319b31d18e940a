// Stand-in for Risk of Rain 2's own content (the game's prefabs and screens), built in code: the Commando body and its
// display, a monster body to fight, the Mage's lightning bomb, the main menu and the character select screen.
using System.Collections.Generic;
using EntityStates;
using R2API.Utils;
using RoR2;
using RoR2.Orbs;
using RoR2.Projectile;
using RoR2.Skills;
using RoR2.UI;
using RoR2.UI.MainMenu;
using UnityEngine;
using UnityEngine.Networking;

namespace Host
{
    // A body's first state, as the game's spawn states: it hands over to the main state once the body has started.
    public class SpawnState : EntityState
    {
        public override void FixedUpdate()
        {
            outer.SetNextStateToMain();
        }
    }

    public static class GameContent
    {
        public static readonly List<GameObject> Bodies = new List<GameObject>();
        public static readonly List<SurvivorDef> Survivors = new List<SurvivorDef>();
        public static readonly List<SkillDef> SkillDefs = new List<SkillDef>();
        public static readonly List<SkillFamily> SkillFamilies = new List<SkillFamily>();
        public static readonly List<GameObject> Projectiles = new List<GameObject>();

        // What the game loads before the plug-ins: everything they may ask Resources for.
        public static void Build()
        {
            GameObject commando = CreateBody("CommandoBody", "COMMANDO_BODY_NAME", 110f, 33f, 0f, 12f);
            commando.GetComponent<CharacterBody>().baseJumpCount = 1;
            string[] commandoSkills = { "Double Tap", "Phase Round", "Tactical Dive", "Suppressive Fire" };
            GenericSkill[] slots = new GenericSkill[4];
            for (int i = 0; i < 4; i++)
            {
                slots[i] = commando.AddComponent<GenericSkill>();
                SkillFamily family = ScriptableObject.CreateInstance<SkillFamily>();
                family.name = "Commando" + i;
                SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
                skillDef.skillName = skillDef.skillNameToken = commandoSkills[i];
                // All four Commando slots start the bare BaseSkillState, which does nothing when
                // it runs. In the game, each Commando skill enters its own firing or dodging
                // state.
                skillDef.activationState = new SerializableEntityStateType(typeof(BaseSkillState));
                family.variants = new[] { new SkillFamily.Variant { skillDef = skillDef } };
                Reflection.SetFieldValue(slots[i], "_skillFamily", family);
                SkillDefs.Add(skillDef);
                SkillFamilies.Add(family);
            }
            SkillLocator skillLocator = commando.AddComponent<SkillLocator>();
            skillLocator.primary = slots[0];
            skillLocator.secondary = slots[1];
            skillLocator.utility = slots[2];
            skillLocator.special = slots[3];
            Resources.Register("prefabs/characterbodies/commandobody", commando);

            GameObject display = Prefab("CommandoDisplay");
            GameObject displayModel = Child(display, "mdlCommandoDualies");
            displayModel.AddComponent<Animator>();
            Child(displayModel, "CommandoMesh").AddComponent<SkinnedMeshRenderer>();
            Child(displayModel, "GunMesh").AddComponent<MeshRenderer>();
            Resources.Register("prefabs/characterdisplays/commandodisplay", display);
            Survivors.Add(new SurvivorDef { name = "Commando", bodyPrefab = commando, displayPrefab = display, unlockableName = "" });

            GameObject golem = CreateBody("GolemBody", "GOLEM_BODY_NAME", 480f, 144f, 20f, 20f);
            golem.GetComponent<TeamComponent>().teamIndex = TeamIndex.Monster;

            Resources.Register("prefabs/crosshair/simpledotcrosshair", Prefab("SimpleDotCrosshair"));
            Resources.Register("SpawnCards/HelperPrefab", Prefab("HelperPrefab"));
            Projectiles.Add(CreateMageLightningBombProjectile());
        }

        // The Mage's lightning bomb, which the plug-in clones for its own projectiles.
        private static GameObject CreateMageLightningBombProjectile()
        {
            GameObject ghost = Prefab("MageLightningBombGhost");
            ghost.AddComponent<ProjectileGhostController>();

            GameObject projectile = Prefab("MageLightningBombProjectile");
            projectile.AddComponent<NetworkIdentity>();
            projectile.AddComponent<ProjectileController>().ghostPrefab = ghost;
            projectile.AddComponent<ProjectileDamage>();
            ProjectileSimple simple = projectile.AddComponent<ProjectileSimple>();
            simple.velocity = 40f;
            simple.lifetime = 5f;
            ProjectileImpactExplosion explosion = projectile.AddComponent<ProjectileImpactExplosion>();
            explosion.blastRadius = 5f;
            explosion.blastDamageCoefficient = 1f;
            explosion.destroyOnEnemy = true;
            explosion.destroyOnWorld = true;
            explosion.lifetime = 3f;
            ProjectileProximityBeamController beam = projectile.AddComponent<ProjectileProximityBeamController>();
            beam.attackInterval = 0.15f;
            beam.attackRange = 10f;
            beam.damageCoefficient = 0.3f;
            beam.listClearInterval = 1f;
            beam.lightningType = LightningOrb.LightningType.MageLightning;
            projectile.AddComponent<SphereCollider>().radius = 0.5f;
            projectile.AddComponent<Rigidbody>();
            projectile.AddComponent<AkEvent>();
            Resources.Register("prefabs/projectiles/MageLightningBombProjectile", projectile);
            return projectile;
        }

        private static GameObject Prefab(string name)
        {
            return new GameObject(name) { isPrefab = true };
        }

        private static GameObject Child(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            return child;
        }

        // A character body with the components the game's bodies carry, its model and a hurt box on the entityPrecise layer.
        private static GameObject CreateBody(string name, string nameToken, float maxHealth, float levelMaxHealth, float armor, float damage)
        {
            GameObject body = Prefab(name);
            body.AddComponent<NetworkIdentity>();
            CharacterBody characterBody = body.AddComponent<CharacterBody>();
            characterBody.baseNameToken = nameToken;
            characterBody.baseMaxHealth = maxHealth;
            characterBody.levelMaxHealth = levelMaxHealth;
            characterBody.baseArmor = armor;
            characterBody.baseDamage = damage;
            characterBody.levelDamage = damage * 0.2f;
            HealthComponent healthComponent = body.AddComponent<HealthComponent>();
            body.AddComponent<TeamComponent>().teamIndex = TeamIndex.Player;
            body.AddComponent<InputBankTest>();
            body.AddComponent<CharacterMotor>();
            body.AddComponent<KinematicCharacterController.KinematicCharacterMotor>();
            body.AddComponent<CameraTargetParams>();
            body.AddComponent<SfxLocator>();
            body.AddComponent<NetworkStateMachine>();
            EntityStateMachine bodyMachine = body.AddComponent<EntityStateMachine>();
            bodyMachine.customName = "Body";
            bodyMachine.initialStateType = new SerializableEntityStateType(typeof(SpawnState));
            bodyMachine.mainStateType = new SerializableEntityStateType(typeof(GenericCharacterMain));
            EntityStateMachine weaponMachine = body.AddComponent<EntityStateMachine>();
            weaponMachine.customName = "Weapon";
            weaponMachine.mainStateType = new SerializableEntityStateType(typeof(EntityState));
            CharacterDeathBehavior death = body.AddComponent<CharacterDeathBehavior>();
            death.deathStateMachine = bodyMachine;
            death.deathState = new SerializableEntityStateType(typeof(EntityState)); // the dead body no longer acts
            body.AddComponent<SetStateOnHurt>().targetStateMachine = bodyMachine;
            body.AddComponent<CapsuleCollider>();

            GameObject modelBase = Child(body, "ModelBase");
            GameObject model = Child(modelBase, "mdl" + name.Replace("Body", ""));
            CharacterDirection direction = body.AddComponent<CharacterDirection>();
            direction.targetTransform = modelBase.transform;
            direction.modelAnimator = model.AddComponent<Animator>();
            model.AddComponent<CharacterModel>();
            Child(model, name + "Mesh").AddComponent<SkinnedMeshRenderer>();
            HurtBoxGroup hurtBoxGroup = model.AddComponent<HurtBoxGroup>();
            GameObject hurtBoxObject = Child(model, "HurtBox");
            hurtBoxObject.layer = LayerIndex.entityPrecise.intVal;
            CapsuleCollider hurtBoxCollider = hurtBoxObject.AddComponent<CapsuleCollider>();
            hurtBoxCollider.center = new Vector3(0f, 1f, 0f);
            hurtBoxCollider.radius = 0.5f;
            hurtBoxCollider.height = 2f;
            HurtBox hurtBox = hurtBoxObject.AddComponent<HurtBox>();
            hurtBox.healthComponent = healthComponent;
            hurtBox.hurtBoxGroup = hurtBoxGroup;
            hurtBoxGroup.hurtBoxes = new[] { hurtBox };
            hurtBoxGroup.mainHurtBox = hurtBox;
            Bodies.Add(body);
            return body;
        }

        public static MainMenuController CreateMainMenu()
        {
            GameObject menu = new GameObject("MainMenu");
            menu.SetActive(false);
            MainMenuController controller = menu.AddComponent<MainMenuController>();
            controller.titleMenuScreen = Child(menu, "TitleMenu").AddComponent<BaseMainMenuScreen>();
            menu.SetActive(true);
            return controller;
        }

        // The character select screen: its header tabs, the local display pad and the loadout panel.
        public static CharacterSelectController CreateCharacterSelect()
        {
            GameObject screen = new GameObject("CharacterSelect");
            screen.SetActive(false);
            CharacterSelectController controller = screen.AddComponent<CharacterSelectController>();
            controller.characterDisplayPads[0].padTransform = Child(screen, "CharacterPad").transform;
            Child(screen, "LoadoutPanel").AddComponent<LoadoutPanelController>();
            HGHeaderNavigationController headers = Child(screen, "Headers").AddComponent<HGHeaderNavigationController>();
            string[] names = { "Overview", "Skills", "Loadout" };
            headers.headers = new HGHeaderNavigationController.Header[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                GameObject button = Child(headers.gameObject, names[i] + "Button");
                button.AddComponent<HGButton>();
                Child(button, "ButtonText").AddComponent<HGTextMeshProUGUI>();
                button.AddComponent<LanguageTextMeshController>().token = names[i];
                headers.headers[i] = new HGHeaderNavigationController.Header { headerName = names[i], headerButton = button.GetComponent<HGButton>(), headerRoot = Child(screen, names[i] + "Panel") };
            }
            screen.SetActive(true);
            return controller;
        }
    }
}
