/*
 * Init creates the mastery skin unlockable from the mastery achievement's unlockable identifier,
 * its name token and a sprite loaded from CharacterBase<KnightSurvivor>.instance.assetBundle. That
 * instance must therefore exist before Init runs.
 */
using KnightMod.Modules.Characters;
using KnightMod.Survivors.Knight.Achievements;
using RoR2;

namespace KnightMod.Survivors.Knight
{
	public static class KnightUnlockables
	{
		public static UnlockableDef characterUnlockableDef = null;
		public static UnlockableDef masterySkinUnlockableDef = null;

		public static void Init()
		{
			masterySkinUnlockableDef = Modules.Content.CreateAndAddUnlockbleDef(
				KnightMasteryAchievement.unlockableIdentifier,
				Modules.Tokens.GetAchievementNameToken(KnightMasteryAchievement.identifier),
				CharacterBase<KnightSurvivor>.instance.assetBundle.LoadAsset<UnityEngine.Sprite>("texMasteryAchievement"));
		}
	}
}
