/*
 * Grants SOUL on the server. Init reserves a modded damage type and subscribes to server damage
 * events. Any damage that a Knight body deals while carrying that type adds soulPerHit through
 * KnightSoul.Add. Damage from other bodies, or damage without the tag, gives nothing.
 */
using R2API;
using RoR2;
using UnityEngine;

namespace KnightMod.Survivors.Knight
{
	public static class KnightHooks
	{
		public static DamageAPI.ModdedDamageType soulGainDamageType;

		public static void Init()
		{
			soulGainDamageType = DamageAPI.ReserveDamageType();
			GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;
		}

		public static bool IsKnight(CharacterBody body)
		{
			// Matches the NAME token built in KnightTokens.
			return body && body.baseNameToken == KnightSurvivor.KNIGHT_PREFIX + "NAME";
		}

		private static void OnServerDamageDealt(DamageReport report)
		{
			if (report == null || report.damageInfo == null) return;
			if (!IsKnight(report.attackerBody)) return;

			if (DamageAPI.HasModdedDamageType(report.damageInfo, soulGainDamageType))
			{
				KnightSoul.Add(report.attackerBody, KnightStaticValues.soulPerHit);
			}
		}
	}
}
