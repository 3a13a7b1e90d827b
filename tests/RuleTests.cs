/*
 * Tests for the knight's soul resource, hit tagging, aim-dependent slash and dash behaviour, the
 * dive special, focus, and the mastery achievement. Each test builds its scene through the
 * KnightTest helpers, drives skills by setting input and calling ExecuteIfReady, and advances time
 * with Tick or TickUntil. It then checks soul counts, damage taken, motor velocity, the body state
 * machine or achievements.
 */
using System.Linq;
using KnightMod.Survivors.Knight;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace KnightMod.Tests
{
	// The rules, branches and error paths that the jobs rest on.
	public class RuleTests : KnightTest
	{
		[Fact]
		public void SoulChangesOnlyOnTheServerAndNeverOverspends()
		{
			GameObject knight = Knight();
			CharacterBody body = knight.GetComponent<CharacterBody>();
			GiveSoul(knight, 2);
			// Asking for 3 soul with 2 held fails and must leave the count untouched.
			Assert.False(KnightSoul.TrySpend(body, 3));
			Assert.Equal(2, Soul(knight));

			// With the server inactive, Add must do nothing and TrySpend must refuse even an
			// affordable cost. The finally block restores the flag so later steps and tests run as
			// server.
			NetworkServer.active = false;
			try
			{
				KnightSoul.Add(body, 1);
				Assert.False(KnightSoul.TrySpend(body, 1));
			}
			finally
			{
				NetworkServer.active = true;
			}
			Assert.Equal(2, Soul(knight));
		}

		[Fact]
		public void OnlyTheKnightsTaggedHitsGiveSoul()
		{
			GameObject knight = Knight();
			GameObject other = Spawn(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/LemurianBody"), Vector3.zero, TeamIndex.Player);
			Enemy(0f, 0f, 1.5f);
			HitBoxGroup nail = knight.GetComponent<ModelLocator>().modelTransform.GetComponents<HitBoxGroup>()[0];

			OverlapAttack untagged = new OverlapAttack { attacker = knight, teamIndex = TeamIndex.Player, damage = 1f, hitBoxGroup = nail };
			OverlapAttack byOther = new OverlapAttack { attacker = other, teamIndex = TeamIndex.Player, damage = 1f, hitBoxGroup = nail };
			DamageAPI.AddModdedDamageType(byOther, KnightHooks.soulGainDamageType);
			// Both attacks must actually hit, so the zero soul counts come from tagging rather
			// than a miss. One attack is the knight's but untagged; the other is tagged but not
			// the knight's.
			Assert.True(untagged.Fire() && byOther.Fire());
			Assert.Equal((0, 0), (Soul(knight), Soul(other)));
		}

		[Fact]
		public void SteepDownAimOnTheGroundIsASideSlash()
		{
			GameObject knight = Knight();
			GameObject ahead = Enemy(0f, 0f, 1.5f), below = Enemy(0f, -2.5f, 0.5f);
			// This aim points steeply down, yet on the ground only the enemy ahead is hit, for
			// 27.6.
			Input(knight).aimDirection = new Vector3(0f, -0.95f, 0.3f).normalized;
			Skills(knight).primary.ExecuteIfReady();
			Tick(0.3f);
			Assert.Equal(27.6, Damage(ahead), 3);
			Assert.Equal(0f, Damage(below));
		}

		[Fact]
		public void InTheAirAStickWellAwayFromTheAimWinsTheDash()
		{
			GameObject knight = Knight(grounded: false);
			// The stick along x is far from the up-forward aim, so the dash follows the stick at
			// 37.5.
			Input(knight).aimDirection = new Vector3(0f, 0.6f, 0.8f);
			Input(knight).moveVector = new Vector3(1f, 0f, 0f);
			Skills(knight).utility.ExecuteIfReady();
			Tick(0.02f);
			AssertVector(new Vector3(37.5f, 0f, 0f), Motor(knight).velocity);
		}

		[Fact]
		public void DiveFromTheAirSkipsTheHopAndLandsAfterThreeSeconds()
		{
			GameObject knight = Knight(grounded: false);
			GameObject enemy = Enemy(0f, 0f, 5f);
			GiveSoul(knight, 3);
			Skills(knight).special.ExecuteIfReady();
			Tick(0.02f);
			AssertVector(Vector3.down * 60f, Motor(knight).velocity);
			// TickUntil counts from after the first 0.02 tick, so that tick is added back before
			// comparing with 3 seconds.
			AssertAt(3f, 0.02f + TickUntil(() => Damage(enemy) > 0f));
		}

		[Fact]
		public void FocusEndsWhenSoulRunsShort()
		{
			GameObject knight = Knight();
			Pick(Skills(knight).secondary, "KnightFocus");
			GiveSoul(knight, 3);
			Input(knight).skill2.down = true;
			Skills(knight).secondary.ExecuteIfReady();
			// Holding the key, focus drains all 3 soul and returns to the main state within 0.9 to
			// 1 second.
			Assert.InRange(TickUntil(() => Machine(knight, "Body").state is EntityStates.GenericCharacterMain), 0.9f, 1f);
			Assert.Equal(0, Soul(knight));
		}

		[Fact]
		public void MasteryNeedsTheKnightAWinOrObliterationAndMonsoon()
		{
			LocalUser knight = new LocalUser { cachedBody = Knight().GetComponent<CharacterBody>() };
			LocalUser other = new LocalUser { cachedBody = Spawn(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/LemurianBody"), Vector3.zero, TeamIndex.Player).GetComponent<CharacterBody>() };
			AchievementManager.Install(knight);
			AchievementManager.Install(other);

			void End(GameEndingDef ending, float scaling) => Run.onClientGameOverGlobal(null, new RunReport { gameEnding = ending, difficulty = new DifficultyDef { scalingValue = scaling } });
			// A win at 2.9 scaling and a loss at 3 both fall short.
			End(RoR2Content.GameEndings.MainEnding, 2.9f);
			End(RoR2Content.GameEndings.StandardLoss, 3f);
			Assert.Empty(knight.achievements);

			End(RoR2Content.GameEndings.ObliterationEnding, 3f);
			Assert.Single(knight.achievements);
			Assert.Empty(other.achievements);
		}
	}
}
