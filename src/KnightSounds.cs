/*
 * Names base-game Wwise sound events as constants and plays them on a given object. Play forwards
 * to Util.PlaySound, and PlayAttackSpeed forwards to Util.PlayAttackSpeedSound along with an
 * attack speed.
 */
using RoR2;
using UnityEngine;

namespace KnightMod.Survivors.Knight
{
	public static class KnightSounds
	{
		// Vanilla Wwise events.
		public const string NailSwing = "Play_merc_sword_swing";          // nail swing
		public const string NailHit   = "Play_merc_sword_impact";         // nail hit

		public const string Dash      = "Play_huntress_shift_mini_blink"; // Mothwing Cloak
		public const string ShadeDash = "Play_imp_attack_blink";          // Shade Cloak

		public const string VengefulSpirit = "Play_lunar_wisp_attack2_launch";

		public const string Wraiths        = "Play_mage_R_lightningBlast";

		// Desolate Dive
		public const string DiveStart      = "Play_merc_m2_uppercut";
		public const string DiveImpact     = "Play_parent_attack1_slam";
		public const string FocusHeal      = "Play_item_proc_TPhealingNova"; // Focus heal tick

		public static void Play(string soundEvent, GameObject source)
		{
			Util.PlaySound(soundEvent, source);
		}

		/// <summary>
		/// The attack speed is passed through unchanged; callers supply the value, and nothing here
		/// reads it from a body.
		/// </summary>
		public static void PlayAttackSpeed(string soundEvent, GameObject source, float attackSpeed)
		{
			Util.PlayAttackSpeedSound(soundEvent, source, attackSpeed);
		}
	}
}
