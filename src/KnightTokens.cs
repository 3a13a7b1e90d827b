/*
 * Registers the Knight's display strings under KnightSurvivor.KNIGHT_PREFIX, each in English and
 * Brazilian Portuguese. Init calls AddKnightTokens, which hands each token with its two texts to
 * Add. Damage percentages, hit counts, the SOUL cap and cost, and the Focus tick are read from
 * KnightStaticValues when the strings are built, so the text follows those values. The mastery
 * achievement strings instead use keys produced by Modules.Tokens.
 */
using KnightMod.Survivors.Knight.Achievements;
using R2API;
using System;

namespace KnightMod.Survivors.Knight
{
	public static class KnightTokens
	{
		public static void Init()
		{
			AddKnightTokens();
		}

		// English goes through Modules.Language; LanguageAPI adds pt-BR.
		private static void Add(string token, string english, string portuguese)
		{
			Modules.Language.Add(token, english);
			LanguageAPI.Add(token, portuguese, "pt-BR");
		}

		private static string Pct(float coefficient)
		{
			// Math.Round rounds halves to the even neighbour. For example, a coefficient of 2.5
			// gives "250%", while 0.125 gives 12.5, which rounds to 12, so the result is "12%".
			return string.Format("{0}%", Math.Round(100f * coefficient));
		}

		/// <summary>
		/// soulSpellCost is the default SoulSkillDef.soulCost.
		/// </summary>
		private static string SoulEn => string.Format("Costs <style=cIsUtility>{0} SOUL</style>.", KnightStaticValues.soulSpellCost);
		private static string SoulPt => string.Format("Custa <style=cIsUtility>{0} de ALMA</style>.", KnightStaticValues.soulSpellCost);

		public static void AddKnightTokens()
		{
			string prefix = KnightSurvivor.KNIGHT_PREFIX;
			// Environment.NewLine depends on the platform: "\r\n" on Windows and "\n" elsewhere.
			string NEWLINE = Environment.NewLine;

			// KnightHooks.IsKnight compares a body's baseNameToken against this same key, prefix +
			// "NAME".
			Add(prefix + "NAME",
				"The Knight", "O Cavaleiro");
			Add(prefix + "SUBTITLE",
				"Vessel of the Abyss", "Receptáculo do Abismo");

			// One plain sentence is followed by a color tag and then four tips. Each tip ends with
			// two line breaks, and the Portuguese text mirrors the English line by line.
			Add(prefix + "DESCRIPTION",
				"The Knight is a silent vessel that strikes with its nail and turns SOUL into spells."
				+ "<color=#CCD3E0>" + NEWLINE + NEWLINE
				+ "< ! > Nail hits gather SOUL - spells spend it." + NEWLINE + NEWLINE
				+ "< ! > Aim down in the air to pogo off enemies: each bounce restores your jumps." + NEWLINE + NEWLINE
				+ "< ! > Mothwing Cloak has no cooldown. Dash in any direction." + NEWLINE + NEWLINE
				+ "< ! > Focus trades SOUL for health. Find a safe moment." + NEWLINE + NEWLINE,
				"O Cavaleiro é um receptáculo silencioso que golpeia com seu ferrão e transforma ALMA em feitiços."
				+ "<color=#CCD3E0>" + NEWLINE + NEWLINE
				+ "< ! > Golpes de ferrão juntam ALMA - os feitiços a consomem." + NEWLINE + NEWLINE
				+ "< ! > Mire para baixo no ar para dar pogo nos inimigos: cada quique restaura seus pulos." + NEWLINE + NEWLINE
				+ "< ! > A Capa de Mariposa não tem recarga. Avance em qualquer direção." + NEWLINE + NEWLINE
				+ "< ! > O Foco troca ALMA por vida. Encontre um momento seguro." + NEWLINE + NEWLINE);

			Add(prefix + "LORE",
				"No cost too great. No mind to think. No will to break.",
				"Nenhum custo grande demais. Nenhuma mente para pensar. Nenhuma vontade a quebrar.");

			Add(prefix + "OUTRO_FLAVOR",
				"..and so it left, a shadow seeking the light.",
				"..e assim partiu, uma sombra em busca da luz.");

			Add(prefix + "OUTRO_FAILURE",
				"..and so it fell, its shade left behind.",
				"..e assim caiu, deixando sua sombra para trás.");

			Add(prefix + "MASTERY_SKIN_NAME",
				"Alternate", "Alternativa");

			Add(prefix + "PASSIVE_NAME",
				"SOUL Vessel", "Receptáculo de Alma");
			// The {0} slot receives soulMax, so the stated cap always matches the clamp in
			// KnightSoul.Add.
			Add(prefix + "PASSIVE_DESCRIPTION",
				string.Format("Nail hits gather <style=cIsUtility>SOUL</style> (max {0}). Spells spend it. <style=cIsUtility>Monarch Wings</style>: you can jump twice.", KnightStaticValues.soulMax),
				string.Format("Golpes de ferrão juntam <style=cIsUtility>ALMA</style> (máx {0}). Os feitiços a consomem. <style=cIsUtility>Asas de Monarca</style>: você pode pular duas vezes.", KnightStaticValues.soulMax));

			Add(prefix + "PRIMARY_NAIL_NAME",
				"Nail", "Ferrão");
			Add(prefix + "PRIMARY_NAIL_DESCRIPTION",
				"Slash for <style=cIsDamage>" + Pct(KnightStaticValues.nailDamageCoefficient) + " damage</style>. Aim up to slash upward; aim down in the air to <style=cIsUtility>pogo</style> off enemies.",
				"Golpeia causando <style=cIsDamage>" + Pct(KnightStaticValues.nailDamageCoefficient) + " de dano</style>. Mire para cima para golpear acima; mire para baixo no ar para dar <style=cIsUtility>pogo</style> nos inimigos.");

			Add(prefix + "SECONDARY_SPIRIT_NAME",
				"Vengeful Spirit", "Espírito Vingativo");
			Add(prefix + "SECONDARY_SPIRIT_DESCRIPTION",
				SoulEn + " Conjure a spirit that flies forward, <style=cIsDamage>piercing</style> enemies for <style=cIsDamage>" + Pct(KnightStaticValues.vengefulSpiritDamageCoefficient) + " damage</style>.",
				SoulPt + " Conjura um espírito que voa à frente, <style=cIsDamage>atravessando</style> inimigos e causando <style=cIsDamage>" + Pct(KnightStaticValues.vengefulSpiritDamageCoefficient) + " de dano</style>.");

			Add(prefix + "SECONDARY_WRAITHS_NAME",
				"Howling Wraiths", "Gritos Uivantes");
			// {0} takes the cost sentence, {1} the hit count and {2} the percentage. For example,
			// if wraithsHits were 3 and the coefficient 2.0, the text would read "strike 3 times
			// for 200% damage".
			Add(prefix + "SECONDARY_WRAITHS_DESCRIPTION",
				string.Format("{0} Scream, unleashing wraiths above you that strike <style=cIsDamage>{1} times</style> for <style=cIsDamage>{2} damage</style>.", SoulEn, KnightStaticValues.wraithsHits, Pct(KnightStaticValues.wraithsDamageCoefficient)),
				string.Format("{0} Grita, libertando espectros acima de você que atingem <style=cIsDamage>{1} vezes</style> com <style=cIsDamage>{2} de dano</style>.", SoulPt, KnightStaticValues.wraithsHits, Pct(KnightStaticValues.wraithsDamageCoefficient)));

			Add(prefix + "UTILITY_DASH_NAME",
				"Mothwing Cloak", "Capa de Mariposa");
			// This text and the Shade Cloak text below are fixed strings. Nothing from
			// KnightStaticValues is read into them, so "No cooldown" and the stated effects do not
			// follow any tuning change.
			Add(prefix + "UTILITY_DASH_DESCRIPTION",
				"<style=cIsUtility>No cooldown.</style> Dash in any direction. In the air, dash where you aim.",
				"<style=cIsUtility>Sem recarga.</style> Avança em qualquer direção. No ar, avança para onde você mira.");

			Add(prefix + "UTILITY_SHADE_NAME",
				"Shade Cloak", "Capa das Sombras");
			Add(prefix + "UTILITY_SHADE_DESCRIPTION",
				"Dash in any direction as a shadow: <style=cIsUtility>invulnerable</style> and <style=cIsUtility>passing through enemies</style>.",
				"Avança em qualquer direção como uma sombra: <style=cIsUtility>invulnerável</style> e <style=cIsUtility>atravessando inimigos</style>.");

			Add(prefix + "SPECIAL_DIVE_NAME",
				"Desolate Dive", "Mergulho Desolador");
			Add(prefix + "SPECIAL_DIVE_DESCRIPTION",
				SoulEn + " Plunge straight down, <style=cIsUtility>invulnerable</style>. The impact deals <style=cIsDamage>" + Pct(KnightStaticValues.diveDamageCoefficient) + " damage</style> around you.",
				SoulPt + " Mergulha direto para baixo, <style=cIsUtility>invulnerável</style>. O impacto causa <style=cIsDamage>" + Pct(KnightStaticValues.diveDamageCoefficient) + " de dano</style> ao redor.");

			Add(prefix + "SECONDARY_FOCUS_NAME",
				"Focus", "Foco");
			// The tick duration is formatted with the current culture, so 0.5 can print as "0,5s"
			// on some systems. The SOUL per tick reuses soulSpellCost. The heal share goes through
			// Pct, so a fraction of 0.1 shows as "10%".
			Add(prefix + "SECONDARY_FOCUS_DESCRIPTION",
				string.Format("Hold to focus SOUL: every {0}s spends <style=cIsUtility>{1} SOUL</style> to <style=cIsHealing>heal {2} max health</style>. You cannot move while focusing.",
					KnightStaticValues.focusTickDuration, KnightStaticValues.soulSpellCost, Pct(KnightStaticValues.focusHealFraction)),
				string.Format("Segure para concentrar ALMA: a cada {0}s gasta <style=cIsUtility>{1} de ALMA</style> para <style=cIsHealing>curar {2} da vida máxima</style>. Você não se move enquanto foca.",
					KnightStaticValues.focusTickDuration, KnightStaticValues.soulSpellCost, Pct(KnightStaticValues.focusHealFraction)));

			// Both keys derive from KnightMasteryAchievement.identifier. KnightUnlockables uses
			// the same name token for the mastery skin unlockable.
			Add(Modules.Tokens.GetAchievementNameToken(KnightMasteryAchievement.identifier),
				"The Knight: Mastery", "O Cavaleiro: Maestria");
			Add(Modules.Tokens.GetAchievementDescriptionToken(KnightMasteryAchievement.identifier),
				"As The Knight, beat the game or obliterate on Monsoon.",
				"Como O Cavaleiro, vença o jogo ou se oblitere no Monção.");
		}
	}
}
