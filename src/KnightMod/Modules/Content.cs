/*
 * Gathers everything the mod creates into static lists and hands them to the game as one content
 * pack. The lists fill while the plug-in builds its character. ContentPacks hooks itself into the
 * game's provider collection when its Initialize runs. The game then calls LoadStaticContentAsync,
 * which copies every list into the pack, and GenerateContentPackAsync, which copies that pack into
 * the game's output. Anything added to a list after LoadStaticContentAsync has run is not in the
 * pack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace KnightMod.Modules
{
	// Everything the mod makes is listed here, and ContentPacks hands the lists to the game.
	internal static class Content
	{
		/// <summary>
		/// The lists are static and never cleared. Running a character's setup twice therefore
		/// lists its content twice.
		/// </summary>
		internal static List<GameObject> bodyPrefabs = new List<GameObject>();
		internal static List<GameObject> masterPrefabs = new List<GameObject>();
		internal static List<GameObject> projectilePrefabs = new List<GameObject>();
		internal static List<SurvivorDef> survivorDefs = new List<SurvivorDef>();
		internal static List<UnlockableDef> unlockableDefs = new List<UnlockableDef>();
		internal static List<SkillFamily> skillFamilies = new List<SkillFamily>();
		internal static List<SkillDef> skillDefs = new List<SkillDef>();
		internal static List<Type> entityStates = new List<Type>();
		internal static List<BuffDef> buffDefs = new List<BuffDef>();

		internal static void AddCharacterBodyPrefab(GameObject bodyPrefab) => bodyPrefabs.Add(bodyPrefab);
		internal static void AddMasterPrefab(GameObject masterPrefab) => masterPrefabs.Add(masterPrefab);
		internal static void AddProjectilePrefab(GameObject projectilePrefab) => projectilePrefabs.Add(projectilePrefab);
		internal static void AddSurvivorDef(SurvivorDef survivorDef) => survivorDefs.Add(survivorDef);
		internal static void AddSkillFamily(SkillFamily skillFamily) => skillFamilies.Add(skillFamily);
		internal static void AddSkillDef(SkillDef skillDef) => skillDefs.Add(skillDef);
		internal static void AddEntityState(Type entityState) => entityStates.Add(entityState);

		/// <summary>
		/// The identifier becomes cachedName, which is the value the example host prints for the
		/// unlockable.
		/// </summary>
		internal static UnlockableDef CreateAndAddUnlockbleDef(string identifier, string nameToken, Sprite achievementIcon)
		{
			UnlockableDef unlockableDef = ScriptableObject.CreateInstance<UnlockableDef>();
			unlockableDef.cachedName = identifier;
			unlockableDef.nameToken = nameToken;
			unlockableDef.achievementIcon = achievementIcon;

			unlockableDefs.Add(unlockableDef);
			return unlockableDef;
		}

		/// <summary>
		/// The buff is listed for the pack and also returned, so the caller can keep the reference
		/// to add or count stacks.
		/// </summary>
		internal static BuffDef CreateAndAddBuff(string buffName, Sprite buffIcon, Color buffColor, bool canStack, bool isDebuff)
		{
			BuffDef buffDef = ScriptableObject.CreateInstance<BuffDef>();
			buffDef.name = buffName;
			buffDef.iconSprite = buffIcon;
			buffDef.buffColor = buffColor;
			buffDef.canStack = canStack;
			buffDef.isDebuff = isDebuff;

			buffDefs.Add(buffDef);
			return buffDef;
		}
	}

	internal class ContentPacks : IContentPackProvider
	{
		internal ContentPack contentPack = new ContentPack();
		public string identifier => KnightPlugin.MODUID;

		public void Initialize()
		{
			// Each call adds one more handler. Initialize must run before the game collects
			// providers, as KnightPlugin.Awake does, or this pack is never requested.
			ContentManager.collectContentPackProviders += addContentPackProvider => addContentPackProvider(this);
		}

		public IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args)
		{
			// The pack takes the plug-in's MODUID, the value the example host searches for among
			// the loaded packs.
			contentPack.identifier = identifier;
			contentPack.bodyPrefabs.Add(Content.bodyPrefabs.ToArray());
			contentPack.masterPrefabs.Add(Content.masterPrefabs.ToArray());
			contentPack.projectilePrefabs.Add(Content.projectilePrefabs.ToArray());
			contentPack.survivorDefs.Add(Content.survivorDefs.ToArray());
			contentPack.unlockableDefs.Add(Content.unlockableDefs.ToArray());
			contentPack.skillFamilies.Add(Content.skillFamilies.ToArray());
			contentPack.skillDefs.Add(Content.skillDefs.ToArray());
			contentPack.entityStateTypes.Add(Content.entityStates.ToArray());
			contentPack.buffDefs.Add(Content.buffDefs.ToArray());
			// All content already exists, so loading finishes in one step without waiting on
			// anything.
			yield break;
		}

		public IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args)
		{
			// The game gets a copy of the filled pack, made from the lists as they were at load
			// time.
			ContentPack.Copy(contentPack, args.output);
			yield break;
		}
	}
}
