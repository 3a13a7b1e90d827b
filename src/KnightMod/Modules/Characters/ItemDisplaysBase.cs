/*
 * Builds a character's item display rule set. SetItemDisplays collects the groups a subclass adds
 * in SetItemDisplayRules and stores them as the set's array, replacing whatever array the set held
 * before.
 */
using System.Collections.Generic;
using RoR2;

namespace KnightMod.Modules.Characters
{
	public abstract class ItemDisplaysBase
	{
		// Fills the rule set with whatever rules the character adds.
		public void SetItemDisplays(ItemDisplayRuleSet itemDisplayRuleSet)
		{
			List<ItemDisplayRuleSet.KeyAssetRuleGroup> itemDisplayRules = new List<ItemDisplayRuleSet.KeyAssetRuleGroup>();
			SetItemDisplayRules(itemDisplayRules);
			itemDisplayRuleSet.keyAssetRuleGroups = itemDisplayRules.ToArray();
		}

		protected abstract void SetItemDisplayRules(List<ItemDisplayRuleSet.KeyAssetRuleGroup> itemDisplayRules);
	}
}
