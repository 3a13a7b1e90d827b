using R2API;
using RoR2;
using UnityEngine;

namespace KnightMod.Survivors.Knight
{
	public static class KnightBuffs
	{
		// SOUL is the Knight's magic resource: gained from hitting things with the nail,
		// spent to cast. Capped at 9 like the original.
		public static BuffDef soulBuff;

		public static void Init(AssetBundle assetBundle)
		{
			// SOUL is held as this buff's stack count, so the buff has to be able to stack.
			soulBuff = Modules.Content.CreateAndAddBuff("KnightSoulBuff",
				assetBundle.LoadAsset<Sprite>("texSoulIcon"),
				new Color(0.92f, 0.95f, 1f),
				true,
				false);
		}
	}
}
