/*
 * Stores SOUL as the stack count of KnightBuffs.soulBuff on a body. Get reads that count and gives
 * 0 for a missing body. Add and TrySpend change the count only on the server. Add clamps at
 * soulMax and ignores non-positive amounts. TrySpend returns false without changing anything when
 * the count is below the cost. SoulSkillDef adds this same count check to skill readiness.
 */
using JetBrains.Annotations;
using R2API;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace KnightMod.Survivors.Knight
{
	public static class KnightSoul
	{
		public static int Get(CharacterBody body)
		{
			if (!body) return 0;
			return body.GetBuffCount(KnightBuffs.soulBuff);
		}

		public static void Add(CharacterBody body, int amount)
		{
			if (!NetworkServer.active || !body || amount <= 0) return;
			body.SetBuffCount(KnightBuffs.soulBuff.buffIndex, Mathf.Min(Get(body) + amount, KnightStaticValues.soulMax));
		}

		public static bool TrySpend(CharacterBody body, int amount)
		{
			if (!NetworkServer.active || !body) return false;
			int soul = Get(body);
			if (soul < amount) return false;
			body.SetBuffCount(KnightBuffs.soulBuff.buffIndex, soul - amount);
			return true;
		}
	}

	// Not ready while the body holds less SOUL than the cost.
	public class SoulSkillDef : SkillDef
	{
		/// <summary>
		/// The cost text in KnightTokens shows soulSpellCost, this field's default.
		/// </summary>
		public int soulCost = KnightStaticValues.soulSpellCost;

		public override bool IsReady([NotNull] GenericSkill skillSlot)
		{
			return base.IsReady(skillSlot) && KnightSoul.Get(skillSlot.characterBody) >= soulCost;
		}
	}
}
