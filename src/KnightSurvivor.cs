/*
 * Builds the Knight's body, skills, skins, AI master and hitboxes on top of SurvivorBase. The
 * overridden properties supply body stats, language token keys, renderer materials and asset
 * names. InitializeCharacter then runs every setup step in a fixed order. Most later steps read
 * bodyPrefab, prefabCharacterModel and assetBundle, whose setters are protected, so they come
 * after base.InitializeCharacter. Skills choose the entity state machine they run on by name, so
 * the "Body" and "Weapon" names created in InitializeEntityStateMachines must match the names
 * passed to CreateSpell and CreateDash.
 */
using System.Collections.Generic;
using KnightMod.Modules;
using KnightMod.Modules.Characters;
using RoR2;
using UnityEngine;
using UnityEngine.Rendering;

namespace KnightMod.Survivors.Knight
{
    public class KnightSurvivor : SurvivorBase<KnightSurvivor>
    {
        /// <summary>
        /// Every language token key in this class is this prefix followed by a suffix, such as the
        /// prefix plus "NAME" for the body name. The same value is returned as survivorTokenPrefix.
        /// </summary>
        public const string KNIGHT_PREFIX = "ZALRIVO_KNIGHT_";

        /// <summary>
        /// These names link the hitbox groups made in CreateHitboxes to the skill states that look
        /// them up.
        /// </summary>
        public const string HitboxNail = "NailGroup";
        public const string HitboxUp = "UpSlashGroup";
        public const string HitboxDown = "DownSlashGroup";

        // indices into baseRendererInfos
        private const int OutlineRendererIndex = 4;

        public override string assetBundleName => "knightbundle";

        public override string bodyName => "KnightBody";
        public override string masterName => "KnightMonsterMaster";
        public override string modelPrefabName => "mdlKnight";
        public override string displayPrefabName => "KnightDisplay";

        public override string survivorTokenPrefix => KNIGHT_PREFIX;

        /// <summary>
        /// This is expression-bodied, so each read builds a new BodyInfo and loads the portrait,
        /// crosshair and pod prefab again. The 110 health and 12 damage are base values before any
        /// level scaling.
        /// </summary>
        public override BodyInfo bodyInfo => new BodyInfo
        {
            bodyName = bodyName,
            bodyNameToken = KNIGHT_PREFIX + "NAME",
            subtitleNameToken = KNIGHT_PREFIX + "SUBTITLE",

            characterPortrait = assetBundle.LoadAsset<Texture>("texKnightIcon"),
            bodyColor = new Color(0.85f, 0.88f, 0.95f),
            sortPosition = 101,

            crosshair = Asset.LoadCrosshair("Standard"),
            podPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/NetworkedObjects/SurvivorPod"),

            maxHealth = 110f,
            healthRegen = 1f,
            armor = 0f,

            damage = 12f,

            moveSpeed = 7.5f,
            jumpCount = 2,

            cameraParamsVerticalOffset = 1.3f,
            cameraParamsDepth = -10
        };

        /// <summary>
        /// Each read creates a new array and loads the materials again. AdditionalBodySetup later
        /// reaches into baseRendererInfos at index 0 (the first entry here, the cloak on "Model")
        /// and at OutlineRendererIndex 4 (the fifth entry, "OutlineModel"). Reordering these
        /// entries means changing those indices to match.
        /// </summary>
        public override CustomRendererInfo[] customRendererInfos => new CustomRendererInfo[]
        {
            new CustomRendererInfo
            {
                childName = "Model",
                material = Materials.LoadMaterial(assetBundle, "matKnightCloak")
            },
            new CustomRendererInfo
            {
                childName = "ShellModel",
                material = Materials.LoadMaterial(assetBundle, "matKnightShell")
            },
            new CustomRendererInfo
            {
                childName = "BlackModel",
                material = Materials.LoadMaterial(assetBundle, "matKnightBlack")
            },
            new CustomRendererInfo
            {
                childName = "NailModel",
                material = Materials.LoadMaterial(assetBundle, "matKnightNail")
            },
            new CustomRendererInfo
            {
                childName = "OutlineModel",
                material = Materials.LoadMaterial(assetBundle, "matKnightOutline"),
                ignoreOverlays = true
            }
        };

        /// <summary>
        /// Reads a static field that KnightUnlockables.Init fills, which is why InitializeCharacter
        /// calls that Init first.
        /// </summary>
        public override UnlockableDef characterUnlockableDef => KnightUnlockables.characterUnlockableDef;

        /// <summary>
        /// Returns a new KnightItemDisplays instance on every read.
        /// </summary>
        public override ItemDisplaysBase itemDisplays => new KnightItemDisplays();

        public override AssetBundle assetBundle { get; protected set; }
        public override GameObject bodyPrefab { get; protected set; }
        public override CharacterBody prefabCharacterBody { get; protected set; }
        public override GameObject characterModelObject { get; protected set; }
        public override CharacterModel prefabCharacterModel { get; protected set; }
        public override GameObject displayPrefab { get; protected set; }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void InitializeCharacter()
        {
            // Runs ahead of base.InitializeCharacter, not among the module inits below, because
            // characterUnlockableDef depends on it.
            KnightUnlockables.Init();

            base.InitializeCharacter();

            KnightStates.Init();
            KnightTokens.Init();
            // The asset and buff modules receive assetBundle only after the base setup, which is
            // the point where this method first uses the bundle.
            KnightAssets.Init(assetBundle);
            KnightBuffs.Init(assetBundle);

            // The order matters: state machines exist before the skills that name them, and skins
            // are built before AdditionalBodySetup alters the renderer materials they share.
            InitializeEntityStateMachines();
            InitializeSkills();
            InitializeSkins();
            InitializeCharacterMaster();

            AdditionalBodySetup();

            // Hooks are installed last, once the body prefab, skills and assets they may refer to
            // are in place.
            KnightHooks.Init();
        }

        private void AdditionalBodySetup()
        {
            // Turns off culling on the cloak material through the Materials helper. The cloak is
            // the first renderer info, as listed first in customRendererInfos.
            Materials.SetCull(prefabCharacterModel.baseRendererInfos[0].defaultMaterial, false);
            // The outline renderer's "_Cull" shader property is set to CullMode.Back, and its
            // shadows are switched off so the outline mesh adds no shadow of its own.
            prefabCharacterModel.baseRendererInfos[OutlineRendererIndex].defaultMaterial.SetInt("_Cull", (int)CullMode.Back);
            prefabCharacterModel.baseRendererInfos[OutlineRendererIndex].defaultShadowCastingMode = ShadowCastingMode.Off;

            CreateHitboxes();
        }

        private void CreateHitboxes()
        {
            // Hitbox boxes and swing points are parented to the model root, so every position and
            // size below is in model space.
            GameObject model = prefabCharacterModel.gameObject;
            ChildLocator locator = model.GetComponent<ChildLocator>();

            // Each vector pair is a box centre and its size. The nail box, for example, sits 0.9
            // up and 1.5 forward and measures 3 by 2.4 by 3. The down-slash box is centred below
            // the origin at -0.9 and is the largest of the three.
            AddHitboxGroup(model, HitboxNail, new Vector3(0f, 0.9f, 1.5f), new Vector3(3f, 2.4f, 3f));
            AddHitboxGroup(model, HitboxUp, new Vector3(0f, 2.4f, 0.6f), new Vector3(3f, 3f, 2.8f));
            AddHitboxGroup(model, HitboxDown, new Vector3(0f, -0.9f, 0.8f), new Vector3(4f, 4.2f, 4.2f));

            // These named points go into the model's ChildLocator so the skill states can find
            // them by name. AddLocatorChild skips any name that is already mapped.
            AddLocatorChild(locator, model.transform, "SwingCenter", new Vector3(0f, 0.9f, 1f));
            AddLocatorChild(locator, model.transform, "SwingUp", new Vector3(0f, 2.2f, 0.6f));
            AddLocatorChild(locator, model.transform, "SwingDown", new Vector3(0f, -0.2f, 0.3f));
        }

        /// <summary>
        /// Creates one empty child whose localScale encodes the box size, then registers it under
        /// groupName through Prefabs.SetupHitBoxGroup. Calling this twice with the same name
        /// creates a second box object.
        /// </summary>
        private static void AddHitboxGroup(GameObject model, string groupName, Vector3 center, Vector3 size)
        {
            Transform box = new GameObject(groupName + "Box").transform;
            box.SetParent(model.transform, false);
            box.localPosition = center;
            box.localRotation = Quaternion.identity;
            box.localScale = size;

            Prefabs.SetupHitBoxGroup(model, groupName, box);
        }

        private static void AddLocatorChild(ChildLocator locator, Transform parent, string childName, Vector3 localPosition)
        {
            // Returns without any change when the model has no ChildLocator, or when the name
            // already resolves. This keeps repeated setup from adding duplicate pairs.
            if (!locator || locator.FindChild(childName)) return;

            Transform child = new GameObject(childName).transform;
            child.SetParent(parent, false);
            child.localPosition = localPosition;

            // transformPairs is an array, so it is copied into a list, with null treated as empty.
            // The new pair is appended and a fresh array is written back, keeping the existing
            // pairs in their order.
            List<ChildLocator.NameTransformPair> pairs = new List<ChildLocator.NameTransformPair>(locator.transformPairs ?? System.Array.Empty<ChildLocator.NameTransformPair>());
            pairs.Add(new ChildLocator.NameTransformPair { name = childName, transform = child });
            locator.transformPairs = pairs.ToArray();
        }

        public override void InitializeEntityStateMachines()
        {
            Prefabs.ClearEntityStateMachines(bodyPrefab);

            // "Body" is the main machine, starting in SpawnTeleporterState and idling in
            // GenericCharacterMain. Focus, DesolateDive and both dashes run here, replacing the
            // normal movement state while they are active.
            Prefabs.AddMainEntityStateMachine(bodyPrefab, "Body", typeof(EntityStates.GenericCharacterMain), typeof(EntityStates.SpawnTeleporterState));
            // The primary slash, Vengeful Spirit and Howling Wraiths run on "Weapon", so they do
            // not take over the Body machine.
            Prefabs.AddEntityStateMachine(bodyPrefab, "Weapon", null, null, true, true);
            Prefabs.AddEntityStateMachine(bodyPrefab, "Weapon2", null, null, true, true);
        }

        public override void InitializeSkills()
        {
            // Generic skills are cleared first, then each slot gets its family in turn.
            Skills.ClearGenericSkills(bodyPrefab);

            AddPassiveSkill();
            AddPrimarySkills();
            AddSecondarySkills();
            AddUtilitySkills();
            AddSpecialSkills();
        }

        private void AddPassiveSkill()
        {
            bodyPrefab.GetComponent<SkillLocator>().passiveSkill = new SkillLocator.PassiveSkill
            {
                enabled = true,
                skillNameToken = KNIGHT_PREFIX + "PASSIVE_NAME",
                skillDescriptionToken = KNIGHT_PREFIX + "PASSIVE_DESCRIPTION",
                icon = assetBundle.LoadAsset<Sprite>("texPassiveIcon")
            };
        }

        private void AddPrimarySkills()
        {
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Primary);

            RoR2.Skills.SteppedSkillDef nailSlash = Skills.CreateSkillDef<RoR2.Skills.SteppedSkillDef>(new SkillDefInfo(
                "KnightNail",
                KNIGHT_PREFIX + "PRIMARY_NAIL_NAME",
                KNIGHT_PREFIX + "PRIMARY_NAIL_DESCRIPTION",
                assetBundle.LoadAsset<Sprite>("texNailIcon"),
                new EntityStates.SerializableEntityStateType(typeof(SkillStates.NailSlash)),
                "Weapon",
                true));
            // With two steps, successive uses of NailSlash alternate between step 0 and step 1.
            nailSlash.stepCount = 2;
            // If the primary is not used again within 0.4 seconds of a slash ending,
            // SteppedSkillDef goes back to the first step.
            nailSlash.stepGraceDuration = 0.4f;

            Skills.AddPrimarySkills(bodyPrefab, nailSlash);
        }

        /// <summary>
        /// Every spell holds one stock, consumes one per cast and regains it after cooldown
        /// seconds. The priority defaults to Skill and mustKeyPress defaults to true. The result is
        /// a SoulSkillDef instead of a plain SkillDef.
        /// </summary>
        private SoulSkillDef CreateSpell(string name, string tokenKey, string icon, System.Type state, string machine, float cooldown, EntityStates.InterruptPriority priority = EntityStates.InterruptPriority.Skill, bool mustKeyPress = true)
        {
            return Skills.CreateSkillDef<SoulSkillDef>(new SkillDefInfo
            {
                skillName = name,
                skillNameToken = KNIGHT_PREFIX + tokenKey + "_NAME",
                skillDescriptionToken = KNIGHT_PREFIX + tokenKey + "_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>(icon),
                activationState = new EntityStates.SerializableEntityStateType(state),
                activationStateMachineName = machine,
                interruptPriority = priority,
                baseRechargeInterval = cooldown,
                baseMaxStock = 1,
                rechargeStock = 1,
                requiredStock = 1,
                stockToConsume = 1,
                fullRestockOnAssign = true,
                mustKeyPress = mustKeyPress,
                isCombatSkill = true,
                cancelSprintingOnActivation = true
            });
        }

        private void AddSecondarySkills()
        {
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Secondary);

            // All three spells share a 0.5-second cooldown. Focus passes mustKeyPress false so
            // holding the key can start it, and Focus itself polls the same key to decide when to
            // stop.
            Skills.AddSecondarySkills(bodyPrefab,
                CreateSpell("KnightVengefulSpirit", "SECONDARY_SPIRIT", "texVengefulSpiritIcon", typeof(SkillStates.VengefulSpirit), "Weapon", 0.5f),
                CreateSpell("KnightHowlingWraiths", "SECONDARY_WRAITHS", "texHowlingWraithsIcon", typeof(SkillStates.HowlingWraiths), "Weapon", 0.5f),
                CreateSpell("KnightFocus", "SECONDARY_FOCUS", "texFocusIcon", typeof(SkillStates.Focus), "Body", 0.5f, mustKeyPress: false));
        }

        private RoR2.Skills.SkillDef CreateDash(string name, string tokenKey, string icon, System.Type state, float cooldown)
        {
            // A cooldown of zero or less makes the dash free: both requiredStock and
            // stockToConsume become 0. Mothwing passes 0f, so it can be used on every key press.
            // Shade Cloak uses one stock and waits shadeCloakCooldown.
            bool infinite = cooldown <= 0f;

            // Dashes run on "Body" at PrioritySkill and are not combat skills. They keep sprint
            // active instead of cancelling it.
            return Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = name,
                skillNameToken = KNIGHT_PREFIX + tokenKey + "_NAME",
                skillDescriptionToken = KNIGHT_PREFIX + tokenKey + "_DESCRIPTION",
                skillIcon = assetBundle.LoadAsset<Sprite>(icon),
                activationState = new EntityStates.SerializableEntityStateType(state),
                activationStateMachineName = "Body",
                interruptPriority = EntityStates.InterruptPriority.PrioritySkill,
                baseRechargeInterval = cooldown,
                baseMaxStock = 1,
                rechargeStock = 1,
                requiredStock = infinite ? 0 : 1,
                stockToConsume = infinite ? 0 : 1,
                fullRestockOnAssign = true,
                mustKeyPress = true,
                isCombatSkill = false,
                cancelSprintingOnActivation = false,
                forceSprintDuringState = true,
            });
        }

        private void AddUtilitySkills()
        {
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Utility);

            Skills.AddUtilitySkills(bodyPrefab,
                CreateDash("KnightMothwingCloak", "UTILITY_DASH", "texMothwingIcon", typeof(SkillStates.KnightDash), 0f),
                CreateDash("KnightShadeCloak", "UTILITY_SHADE", "texShadeCloakIcon", typeof(SkillStates.ShadeDash), KnightStaticValues.shadeCloakCooldown));
        }

        private void AddSpecialSkills()
        {
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Special);

            // The dive runs on "Body" at PrioritySkill, so a Skill-priority state such as Focus
            // can be interrupted by it.
            Skills.AddSpecialSkills(bodyPrefab,
                CreateSpell("KnightDesolateDive", "SPECIAL_DIVE", "texDiveIcon", typeof(SkillStates.DesolateDive), "Body", 0.5f, EntityStates.InterruptPriority.PrioritySkill));
        }

        public override void InitializeSkins()
        {
            // Adds a ModelSkinController with a single default skin built from the model's current
            // renderer infos.
            ModelSkinController skinController = prefabCharacterModel.gameObject.AddComponent<ModelSkinController>();
            CharacterModel.RendererInfo[] baseRendererInfos = prefabCharacterModel.baseRendererInfos;

            SkinDef defaultSkin = Skins.CreateSkinDef("DEFAULT_SKIN",
                assetBundle.LoadAsset<Sprite>("texKnightIcon"),
                baseRendererInfos,
                prefabCharacterModel.gameObject);

            skinController.skins = new SkinDef[] { defaultSkin };
        }

        public override void InitializeCharacterMaster()
        {
            KnightAI.Init(bodyPrefab, masterName);
        }
    }
}
