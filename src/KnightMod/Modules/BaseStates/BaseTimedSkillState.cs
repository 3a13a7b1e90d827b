using EntityStates;

namespace KnightMod.Modules.BaseStates
{
	/// <summary>
	/// A skill that lasts TimedBaseDuration / attack speed, with a cast window between two
	/// fractions of that duration; it goes back to the main state at the end.
	/// </summary>
	public abstract class BaseTimedSkillState : BaseSkillState
	{
		public abstract float TimedBaseDuration { get; }
		public abstract float TimedBaseCastStartPercentTime { get; }
		public virtual float TimedBaseCastEndPercentTime => 1f;

		protected float duration;
		protected float castStartTime;
		protected float castEndTime;
		protected bool hasFired;
		protected bool isFiring;

		public override void OnEnter()
		{
			base.OnEnter();
			duration = TimedBaseDuration / attackSpeedStat;
			castStartTime = TimedBaseCastStartPercentTime * duration;
			castEndTime = TimedBaseCastEndPercentTime * duration;
		}

		protected virtual void OnCastEnter() { }
		protected virtual void OnCastFixedUpdate() { }
		protected virtual void OnCastExit() { }

		public override void FixedUpdate()
		{
			base.FixedUpdate();

			if (!hasFired && fixedAge >= castStartTime)
			{
				hasFired = true;
				isFiring = true;
				OnCastEnter();
			}

			if (isFiring)
			{
				OnCastFixedUpdate();
				if (fixedAge >= castEndTime)
				{
					isFiring = false;
					OnCastExit();
				}
			}

			if (isAuthority && fixedAge >= duration)
			{
				outer.SetNextStateToMain();
			}
		}
	}
}
