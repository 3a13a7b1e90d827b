// Stand-in for the game's API (RoR2), which can't be had here: its components and definitions are
// data that the mod fills and reads, with the few rules that the mod's jobs run through.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using KinematicCharacterController;
using RoR2.CharacterAI;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Rendering;

namespace RoR2
{
	public enum TeamIndex { None = -1, Neutral, Player, Monster }
	public enum BodyIndex { None = -1 }
	public enum BuffIndex { None = -1 }
	public enum SkillSlot { None = -1, Primary, Secondary, Utility, Special }
	public enum DamageType { Generic }
	public enum AttackerFiltering { Default, AlwaysHit, NeverHitSelf, AlwaysHitSelf }
	public struct ProcChainMask { }

	public class CharacterBody : MonoBehaviour
	{
		[Flags] public enum BodyFlags { None = 0, IgnoreFallDamage = 1 }

		public string baseNameToken, subtitleNameToken;
		public Texture portraitIcon;
		public Color bodyColor;
		public GameObject _defaultCrosshairPrefab, preferredPodPrefab;
		public float baseMaxHealth, baseRegen, baseArmor, baseDamage, baseMoveSpeed, baseAttackSpeed = 1f, baseCrit;
		public int baseJumpCount = 1;
		public BodyFlags bodyFlags;
		public BodyIndex bodyIndex = BodyIndex.None;
		public bool isSprinting;
		private int[] buffs = new int[0];

		// Level-1 stats with no items are the base values.
		public float maxHealth => baseMaxHealth;
		public float damage => baseDamage;
		public float moveSpeed => baseMoveSpeed;
		public float attackSpeed => baseAttackSpeed;
		public float crit => baseCrit;

		// No collider: the core and the feet are the body's position.
		public Vector3 corePosition => transform.position;
		public Vector3 footPosition => transform.position;

		public int GetBuffCount(BuffDef buffDef) => (int)buffDef.buffIndex < buffs.Length ? buffs[(int)buffDef.buffIndex] : 0;
		public bool HasBuff(BuffDef buffDef) => GetBuffCount(buffDef) > 0;
		public void AddBuff(BuffDef buffDef) => SetBuffCount(buffDef.buffIndex, buffDef.canStack ? GetBuffCount(buffDef) + 1 : 1);
		public void RemoveBuff(BuffDef buffDef) => SetBuffCount(buffDef.buffIndex, Math.Max(0, GetBuffCount(buffDef) - 1));

		public void SetBuffCount(BuffIndex buffType, int newCount)
		{
			if ((int)buffType >= buffs.Length) Array.Resize(ref buffs, (int)buffType + 1);
			buffs[(int)buffType] = newCount;
		}
	}

	public class HealthComponent : MonoBehaviour
	{
		public float health;
		public CharacterBody body => GetComponent<CharacterBody>();
		public float fullHealth => body.maxHealth;
		internal static IEnumerable<HealthComponent> all => GameObject.scene.Select(o => o.GetComponent<HealthComponent>()).Where(h => h).ToList();

		private void Awake() => health = fullHealth;

		// An invincible body takes nothing; every other hit is reported to the game's listeners.
		public void TakeDamage(DamageInfo damageInfo)
		{
			if (body.HasBuff(RoR2Content.Buffs.HiddenInvincibility)) return;
			// The game's HealthComponent reduces a hit by the victim's armor before taking it from
			// health. This stub never applies armor, and only a crit changes the amount: a
			// 10-damage crit removes 20.
			float damage = damageInfo.crit ? damageInfo.damage * 2f : damageInfo.damage;
			// The game kills a body whose health reaches zero. Here health is not held at zero and
			// nothing dies: a body with 30 health that takes 50 is left at -20.
			health -= damage;
			GlobalEventManager.onServerDamageDealt?.Invoke(new DamageReport(damageInfo, damage));
		}

		public float HealFraction(float fraction, ProcChainMask procChainMask)
		{
			float amount = Math.Min(fraction * fullHealth, fullHealth - health);
			health += amount;
			return amount;
		}
	}

	public class DamageInfo
	{
		public GameObject attacker, inflictor;
		public float damage;
		public bool crit;
	}

	public class DamageReport
	{
		public readonly DamageInfo damageInfo;
		public readonly CharacterBody attackerBody;
		public readonly float damageDealt;

		public DamageReport(DamageInfo damageInfo, float damageDealt)
		{
			this.damageInfo = damageInfo;
			this.damageDealt = damageDealt;
			attackerBody = damageInfo.attacker ? damageInfo.attacker.GetComponent<CharacterBody>() : null;
		}
	}

	public static class GlobalEventManager
	{
		public static Action<DamageReport> onServerDamageDealt;
	}

	public class TeamComponent : MonoBehaviour
	{
		public TeamIndex teamIndex;
		public static TeamIndex GetObjectTeam(GameObject gameObject) => gameObject.GetComponent<TeamComponent>()?.teamIndex ?? TeamIndex.None;
	}

	public class CharacterMotor : MonoBehaviour
	{
		public Vector3 velocity;
		public bool isGrounded;
		public int jumpCount;
		public KinematicCharacterMotor Motor => GetComponent<KinematicCharacterMotor>();
	}

	public class InputBankTest : MonoBehaviour
	{
		public struct ButtonState { public bool down; }
		public Vector3 aimDirection = Vector3.forward, moveVector;
		public ButtonState skill2;
		public Vector3 aimOrigin => transform.position;
	}

	public class CharacterDirection : MonoBehaviour
	{
		public Vector3 forward = Vector3.forward;
	}

	public class ModelLocator : MonoBehaviour
	{
		public Transform modelTransform;
	}

	public class ChildLocator : MonoBehaviour
	{
		public struct NameTransformPair { public string name; public Transform transform; }
		public NameTransformPair[] transformPairs;
		public Transform FindChild(string childName) => transformPairs?.FirstOrDefault(p => p.name == childName).transform;
	}

	public class SkillLocator : MonoBehaviour
	{
		public struct PassiveSkill { public bool enabled; public string skillNameToken, skillDescriptionToken; public Sprite icon; }
		public GenericSkill primary, secondary, utility, special;
		public PassiveSkill passiveSkill;
	}

	public class SetStateOnHurt : MonoBehaviour
	{
		public EntityStateMachine targetStateMachine;
		public EntityStateMachine[] idleStateMachine = new EntityStateMachine[0];
	}

	public class CharacterDeathBehavior : MonoBehaviour
	{
		public EntityStateMachine deathStateMachine;
		public EntityStateMachine[] idleStateMachine = new EntityStateMachine[0];
	}

	public class CharacterCameraParams : ScriptableObject
	{
		public float pivotVerticalOffset;
		public Vector3 idealLocalCameraPos;
	}

	public class CameraTargetParams : MonoBehaviour
	{
		public CharacterCameraParams cameraParams;
	}

	public class CharacterModel : MonoBehaviour
	{
		public struct RendererInfo
		{
			public Renderer renderer;
			public Material defaultMaterial;
			public ShadowCastingMode defaultShadowCastingMode;
			public bool ignoreOverlays;
		}

		public CharacterBody body;
		public RendererInfo[] baseRendererInfos;
		public ItemDisplayRuleSet itemDisplayRuleSet;
	}

	public class ItemDisplayRuleSet : ScriptableObject
	{
		public struct KeyAssetRuleGroup { public UnityEngine.Object keyAsset; }
		public KeyAssetRuleGroup[] keyAssetRuleGroups;
	}

	public class SkinDef : ScriptableObject
	{
		public string nameToken;
		public Sprite icon;
		public CharacterModel.RendererInfo[] rendererInfos;
		public GameObject rootObject;
	}

	public class ModelSkinController : MonoBehaviour
	{
		public SkinDef[] skins;
	}

	public class HitBox : MonoBehaviour
	{
		// A box of the transform's scale, centred on it.
		internal bool Contains(Vector3 point)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (point - transform.position), half = transform.lossyScale / 2f;
			return Math.Abs(local.x) <= half.x && Math.Abs(local.y) <= half.y && Math.Abs(local.z) <= half.z;
		}
	}

	public class HitBoxGroup : MonoBehaviour
	{
		public string groupName;
		public HitBox[] hitBoxes;
	}

	public class CharacterMaster : MonoBehaviour
	{
		public GameObject bodyPrefab;
	}

	public class UnlockableDef : ScriptableObject
	{
		public string cachedName, nameToken;
		public Sprite achievementIcon;
	}

	public class BuffDef : ScriptableObject
	{
		private static int count;
		/// <summary>
		/// Each BuffDef takes its index from a static counter as soon as it is made, so the first
		/// buff made gets 0 and the next gets 1. In the game, the buff catalog assigns indexes when
		/// content loads.
		/// </summary>
		public BuffIndex buffIndex = (BuffIndex)count++;
		public Sprite iconSprite;
		public Color buffColor;
		public bool canStack, isDebuff;
	}

	public class SurvivorDef : ScriptableObject
	{
		public GameObject bodyPrefab, displayPrefab;
		public Color primaryColor;
		public string cachedName, displayNameToken, descriptionToken, outroFlavorToken, mainEndingEscapeFailureFlavorToken;
		public float desiredSortPosition;
		public UnlockableDef unlockableDef;
	}

	public struct LayerIndex
	{
		public int intVal;
		public static readonly LayerIndex fakeActor = new LayerIndex { intVal = 13 };
	}

	public static class RoR2Content
	{
		public static class Buffs
		{
			public static readonly BuffDef HiddenInvincibility = new BuffDef { name = "HiddenInvincibility" };
		}

		public static class GameEndings
		{
			public static readonly GameEndingDef MainEnding = new GameEndingDef { name = "MainEnding", isWin = true };
			public static readonly GameEndingDef ObliterationEnding = new GameEndingDef { name = "ObliterationEnding" };
			public static readonly GameEndingDef StandardLoss = new GameEndingDef { name = "StandardLoss" };
		}
	}

	public class EffectData
	{
		public Vector3 origin;
		public float scale = 1f;
		public GameObject rootObject;
	}

	// Effects and sounds are neither drawn nor played: each prints one line, what and where.
	public static class EffectManager
	{
		public static void SimpleMuzzleFlash(GameObject effectPrefab, GameObject gameObject, string muzzleName, bool transmit) => Console.WriteLine($"effect {effectPrefab} at {gameObject}/{muzzleName}");
		public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit) => Console.WriteLine($"effect {effectPrefab} at {effectData.origin}");
		public static void SimpleEffect(GameObject effectPrefab, Vector3 position, Quaternion rotation, bool transmit) => Console.WriteLine($"effect {effectPrefab} at {position}");
	}

	public static class Util
	{
		private static readonly System.Random random = new System.Random();

		public static uint PlaySound(string soundString, GameObject gameObject)
		{
			Console.WriteLine($"sound {soundString} at {gameObject}");
			return 0;
		}

		/// <summary>
		/// The attack speed is ignored here. In the game it sets the sound's attack-speed parameter
		/// before the sound plays.
		/// </summary>
		public static uint PlayAttackSpeedSound(string soundString, GameObject gameObject, float attackSpeed) => PlaySound(soundString, gameObject);
		public static Quaternion QuaternionSafeLookRotation(Vector3 forward) => forward.sqrMagnitude > 1e-6f ? Quaternion.LookRotation(forward) : Quaternion.identity;
		public static bool CheckRoll(float percentChance) => percentChance > 0f && random.NextDouble() * 100.0 < percentChance;
	}

	// The game's own assets, by path or key: blank placeholders, where the template body, the
	// monster master and the FMJ projectile carry the components that mods read or clear.
	public static class LegacyResourcesAPI
	{
		private static readonly Dictionary<string, UnityEngine.Object> assets = new Dictionary<string, UnityEngine.Object>();

		public static T Load<T>(string path) where T : UnityEngine.Object, new()
		{
			// Unity's Resources.Load gives null for a path with no asset. This stub makes a
			// placeholder for any path instead, and later loads of the same path return that same
			// object.
			if (!assets.TryGetValue(path, out UnityEngine.Object asset)) assets[path] = asset = Make<T>(System.IO.Path.GetFileNameWithoutExtension(path));
			return asset as T;
		}

		private static UnityEngine.Object Make<T>(string name) where T : UnityEngine.Object, new()
		{
			if (typeof(T) != typeof(GameObject)) return new T { name = name };
			GameObject asset = new GameObject(name);
			if (name.EndsWith("Body"))
			{
				asset.AddComponent<CharacterBody>();
				asset.AddComponent<HealthComponent>();
				asset.AddComponent<TeamComponent>();
				asset.AddComponent<KinematicCharacterMotor>();
				asset.AddComponent<CharacterMotor>();
				asset.AddComponent<InputBankTest>();
				asset.AddComponent<CharacterDirection>();
				asset.AddComponent<ModelLocator>();
				asset.AddComponent<SkillLocator>();
				asset.AddComponent<SetStateOnHurt>();
				asset.AddComponent<CharacterDeathBehavior>();
				asset.AddComponent<CameraTargetParams>();
				asset.AddComponent<EntityStateMachine>().customName = "Body";
				asset.AddComponent<GenericSkill>();
			}
			else if (name.EndsWith("Master"))
			{
				asset.AddComponent<CharacterMaster>();
				asset.AddComponent<AISkillDriver>();
			}
			else if (name.StartsWith("FMJ"))
			{
				asset.AddComponent<ProjectileController>();
				asset.AddComponent<ProjectileDamage>();
				ProjectileSimple projectileSimple = asset.AddComponent<ProjectileSimple>();
				projectileSimple.desiredForwardSpeed = 120f;
				projectileSimple.lifetime = 4f;
			}
			return asset;
		}
	}

	public interface IContentPackProvider
	{
		string identifier { get; }
		IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args);
		IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args);
	}

	public class LoadStaticContentAsyncArgs { }

	public class GetContentPackAsyncArgs
	{
		public readonly ContentPack output = new ContentPack();
	}

	public class NamedAssetCollection<T> : List<T>
	{
		public void Add(T[] assets) => AddRange(assets);
	}

	public class ContentPack
	{
		public string identifier;
		public NamedAssetCollection<GameObject> bodyPrefabs = new NamedAssetCollection<GameObject>(), masterPrefabs = new NamedAssetCollection<GameObject>(), projectilePrefabs = new NamedAssetCollection<GameObject>();
		public NamedAssetCollection<SurvivorDef> survivorDefs = new NamedAssetCollection<SurvivorDef>();
		public NamedAssetCollection<UnlockableDef> unlockableDefs = new NamedAssetCollection<UnlockableDef>();
		public NamedAssetCollection<Skills.SkillDef> skillDefs = new NamedAssetCollection<Skills.SkillDef>();
		public NamedAssetCollection<Skills.SkillFamily> skillFamilies = new NamedAssetCollection<Skills.SkillFamily>();
		public NamedAssetCollection<Type> entityStateTypes = new NamedAssetCollection<Type>();
		public NamedAssetCollection<BuffDef> buffDefs = new NamedAssetCollection<BuffDef>();

		public static void Copy(ContentPack from, ContentPack to)
		{
			to.identifier = from.identifier;
			foreach (FieldInfo field in typeof(ContentPack).GetFields())
				if (field.GetValue(from) is IList assets)
					foreach (object asset in assets) ((IList)field.GetValue(to)).Add(asset);
		}
	}

	public static class ContentManager
	{
		public delegate void AddContentPackProviderDelegate(IContentPackProvider contentPackProvider);
		public static event Action<AddContentPackProviderDelegate> collectContentPackProviders;
		public static ContentPack[] allLoadedContentPacks { get; private set; } = new ContentPack[0];

		// The game's content load: every provider hands in its pack, and the bodies are numbered.
		public static void CollectContentPacks()
		{
			List<IContentPackProvider> providers = new List<IContentPackProvider>();
			collectContentPackProviders?.Invoke(providers.Add);
			List<ContentPack> packs = new List<ContentPack>();
			foreach (IContentPackProvider provider in providers)
			{
				GetContentPackAsyncArgs args = new GetContentPackAsyncArgs();
				// Both enumerators are run to their end at once, with no frames between steps. The
				// game runs these loaders asynchronously across frames.
				for (IEnumerator step = provider.LoadStaticContentAsync(new LoadStaticContentAsyncArgs()); step.MoveNext();) { }
				for (IEnumerator step = provider.GenerateContentPackAsync(args); step.MoveNext();) { }
				packs.Add(args.output);
			}
			allLoadedContentPacks = packs.ToArray();
			int index = 0;
			foreach (GameObject body in packs.SelectMany(p => p.bodyPrefabs)) body.GetComponent<CharacterBody>().bodyIndex = (BodyIndex)index++;
		}
	}

	public static class BodyCatalog
	{
		public static BodyIndex FindBodyIndex(string bodyName) =>
			ContentManager.allLoadedContentPacks.SelectMany(p => p.bodyPrefabs).FirstOrDefault(b => b.name == bodyName)?.GetComponent<CharacterBody>().bodyIndex ?? BodyIndex.None;
	}

	public static class Language
	{
		public static string GetString(string token, string language = "en") => R2API.LanguageAPI.Get(token, language) ?? token;
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class RegisterAchievementAttribute : Attribute
	{
		public readonly string identifier, unlockableRewardIdentifier;

		/// <summary>
		/// The prerequisite, lunar coin reward and server tracker type are dropped here, though the
		/// game's attribute keeps them.
		/// </summary>
		public RegisterAchievementAttribute(string identifier, string unlockableRewardIdentifier, string prerequisiteAchievementIdentifier, uint lunarCoinReward, Type serverTrackerType)
		{
			this.identifier = identifier;
			this.unlockableRewardIdentifier = unlockableRewardIdentifier;
		}
	}

	public class LocalUser
	{
		public CharacterBody cachedBody;
		public readonly List<string> achievements = new List<string>(), unlockables = new List<string>();
	}

	public abstract class BaseAchievement
	{
		public LocalUser localUser;
		public virtual void OnInstall() { }

		public void Grant()
		{
			RegisterAchievementAttribute registration = GetType().GetCustomAttribute<RegisterAchievementAttribute>();
			localUser.achievements.Add(registration.identifier);
			localUser.unlockables.Add(registration.unlockableRewardIdentifier);
		}
	}

	public static class AchievementManager
	{
		// A user signs in: each registered achievement is made for that user and installed.
		public static void Install(LocalUser localUser)
		{
			string stubs = typeof(BaseAchievement).Assembly.GetName().Name;
			foreach (Type type in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetReferencedAssemblies().Any(n => n.Name == stubs)).SelectMany(a => a.GetTypes()))
			{
				// Every registered, non-abstract achievement is installed, even if the user
				// already holds it or its prerequisite is unmet. The game installs trackers only
				// for achievements that are still to be earned.
				if (type.IsAbstract || type.GetCustomAttribute<RegisterAchievementAttribute>() == null) continue;
				BaseAchievement achievement = (BaseAchievement)Activator.CreateInstance(type);
				achievement.localUser = localUser;
				achievement.OnInstall();
			}
		}
	}

	public class GameEndingDef : ScriptableObject
	{
		public bool isWin;
	}

	public class DifficultyDef
	{
		public float scalingValue;
	}

	public class RunReport
	{
		public GameEndingDef gameEnding;
		public DifficultyDef difficulty;
	}

	public class Run : MonoBehaviour
	{
		public static Action<Run, RunReport> onClientGameOverGlobal;
	}
}

namespace RoR2.CharacterAI
{
	public class AISkillDriver : MonoBehaviour
	{
		public enum MovementType { Stop, ChaseMoveTarget, StrafeMovetarget, FleeMoveTarget }
		public string customName;
		public SkillSlot skillSlot;
		public bool requireSkillReady;
		public float minDistance, maxDistance;
		public MovementType movementType;
	}
}

namespace RoR2.Projectile
{
	public class ProjectileController : MonoBehaviour
	{
		public GameObject owner;
	}

	public class ProjectileDamage : MonoBehaviour
	{
		public float damage, force;
		public bool crit;
	}

	public class ProjectileSimple : MonoBehaviour
	{
		public float desiredForwardSpeed, lifetime;
	}

	public class ProjectileManager
	{
		public static readonly ProjectileManager instance = new ProjectileManager();

		// Places a copy of the prefab with its owner and damage; it does not fly.
		public void FireProjectile(GameObject prefab, Vector3 position, Quaternion rotation, GameObject owner, float damage, float force, bool crit)
		{
			GameObject projectile = UnityEngine.Object.Instantiate(prefab, position, rotation);
			projectile.GetComponent<ProjectileController>().owner = owner;
			ProjectileDamage projectileDamage = projectile.GetComponent<ProjectileDamage>();
			projectileDamage.damage = damage;
			projectileDamage.force = force;
			projectileDamage.crit = crit;
			Console.WriteLine($"projectile {prefab} at {position}, {damage} damage");
		}
	}
}

namespace KinematicCharacterController
{
	public class KinematicCharacterMotor : MonoBehaviour
	{
		/// <summary>
		/// In the Kinematic Character Controller, this only keeps the motor from grounding over its
		/// next updates. This stub instead clears the RoR2 motor's grounded flag at once, and the
		/// flag stays clear until something sets it again.
		/// </summary>
		public void ForceUnground() => GetComponent<RoR2.CharacterMotor>().isGrounded = false;

		// No physics here: the layers that the motor collides with are not kept.
		public void RebuildCollidableLayers() { }
	}
}
