/*
 * Declares the Knight's mastery achievement. The base class receives the Knight body name and a
 * difficulty coefficient of 3, and the attribute registers the achievement under two identifiers
 * built from the Knight prefix.
 */
using KnightMod.Modules.Achievements;
using KnightMod.Survivors.Knight;
using RoR2;

namespace KnightMod.Survivors.Knight.Achievements
{
    [RegisterAchievement(identifier, unlockableIdentifier, null, 10, null)]
    public class KnightMasteryAchievement : BaseMasteryAchievement
    {
        public const string identifier = KnightSurvivor.KNIGHT_PREFIX + "masteryAchievement";
        public const string unlockableIdentifier = KnightSurvivor.KNIGHT_PREFIX + "masteryUnlockable";

        public override string RequiredCharacterBody => KnightSurvivor.instance.bodyName;
        public override float RequiredDifficultyCoefficient => 3;
    }
}
