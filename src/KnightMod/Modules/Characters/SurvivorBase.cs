/*
 * Turns a built body into a survivor that players can pick. After the base class has made the body
 * and model, this class clones the model as the character-select display prefab. It then fills a
 * SurvivorDef from the token prefix, BodyInfo and unlockable, and lists it for the content pack.
 */
using RoR2;
using UnityEngine;

namespace KnightMod.Modules.Characters
{
	/// <summary>
	/// A character that players pick: after the body it makes the display prefab and the
	/// survivor def.
	/// </summary>
	public abstract class SurvivorBase<T> : CharacterBase<T> where T : SurvivorBase<T>
	{
		public abstract string masterName { get; }
		public abstract string displayPrefabName { get; }
		public abstract string survivorTokenPrefix { get; }
		public abstract UnlockableDef characterUnlockableDef { get; }
		public abstract GameObject displayPrefab { get; protected set; }

		public override void InitializeCharacter()
		{
			base.InitializeCharacter();

			// The display is copied from the model that base.InitializeCharacter just set up, so
			// the base call must come first.
			displayPrefab = Prefabs.CreateDisplayPrefab(displayPrefabName, prefabCharacterModel.gameObject);

			BodyInfo info = bodyInfo;
			SurvivorDef survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
			survivorDef.name = survivorTokenPrefix + "SURVIVOR";
			// Every "Body" in the name is removed, not only a trailing one. For example,
			// "KnightBody" gives "Knight".
			survivorDef.cachedName = bodyName.Replace("Body", "");
			survivorDef.bodyPrefab = bodyPrefab;
			survivorDef.displayPrefab = displayPrefab;
			survivorDef.primaryColor = info.bodyColor;
			// Each token is the prefix plus a fixed suffix. For example, a prefix P gives PNAME,
			// PDESCRIPTION, POUTRO_FLAVOR and POUTRO_FAILURE.
			survivorDef.displayNameToken = survivorTokenPrefix + "NAME";
			survivorDef.descriptionToken = survivorTokenPrefix + "DESCRIPTION";
			survivorDef.outroFlavorToken = survivorTokenPrefix + "OUTRO_FLAVOR";
			survivorDef.mainEndingEscapeFailureFlavorToken = survivorTokenPrefix + "OUTRO_FAILURE";
			survivorDef.desiredSortPosition = info.sortPosition;
			survivorDef.unlockableDef = characterUnlockableDef;
			Content.AddSurvivorDef(survivorDef);
		}
	}
}
