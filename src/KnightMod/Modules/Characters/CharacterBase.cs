/*
 * Sets up one mod character in a single call. Initialize records the subclass as the static
 * instance, loads its asset bundle and then runs InitializeCharacter. InitializeCharacter clones a
 * template body, puts the bundle's model under it, builds renderer infos and item displays, and
 * lists the body for the content pack. Subclasses supply the names, BodyInfo and renderer list
 * through the abstract members. The other Initialize* methods are declared here but no code in
 * this class calls them.
 */
using RoR2;
using UnityEngine;

namespace KnightMod.Modules.Characters
{
	/// <summary>
	/// One character: Initialize sets instance and loads the bundle before InitializeCharacter,
	/// which builds the body, its model and item displays.
	/// </summary>
	public abstract class CharacterBase<T> where T : CharacterBase<T>
	{
		/// <summary>
		/// The static property belongs to each closed generic type, so every T has its own
		/// instance. It stays null until that character's Initialize runs.
		/// </summary>
		public static T instance { get; private set; }

		public abstract string assetBundleName { get; }
		public abstract string bodyName { get; }
		public abstract string modelPrefabName { get; }
		public abstract BodyInfo bodyInfo { get; }
		public abstract CustomRendererInfo[] customRendererInfos { get; }
		public abstract ItemDisplaysBase itemDisplays { get; }

		public abstract AssetBundle assetBundle { get; protected set; }
		public abstract GameObject bodyPrefab { get; protected set; }
		public abstract CharacterBody prefabCharacterBody { get; protected set; }
		public abstract GameObject characterModelObject { get; protected set; }
		public abstract CharacterModel prefabCharacterModel { get; protected set; }

		public virtual void Initialize()
		{
			// The cast succeeds because a subclass names itself as T. The constraint forces that
			// shape.
			instance = this as T;
			// The bundle must be set before InitializeCharacter, which loads the model prefab from
			// it.
			assetBundle = Asset.LoadAssetBundle(assetBundleName);

			InitializeCharacter();
		}

		public virtual void InitializeCharacter()
		{
			characterModelObject = assetBundle.LoadAsset<GameObject>(modelPrefabName);
			// CreateBodyPrefab parents the model under the body and points the ModelLocator at it.
			// SetupCharacterModel reads the model back through that locator, so these two calls
			// must stay in this order.
			bodyPrefab = Prefabs.CreateBodyPrefab(characterModelObject, bodyInfo);
			prefabCharacterBody = bodyPrefab.GetComponent<CharacterBody>();
			prefabCharacterModel = Prefabs.SetupCharacterModel(bodyPrefab, customRendererInfos);
			Content.AddCharacterBodyPrefab(bodyPrefab);

			// A fresh rule set is created for each character. It is filled by the character's
			// ItemDisplaysBase and then attached to the prefab's model.
			ItemDisplayRuleSet itemDisplayRuleSet = ScriptableObject.CreateInstance<ItemDisplayRuleSet>();
			itemDisplays.SetItemDisplays(itemDisplayRuleSet);
			prefabCharacterModel.itemDisplayRuleSet = itemDisplayRuleSet;
		}

		public abstract void InitializeEntityStateMachines();
		public abstract void InitializeSkills();
		public abstract void InitializeSkins();
		public abstract void InitializeCharacterMaster();
	}

	public class BodyInfo
	{
		public string bodyName;
		public string bodyNameToken;
		public string subtitleNameToken;
		// The game's body whose copy becomes this one.
		public string bodyNameToClone = "Commando";

		public Texture characterPortrait;
		public Color bodyColor = new Color(1f, 1f, 1f);
		public float sortPosition = 100f;

		public GameObject crosshair;
		public GameObject podPrefab;

		/// <summary>
		/// These are fallback values for fields a character leaves unset. CreateBodyPrefab copies
		/// each one onto the matching base stat of the cloned body.
		/// </summary>
		public float maxHealth = 100f;
		public float healthRegen;
		public float armor;
		public float damage = 12f;
		public float moveSpeed = 7f;
		public int jumpCount = 1;

		public float cameraParamsVerticalOffset = 1.37f;
		/// <summary>
		/// This is the camera's local z. The default of -10 places it ten units behind the pivot.
		/// </summary>
		public float cameraParamsDepth = -10f;
	}

	public class CustomRendererInfo
	{
		/// <summary>
		/// This name is looked up on the model's ChildLocator to find the renderer that gets this
		/// material.
		/// </summary>
		public string childName;
		public Material material;
		public bool ignoreOverlays;
	}
}
