using KnightMod.Survivors.Knight;
using RoR2;
using UnityEngine;

namespace KnightMod.Modules.BaseStates
{
	//An example timed skill. Can be copied and customized to create more, if you don't want to make them all from scratch
	public class ExampleDelayedSkillState : BaseTimedSkillState
	{
		/// <summary>
		/// With a start fraction of 0.2, the cast begins 0.3 s into the 1.5 s duration.
		/// </summary>
		public override float TimedBaseDuration => 1.5f;
		public override float TimedBaseCastStartPercentTime => 0.2f;

		protected override void OnCastEnter()
		{

		}
	}
}
