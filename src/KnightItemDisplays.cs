/*
 * ItemDisplaysBase subclass whose SetItemDisplayRules override adds no rules, leaving the given
 * list unchanged.
 */
using RoR2;
using System.Collections.Generic;
using UnityEngine;
using KnightMod.Modules.Characters;

namespace KnightMod.Survivors.Knight
{
	public class KnightItemDisplays : ItemDisplaysBase
	{
		protected override void SetItemDisplayRules(List<ItemDisplayRuleSet.KeyAssetRuleGroup> itemDisplayRules)
		{
		}
	}
}
