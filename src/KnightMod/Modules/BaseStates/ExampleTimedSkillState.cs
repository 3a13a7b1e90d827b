/*
 * Template timed skill with a base duration of 1.5 and cast start and end fractions of 0.2 and
 * 0.9. OnCastEnter, OnCastFixedUpdate and OnCastExit are left empty.
 */
using KnightMod.Survivors.Knight;
using RoR2;
using UnityEngine;

namespace KnightMod.Modules.BaseStates
{
	//This is a basic skill.
	public class ExampleTimedSkillState : BaseTimedSkillState
	{
		public override float TimedBaseDuration => 1.5f;
		public override float TimedBaseCastStartPercentTime => 0.2f;
		public override float TimedBaseCastEndPercentTime => 0.9f;

		protected override void OnCastEnter()
		{

		}

		protected override void OnCastFixedUpdate()
		{

		}

		protected override void OnCastExit()
		{

		}
	}
}
