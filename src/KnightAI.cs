using KnightMod.Modules;
using R2API;
using RoR2;
using RoR2.CharacterAI;
using UnityEngine;

namespace KnightMod.Survivors.Knight
{
	public static class KnightAI
	{
		/// <summary>
		/// A copy of the game's monster master that spawns the Knight. The AI takes the first
		/// driver whose range holds its target, so the nearest reach comes first, and every driver
		/// closes in.
		/// </summary>
		public static void Init(GameObject bodyPrefab, string masterName)
		{
			GameObject master = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterMasters/MercMonsterMaster"), masterName, true);
			master.GetComponent<CharacterMaster>().bodyPrefab = bodyPrefab;

			foreach (AISkillDriver driver in master.GetComponents<AISkillDriver>())
			{
				Object.DestroyImmediate(driver);
			}

			AddDriver(master, "Nail", SkillSlot.Primary, 4f);
			AddDriver(master, "Dive", SkillSlot.Special, KnightStaticValues.diveRadius);
			AddDriver(master, "Spirit", SkillSlot.Secondary, 45f);
			// Mothwing Cloak has no cooldown, so it always closes the rest of the gap.
			AddDriver(master, "Dash", SkillSlot.Utility, float.PositiveInfinity);

			Content.AddMasterPrefab(master);
		}

		private static void AddDriver(GameObject master, string name, SkillSlot slot, float maxDistance)
		{
			AISkillDriver driver = master.AddComponent<AISkillDriver>();
			driver.customName = name;
			driver.skillSlot = slot;
			driver.requireSkillReady = true;
			driver.minDistance = 0f;
			driver.maxDistance = maxDistance;
			driver.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
		}
	}
}
