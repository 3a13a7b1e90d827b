using RoR2;

namespace KnightMod.Modules.Achievements
{
	/// <summary>
	/// Granted when a run is won or ended by obliteration as RequiredCharacterBody, on a
	/// difficulty whose scaling is at least RequiredDifficultyCoefficient.
	/// </summary>
	public abstract class BaseMasteryAchievement : BaseAchievement
	{
		public abstract string RequiredCharacterBody { get; }
		public abstract float RequiredDifficultyCoefficient { get; }

		public override void OnInstall()
		{
			base.OnInstall();
			Run.onClientGameOverGlobal += OnClientGameOverGlobal;
		}

		private void OnClientGameOverGlobal(Run run, RunReport runReport)
		{
			GameEndingDef ending = runReport.gameEnding;
			if (!ending || !(ending.isWin || ending == RoR2Content.GameEndings.ObliterationEnding)) return;

			CharacterBody body = localUser.cachedBody;
			if (body && body.bodyIndex == BodyCatalog.FindBodyIndex(RequiredCharacterBody)
				&& runReport.difficulty.scalingValue >= RequiredDifficultyCoefficient)
			{
				Grant();
			}
		}
	}
}
