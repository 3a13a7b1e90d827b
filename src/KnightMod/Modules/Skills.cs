/*
 * Replaces a body's skill slots with the mod's own. ClearGenericSkills removes the template's
 * slots. CreateGenericSkillWithSkillFamily adds a slot with a new, empty family and binds it to
 * the SkillLocator. The Add*Skills helpers then append skill defs to the family behind a locator
 * slot, so each slot must exist before skills are added to it. CreateSkillDef copies a
 * SkillDefInfo onto a new SkillDef or subclass and lists it for the pack. Skins.CreateSkinDef
 * builds a skin from renderer infos but, unlike the skill helpers, does not list what it makes.
 */
using EntityStates;
using RoR2;
using RoR2.Skills;
using System.Linq;
using UnityEngine;

namespace KnightMod.Modules
{
	internal static class Skills
	{
		/// <summary>
		/// The slots are destroyed at once rather than at the end of the frame. The locator keeps
		/// pointing at them until CreateGenericSkillWithSkillFamily reassigns each slot.
		/// </summary>
		internal static void ClearGenericSkills(GameObject prefab)
		{
			foreach (GenericSkill skill in prefab.GetComponents<GenericSkill>())
				Object.DestroyImmediate(skill);
		}

		/// <summary>
		/// Adds an empty slot with its own family and puts it on the skill locator.
		/// </summary>
		internal static GenericSkill CreateGenericSkillWithSkillFamily(GameObject prefab, SkillSlot skillSlot)
		{
			SkillFamily skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
			// The family name joins the prefab name with the slot. For example, "KnightBody" and
			// Primary give "KnightBodyPrimaryFamily".
			skillFamily.name = prefab.name + skillSlot + "Family";
			// The family is listed for the content pack as soon as it is made, even while it still
			// has no variants.
			Content.AddSkillFamily(skillFamily);

			GenericSkill skill = prefab.AddComponent<GenericSkill>();
			skill.skillFamily = skillFamily;

			SkillLocator skillLocator = prefab.GetComponent<SkillLocator>();
			// A slot outside these four cases still gets the component and family, but the locator
			// never references it.
			switch (skillSlot)
			{
				case SkillSlot.Primary: skillLocator.primary = skill; break;
				case SkillSlot.Secondary: skillLocator.secondary = skill; break;
				case SkillSlot.Utility: skillLocator.utility = skill; break;
				case SkillSlot.Special: skillLocator.special = skill; break;
			}
			return skill;
		}

		/// <summary>
		/// These helpers read the slot from the locator. If CreateGenericSkillWithSkillFamily has
		/// not run for that slot, the slot is null and the call fails.
		/// </summary>
		internal static void AddPrimarySkills(GameObject prefab, params SkillDef[] skillDefs) => AddSkillsToFamily(prefab.GetComponent<SkillLocator>().primary.skillFamily, skillDefs);
		internal static void AddSecondarySkills(GameObject prefab, params SkillDef[] skillDefs) => AddSkillsToFamily(prefab.GetComponent<SkillLocator>().secondary.skillFamily, skillDefs);
		internal static void AddUtilitySkills(GameObject prefab, params SkillDef[] skillDefs) => AddSkillsToFamily(prefab.GetComponent<SkillLocator>().utility.skillFamily, skillDefs);
		internal static void AddSpecialSkills(GameObject prefab, params SkillDef[] skillDefs) => AddSkillsToFamily(prefab.GetComponent<SkillLocator>().special.skillFamily, skillDefs);

		// The first skill added is the family's default.
		private static void AddSkillsToFamily(SkillFamily skillFamily, SkillDef[] skillDefs)
		{
			// Concat keeps the variants already present. For example, a family [A] given B and C
			// becomes [A, B, C], and index 0 still points at A.
			skillFamily.variants = skillFamily.variants.Concat(skillDefs.Select(skillDef => new SkillFamily.Variant { skillDef = skillDef })).ToArray();
		}

		internal static SkillDef CreateSkillDef(SkillDefInfo skillDefInfo) => CreateSkillDef<SkillDef>(skillDefInfo);

		/// <summary>
		/// Any SkillDef subclass with a parameterless constructor works here. A caller that needs
		/// extra fields on a subclass sets them on the returned object.
		/// </summary>
		internal static T CreateSkillDef<T>(SkillDefInfo skillDefInfo) where T : SkillDef, new()
		{
			T skillDef = ScriptableObject.CreateInstance<T>();
			// Both the asset name and skillName come from skillName. The example host prints
			// skillName to list each slot's variants.
			skillDef.name = skillDefInfo.skillName;
			skillDef.skillName = skillDefInfo.skillName;
			skillDef.skillNameToken = skillDefInfo.skillNameToken;
			skillDef.skillDescriptionToken = skillDefInfo.skillDescriptionToken;
			skillDef.icon = skillDefInfo.skillIcon;

			skillDef.activationState = skillDefInfo.activationState;
			skillDef.activationStateMachineName = skillDefInfo.activationStateMachineName;
			skillDef.interruptPriority = skillDefInfo.interruptPriority;

			skillDef.baseRechargeInterval = skillDefInfo.baseRechargeInterval;
			skillDef.baseMaxStock = skillDefInfo.baseMaxStock;
			skillDef.rechargeStock = skillDefInfo.rechargeStock;
			skillDef.requiredStock = skillDefInfo.requiredStock;
			skillDef.stockToConsume = skillDefInfo.stockToConsume;
			skillDef.fullRestockOnAssign = skillDefInfo.fullRestockOnAssign;

			skillDef.mustKeyPress = skillDefInfo.mustKeyPress;
			skillDef.isCombatSkill = skillDefInfo.isCombatSkill;
			skillDef.canceledFromSprinting = skillDefInfo.canceledFromSprinting;
			skillDef.cancelSprintingOnActivation = skillDefInfo.cancelSprintingOnActivation;
			skillDef.forceSprintDuringState = skillDefInfo.forceSprintDuringState;

			// Every def made here is listed for the content pack, including ones never added to a
			// family.
			Content.AddSkillDef(skillDef);
			return skillDef;
		}
	}

	internal class SkillDefInfo
	{
		public string skillName;
		public string skillNameToken;
		public string skillDescriptionToken;
		public Sprite skillIcon;

		public SerializableEntityStateType activationState;
		public string activationStateMachineName;
		public InterruptPriority interruptPriority;

		public float baseRechargeInterval;
		public int baseMaxStock;
		public int rechargeStock;
		public int requiredStock;
		public int stockToConsume;
		public bool fullRestockOnAssign;

		public bool mustKeyPress;
		public bool isCombatSkill;
		public bool canceledFromSprinting;
		public bool cancelSprintingOnActivation;
		public bool forceSprintDuringState;

		/// <summary>
		/// Every field this constructor leaves at zero or false is still copied by CreateSkillDef,
		/// overwriting any defaults the SkillDef type has. For example, baseMaxStock left at 0
		/// becomes 0 on the skill.
		/// </summary>
		public SkillDefInfo() { }

		/// <summary>
		/// A primary: no cooldown or stock cost, held to repeat; agile lets it be used while
		/// sprinting.
		/// </summary>
		public SkillDefInfo(string skillName, string skillNameToken, string skillDescriptionToken, Sprite skillIcon,
			SerializableEntityStateType activationState, string activationStateMachineName, bool agile)
		{
			this.skillName = skillName;
			this.skillNameToken = skillNameToken;
			this.skillDescriptionToken = skillDescriptionToken;
			this.skillIcon = skillIcon;
			this.activationState = activationState;
			this.activationStateMachineName = activationStateMachineName;
			// Any lets the skill interrupt and be interrupted by every other state. requiredStock
			// and stockToConsume stay 0, so the single stock is never spent and the skill needs no
			// recharge interval.
			interruptPriority = InterruptPriority.Any;
			baseMaxStock = 1;
			rechargeStock = 1;
			fullRestockOnAssign = true;
			isCombatSkill = true;
			// With agile true, sprinting neither cancels the skill nor is stopped by it. With
			// agile false, both happen.
			canceledFromSprinting = !agile;
			cancelSprintingOnActivation = !agile;
		}
	}

	internal static class Skins
	{
		internal static SkinDef CreateSkinDef(string skinName, Sprite skinIcon, CharacterModel.RendererInfo[] rendererInfos, GameObject root)
		{
			SkinDef skinDef = ScriptableObject.CreateInstance<SkinDef>();
			skinDef.name = skinName;
			// The token equals skinName, so the skin's display text must be registered under the
			// skin name itself.
			skinDef.nameToken = skinName;
			skinDef.icon = skinIcon;
			skinDef.rendererInfos = rendererInfos;
			skinDef.rootObject = root;
			return skinDef;
		}
	}
}
