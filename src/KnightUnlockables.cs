using KnightMod.Modules.Characters;
using RoR2;

namespace KnightMod.Survivors.Knight
{
	public static class KnightUnlockables
	{
		public static UnlockableDef characterUnlockableDef = null;
		public static UnlockableDef masterySkinUnlockableDef = null;

		public static void Init()
		{
			// Needs CharacterBase<KnightSurvivor>.instance and its asset bundle to exist before
			// this runs.
			masterySkinUnlockableDef = Modules.Content.CreateAndAddUnlockbleDef(
				"ZALRIVO_KNIGHT_masteryUnlockable",
				Modules.Tokens.GetAchievementNameToken("ZALRIVO_KNIGHT_masteryAchievement"),
				CharacterBase<KnightSurvivor>.instance.assetBundle.LoadAsset<UnityEngine.Sprite>("texMasteryAchievement"));
		}
	}
}
