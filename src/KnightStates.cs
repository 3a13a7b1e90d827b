/*
 * Init passes seven skill state types to Content.AddEntityState, one call each: the nail, two
 * spells, two dashes, the dive and Focus.
 */
using KnightMod.Modules;
using KnightMod.Survivors.Knight.SkillStates;

namespace KnightMod.Survivors.Knight
{
	public static class KnightStates
	{
		public static void Init()
		{
			Content.AddEntityState(typeof(NailSlash));
			Content.AddEntityState(typeof(VengefulSpirit));
			Content.AddEntityState(typeof(HowlingWraiths));
			Content.AddEntityState(typeof(KnightDash));
			Content.AddEntityState(typeof(ShadeDash));
			Content.AddEntityState(typeof(DesolateDive));
			Content.AddEntityState(typeof(Focus));
		}
	}
}
