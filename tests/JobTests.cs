/*
 * Drives the Knight survivor from start to finish. The first tests read the content pack and
 * prefabs that the shared start-up registered. The others spawn knights and enemy knights, press
 * skills through SkillLocator, advance the fixed clock with Tick, and read back soul, velocity,
 * damage taken and machine states. Expected damage figures are skill percentages of the base
 * damage of 12, so 230% gives 27.6. Timing checks count fixed ticks of 0.02 s and accept the tick
 * that first reaches the expected moment. Bodies are cleared by KnightTest.Dispose, and a test
 * removes anything else it spawns or subscribes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using KnightMod.Modules.BaseStates;
using KnightMod.Survivors.Knight;
using KnightMod.Survivors.Knight.SkillStates;
using RoR2;
using RoR2.CharacterAI;
using RoR2.Projectile;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using Xunit;

namespace KnightMod.Tests
{
	// One test for each job in the jobs table, in its order.
	public class JobTests : KnightTest
	{
		[Fact]
		public void StartRegistersTheKnight()
		{
			// The base stats checked here underlie the later figures: every expected hit is a
			// percentage of the base damage of 12, and Focus heals a share of the 110 base health.
			CharacterBody body = bodyPrefab.GetComponent<CharacterBody>();
			Assert.Equal(("ZALRIVO_KNIGHT_NAME", "ZALRIVO_KNIGHT_SUBTITLE"), (body.baseNameToken, body.subtitleNameToken));
			Assert.Equal((110f, 1f, 12f, 7.5f, 2), (body.baseMaxHealth, body.baseRegen, body.baseDamage, body.baseMoveSpeed, body.baseJumpCount));
			Assert.True(body._defaultCrosshairPrefab && body.preferredPodPrefab);

			// Assert.Single returns the lone entry and fails if there are none or several, so
			// these lines also fix the number of survivors, masters, buffs, projectiles and
			// unlockables at one each.
			SurvivorDef survivor = Assert.Single(pack.survivorDefs);
			Assert.Equal("KnightDisplay", survivor.displayPrefab.name);
			Assert.Equal(bodyPrefab, survivor.bodyPrefab);
			Assert.Equal(("ZALRIVO_KNIGHT_NAME", "ZALRIVO_KNIGHT_DESCRIPTION", "ZALRIVO_KNIGHT_OUTRO_FLAVOR", "ZALRIVO_KNIGHT_OUTRO_FAILURE", 101f),
				(survivor.displayNameToken, survivor.descriptionToken, survivor.outroFlavorToken, survivor.mainEndingEscapeFailureFlavorToken, survivor.desiredSortPosition));
			Assert.Equal(body.bodyColor, survivor.primaryColor);

			Assert.Equal("KnightMonsterMaster", Assert.Single(pack.masterPrefabs).name);
			// The exact array fixes both which entity states are registered and the order they are
			// registered in.
			Assert.Equal(new[] { typeof(NailSlash), typeof(VengefulSpirit), typeof(HowlingWraiths), typeof(KnightDash), typeof(ShadeDash), typeof(DesolateDive), typeof(Focus) }, pack.entityStateTypes);
			BuffDef soul = Assert.Single(pack.buffDefs);
			Assert.True(soul.name == "KnightSoulBuff" && soul.canStack);
			Assert.Equal("KnightVengefulSpiritProjectile", Assert.Single(pack.projectilePrefabs).name);
			Assert.Equal("ZALRIVO_KNIGHT_masteryUnlockable", Assert.Single(pack.unlockableDefs).cachedName);
			Assert.Equal(4, pack.skillFamilies.Count);
			// Flattening the four families' variants in order must give skillDefs exactly, so
			// every registered skill belongs to a family and the two lists agree in order.
			Assert.Equal(pack.skillFamilies.SelectMany(f => f.variants).Select(v => v.skillDef), pack.skillDefs);
		}

		[Fact]
		public void SkillsSitInTheirSlots()
		{
			SkillLocator skills = bodyPrefab.GetComponent<SkillLocator>();
			// Slot lists the selectable variants of one skill slot, in family order.
			SkillDef[] Slot(GenericSkill skill) => skill.skillFamily.variants.Select(v => v.skillDef).ToArray();

			SteppedSkillDef nail = Assert.IsType<SteppedSkillDef>(Assert.Single(Slot(skills.primary)));
			// Two steps with a 0.4 s grace; SwingsAlternateAndEndOnTime relies on this to see the
			// step reset after a longer pause.
			Assert.Equal(("KnightNail", 2, 0.4f, "Weapon"), (nail.skillName, nail.stepCount, nail.stepGraceDuration, nail.activationStateMachineName));

			SkillDef[] secondary = Slot(skills.secondary);
			Assert.Equal(new[] { "KnightVengefulSpirit", "KnightHowlingWraiths", "KnightFocus" }, secondary.Select(s => s.skillName));
			// Focus runs on the Body machine and, with mustKeyPress false, can start while the key
			// stays held, as FocusHealsWhileHeld does.
			Assert.Equal(new[] { "Weapon", "Weapon", "Body" }, secondary.Select(s => s.activationStateMachineName));
			Assert.Equal(new[] { true, true, false }, secondary.Select(s => s.mustKeyPress));

			SkillDef[] utility = Slot(skills.utility);
			Assert.Equal(new[] { "KnightMothwingCloak", "KnightShadeCloak" }, utility.Select(s => s.skillName));
			// Mothwing Cloak needs and spends no stock, so it can be used again at once, which
			// MothwingCloakDashesAndIsReadyAgain checks.
			Assert.Equal((0, 0), (utility[0].requiredStock, utility[0].stockToConsume));
			// This 1.5 s recharge is the figure that ShadeCloakIsInvincibleThenCoolsDown measures.
			Assert.Equal(1.5f, utility[1].baseRechargeInterval);

			SkillDef dive = Assert.Single(Slot(skills.special));
			Assert.Equal(("KnightDesolateDive", "Body"), (dive.skillName, dive.activationStateMachineName));
			Assert.True(skills.passiveSkill.enabled);
			// The passive's name token must resolve to its English text through Language.
			Assert.Equal("SOUL Vessel", Language.GetString(skills.passiveSkill.skillNameToken));

			EntityStateMachine[] machines = bodyPrefab.GetComponents<EntityStateMachine>();
			// There are three machines in this order, and the other tests find them by customName
			// through Machine.
			Assert.Equal(new[] { "Body", "Weapon", "Weapon2" }, machines.Select(m => m.customName));
			// The Body machine starts in SpawnTeleporterState and falls back to
			// GenericCharacterMain, which the Focus and dive tests wait for.
			Assert.Equal((typeof(GenericCharacterMain), typeof(SpawnTeleporterState)), (machines[0].mainStateType.stateType, machines[0].initialStateType.stateType));
		}

		[Fact]
		public void ModelIsSetUp()
		{
			GameObject model = bodyPrefab.GetComponent<ModelLocator>().modelTransform.gameObject;
			CharacterModel.RendererInfo[] infos = model.GetComponent<CharacterModel>().baseRendererInfos;
			// Renderer order matters: index 0 is the cloak and index 4 is the outline, and the
			// next checks read them by position.
			Assert.Equal(new[] { "matKnightCloak", "matKnightShell", "matKnightBlack", "matKnightNail", "matKnightOutline" }, infos.Select(i => i.defaultMaterial.name));
			// The cloak draws both faces (cull off), while the outline culls back faces and casts
			// no shadow.
			Assert.Equal((int)CullMode.Off, infos[0].defaultMaterial.GetInt("_Cull"));
			Assert.Equal((int)CullMode.Back, infos[4].defaultMaterial.GetInt("_Cull"));
			Assert.Equal(ShadowCastingMode.Off, infos[4].defaultShadowCastingMode);

			Assert.Equal(new[] { "NailGroup", "UpSlashGroup", "DownSlashGroup" }, model.GetComponents<HitBoxGroup>().Select(g => g.groupName));
			SkinDef skin = Assert.Single(model.GetComponent<ModelSkinController>().skins);
			Assert.Equal("DEFAULT_SKIN", skin.nameToken);
			// The one default skin reuses the model's renderer infos element by element.
			Assert.Equal(infos, skin.rendererInfos);
			Assert.Empty(model.GetComponent<CharacterModel>().itemDisplayRuleSet.keyAssetRuleGroups);
		}

		[Fact]
		public void TokensAreInEnglishAndPortuguese()
		{
			CharacterBody body = bodyPrefab.GetComponent<CharacterBody>();
			SurvivorDef survivor = pack.survivorDefs[0];
			SkillLocator.PassiveSkill passive = bodyPrefab.GetComponent<SkillLocator>().passiveSkill;
			// Collects every skill's name and description tokens, plus the body, survivor, lore,
			// mastery skin, passive and achievement tokens.
			IEnumerable<string> tokens = pack.skillDefs.SelectMany(s => new[] { s.skillNameToken, s.skillDescriptionToken }).Concat(new[]
			{
				body.baseNameToken, body.subtitleNameToken, survivor.descriptionToken, survivor.outroFlavorToken, survivor.mainEndingEscapeFailureFlavorToken,
				"ZALRIVO_KNIGHT_LORE", "ZALRIVO_KNIGHT_MASTERY_SKIN_NAME", passive.skillNameToken, passive.skillDescriptionToken,
				"ACHIEVEMENT_ZALRIVO_KNIGHT_MASTERYACHIEVEMENT_NAME", "ACHIEVEMENT_ZALRIVO_KNIGHT_MASTERYACHIEVEMENT_DESCRIPTION"
			});
			foreach (string token in tokens)
			{
				// A token counts as translated when its English lookup differs from the token
				// itself, and its pt-BR text must differ from the English text.
				Assert.NotEqual(token, Language.GetString(token));
				Assert.NotEqual(Language.GetString(token), Language.GetString(token, "pt-BR"));
			}

			string Description(string key) => Language.GetString("ZALRIVO_KNIGHT_" + key + "_DESCRIPTION");
			// The quoted percentages match the damage the behaviour tests expect from base damage
			// 12: 230% gives 27.6, 650% gives 78, 280% gives 33.6 and 700% gives 84. Focus's 25%
			// of 110 health gives the 27.5 healed.
			Assert.Contains("230%", Description("PRIMARY_NAIL"));
			Assert.Contains("650%", Description("SECONDARY_SPIRIT"));
			Assert.Contains("3 times</style> for <style=cIsDamage>280%", Description("SECONDARY_WRAITHS"));
			Assert.Contains("700%", Description("SPECIAL_DIVE"));
			Assert.Contains("25%", Description("SECONDARY_FOCUS"));
			// The unlockable takes its name token from the mastery achievement.
			Assert.Equal("ACHIEVEMENT_ZALRIVO_KNIGHT_MASTERYACHIEVEMENT_NAME", pack.unlockableDefs[0].nameToken);
		}

		[Fact]
		public void NailHitsBankSoulUpToNine()
		{
			// Two enemies stand 1.5 ahead, one on each side, so a single swing reaches both and
			// banks 2 soul.
			GameObject knight = Knight();
			Enemy(-1f, 0f, 1.5f);
			Enemy(1f, 0f, 1.5f);
			Assert.True(Skills(knight).primary.ExecuteIfReady());
			Tick(0.5f);
			Assert.Equal(2, Soul(knight));

			// Six more soul makes 8. The next swing's two hits would make 10, but the total stops
			// at 9.
			GiveSoul(knight, 6);
			Skills(knight).primary.ExecuteIfReady();
			Tick(0.5f);
			Assert.Equal(9, Soul(knight));
		}

		[Fact]
		public void SideSlashHitsAheadPausesAndResumes()
		{
			GameObject knight = Knight();
			// Only the enemy ahead should be hit; the one 1.5 behind shows the swing does not
			// reach backwards.
			GameObject ahead = Enemy(0f, 0f, 1.5f), behind = Enemy(0f, 0f, -1.5f);
			Motor(knight).velocity = new Vector3(2f, 0f, 0f);
			Skills(knight).primary.ExecuteIfReady();

			// 27.6 is 230% of the base damage of 12.
			TickUntil(() => Damage(ahead) > 0f);
			Assert.Equal(27.6, Damage(ahead), 3);
			// One tick after the hit the knight is frozen at zero velocity; 0.06 s later the
			// earlier (2, 0, 0) is back.
			Tick(0.02f);
			AssertVector(Vector3.zero, Motor(knight).velocity);
			Tick(0.06f);
			AssertVector(new Vector3(2f, 0f, 0f), Motor(knight).velocity);
			Assert.Equal(0f, Damage(behind));
		}

		[Fact]
		public void SwingsAlternateAndEndOnTime()
		{
			GameObject knight = Knight();
			EntityStateMachine weapon = Machine(knight, "Weapon");
			List<int> steps = new List<int>();
			float lasted = 0f;
			// The two short pauses keep the step sequence going, while 0.6 s is longer than the
			// 0.4 s grace.
			foreach (float pause in new[] { 0.1f, 0.1f, 0.6f, 0f })
			{
				Skills(knight).primary.ExecuteIfReady();
				Tick(0.02f);
				// Read one tick in, once the new NailSlash has entered the Weapon machine.
				steps.Add(((NailSlash)weapon.state).swingIndex);
				// Adds the tick already run to the ticks until the swing leaves the machine; only
				// the last swing's length is kept after the loop.
				lasted = 0.02f + TickUntil(() => !(weapon.state is NailSlash));
				Tick(pause);
			}
			// Steps go 0, 1, then 0 again as the two steps wrap. The fourth swing follows the 0.6
			// s pause and starts at 0 again instead of going on to 1.
			Assert.Equal(new[] { 0, 1, 0, 0 }, steps);
			// Through AssertAt this accepts 0.419 to 0.441 s.
			AssertAt(0.42f, lasted);
		}

		[Fact]
		public void UpSlashHitsAbove()
		{
			GameObject knight = Knight();
			GameObject above = Enemy(0f, 3f, 0.5f);
			// Aiming mostly upward, with the enemy 3 above and 0.5 ahead, is expected to produce
			// the up slash.
			Input(knight).aimDirection = new Vector3(0f, 0.9f, 0.3f).normalized;
			Skills(knight).primary.ExecuteIfReady();
			Tick(0.3f);
			Assert.Equal(27.6, Damage(above), 3);
		}

		[Fact]
		public void PogoDivesThenBouncesOffAnEnemyBelow()
		{
			// An airborne knight aiming steeply down performs the down slash; setting jumpCount to
			// 2 first lets the bounce be seen resetting it.
			GameObject knight = Knight(grounded: false);
			Vector3 aim = new Vector3(0f, -1f, 0.3f).normalized;
			Input(knight).aimDirection = aim;
			Motor(knight).jumpCount = 2;
			Skills(knight).primary.ExecuteIfReady();
			Tick(0.02f);
			// One tick in, the knight dives along the aim at 22 units per second.
			AssertVector(aim * 22f, Motor(knight).velocity);

			// The enemy appears below only now, so the bounce comes from this hit: velocity.y
			// becomes 15 and jumpCount returns to 0.
			GameObject below = Enemy(0f, -2f, 0.5f);
			Tick(0.02f);
			Assert.True(Damage(below) > 0f);
			Assert.Equal(15f, Motor(knight).velocity.y);
			Assert.Equal(0, Motor(knight).jumpCount);
		}

		[Fact]
		public void VengefulSpiritSpendsSoulFiresAndRecoils()
		{
			GameObject knight = Knight();
			GiveSoul(knight, 2);
			// 2 soul is below the cost; a third soul makes the skill castable, and the cast spends
			// all 3.
			Assert.False(Skills(knight).secondary.ExecuteIfReady());

			GiveSoul(knight, 1);
			Vector3 aim = new Vector3(1f, 0.5f, 0f).normalized;
			Input(knight).aimDirection = aim;
			Assert.True(Skills(knight).secondary.ExecuteIfReady());
			Tick(0.2f);
			Assert.Equal(0, Soul(knight));
			// The expected recoil for an aim of (1, 0.5, 0) is (-8, 0, 0): level, and opposite to
			// the aim's horizontal direction.
			AssertVector(new Vector3(-8f, 0f, 0f), Motor(knight).velocity);

			// Instantiate adds a (Clone) suffix to copies, so the projectile is found by that name
			// in the scene list.
			GameObject spirit = GameObject.Find("KnightVengefulSpiritProjectile(Clone)");
			ProjectileSimple flight = spirit.GetComponent<ProjectileSimple>();
			Assert.Equal((55f, 0.9f), (flight.desiredForwardSpeed, flight.lifetime));
			// 78 is 650% of the base damage of 12.
			Assert.Equal(78f, spirit.GetComponent<ProjectileDamage>().damage, 3);
			Assert.Equal(knight, spirit.GetComponent<ProjectileController>().owner);
			AssertVector(aim, spirit.transform.forward);
			// Projectiles are not in the list that Dispose clears, so the test removes this one
			// itself.
			UnityEngine.Object.Destroy(spirit);

			// The template loaded from this key must keep a speed other than 55, so setting up the
			// spirit did not change the shared template.
			ProjectileSimple template = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/FMJRamping.prefab").WaitForCompletion().GetComponent<ProjectileSimple>();
			Assert.NotEqual(55f, template.desiredForwardSpeed);
		}

		[Fact]
		public void HowlingWraithsBlastThreeTimesAbove()
		{
			GameObject knight = Knight();
			GameObject enemy = Enemy(0f, 2.8f, 7.5f);
			Pick(Skills(knight).secondary, "KnightHowlingWraiths");
			GiveSoul(knight, 3);
			// A nonzero starting velocity lets the per-tick check show that the cast holds the
			// knight still.
			Motor(knight).velocity = new Vector3(3f, 0f, 0f);
			List<(float, float)> blasts = new List<(float, float)>();
			float age = 0f;
			// Logs each server damage event with the time of the tick that raised it; age is set
			// before Time.Tick so each entry carries that tick's time.
			Action<DamageReport> record = report => blasts.Add((age, report.damageDealt));
			GlobalEventManager.onServerDamageDealt += record;
			// The handler sits on a static event, so finally removes it even when an assert fails,
			// keeping later tests' damage out of this list.
			try
			{
				Skills(knight).secondary.ExecuteIfReady();
				// 30 ticks is 0.6 s, well past the last blast.
				for (int tick = 1; tick <= 30; tick++)
				{
					age = tick * Time.fixedDeltaTime;
					Time.Tick();
					AssertVector(Vector3.zero, Motor(knight).velocity);
				}
			}
			finally
			{
				GlobalEventManager.onServerDamageDealt -= record;
			}
			Assert.Equal(0, Soul(knight));
			Assert.Equal(3, blasts.Count);
			// The three blasts come 0.1 s apart starting at 0.15 s, each dealing 33.6, which is
			// 280% of 12.
			AssertAt(0.15f, blasts[0].Item1);
			AssertAt(0.25f, blasts[1].Item1);
			AssertAt(0.35f, blasts[2].Item1);
			Assert.All(blasts, b => Assert.Equal(33.6, b.Item2, 3));
		}

		[Fact]
		public void FocusHealsWhileHeld()
		{
			GameObject knight = Knight();
			Pick(Skills(knight).secondary, "KnightFocus");
			GiveSoul(knight, 9);
			HealthComponent health = knight.GetComponent<HealthComponent>();
			// Starts at 50 of 110 health with the secondary key held down.
			health.health = 50f;
			Input(knight).skill2.down = true;
			Skills(knight).secondary.ExecuteIfReady();
			// After 0.92 s one heal has landed: 3 of the 9 soul are spent and 27.5 (25% of 110) is
			// healed, taking health from 50 to 77.5.
			Tick(0.92f);
			Assert.Equal((6, 77.5f), (Soul(knight), health.health));

			// Releasing the key ends Focus within 0.04 s, and the Body machine returns to its main
			// state.
			Input(knight).skill2.down = false;
			Tick(0.04f);
			Assert.IsType<GenericCharacterMain>(Machine(knight, "Body").state);
		}

		[Fact]
		public void MothwingCloakDashesAndIsReadyAgain()
		{
			GameObject knight = Knight();
			// On the ground the dash follows the move input, (1, 0, 0), at 37.5.
			Input(knight).moveVector = new Vector3(1f, 0f, 0f);
			Skills(knight).utility.ExecuteIfReady();
			Tick(0.02f);
			AssertVector(new Vector3(37.5f, 0f, 0f), Motor(knight).velocity);
			// By 0.28 s the velocity is expected to have dropped to 9 along the same line.
			Tick(0.26f);
			AssertVector(new Vector3(9f, 0f, 0f), Motor(knight).velocity);
			Assert.True(Skills(knight).utility.ExecuteIfReady());

			// An airborne knight dashes along its aim, vertical part included. (0, 0.6, 0.8) is
			// already unit length, so the velocity is exactly aim × 37.5.
			GameObject flier = Knight(grounded: false);
			Vector3 aim = new Vector3(0f, 0.6f, 0.8f);
			Input(flier).aimDirection = aim;
			Skills(flier).utility.ExecuteIfReady();
			Tick(0.02f);
			AssertVector(aim * 37.5f, Motor(flier).velocity);
		}

		[Fact]
		public void ShadeCloakIsInvincibleThenCoolsDown()
		{
			GameObject knight = Knight();
			CharacterBody body = knight.GetComponent<CharacterBody>();
			Pick(Skills(knight).utility, "KnightShadeCloak");
			Skills(knight).utility.ExecuteIfReady();
			Tick(0.02f);
			// During the cloak the body carries HiddenInvincibility and sits on the fakeActor
			// layer.
			Assert.True(body.HasBuff(RoR2Content.Buffs.HiddenInvincibility));
			Assert.Equal(LayerIndex.fakeActor.intVal, knight.layer);

			// At 0.28 s both are cleared and the layer is back to 0, and with no stock left the
			// cloak cannot be cast again.
			Tick(0.26f);
			Assert.False(body.HasBuff(RoR2Content.Buffs.HiddenInvincibility));
			Assert.Equal(0, knight.layer);
			Assert.False(Skills(knight).utility.ExecuteIfReady());
			// Stock returns 1.5 s after the cast (0.28 already ticked plus the wait), matching
			// baseRechargeInterval.
			AssertAt(1.5f, 0.28f + TickUntil(() => Skills(knight).utility.stock > 0));
		}

		[Fact]
		public void DesolateDiveHopsFallsAndBlasts()
		{
			GameObject knight = Knight();
			CharacterBody body = knight.GetComponent<CharacterBody>();
			// The enemy stands 8.5 ahead on the ground, within reach of the landing blast.
			GameObject enemy = Enemy(0f, 0f, 8.5f);
			GiveSoul(knight, 3);
			Skills(knight).special.ExecuteIfReady();
			// One tick in, all 3 soul are spent and the knight hops up at 12: airborne, invincible
			// and immune to fall damage.
			Tick(0.02f);
			Assert.Equal(0, Soul(knight));
			AssertVector(Vector3.up * 12f, Motor(knight).velocity);
			Assert.False(Motor(knight).isGrounded);
			Assert.True(body.HasBuff(RoR2Content.Buffs.HiddenInvincibility));
			Assert.Equal(CharacterBody.BodyFlags.IgnoreFallDamage, body.bodyFlags);

			// The hop turns into a fall after 0.2 s, and the knight then drops at 60.
			AssertAt(0.2f, 0.02f + TickUntil(() => Motor(knight).velocity.y < 0f));
			AssertVector(Vector3.down * 60f, Motor(knight).velocity);
			// The test lands the knight by setting isGrounded itself.
			Motor(knight).isGrounded = true;
			// The blast comes 0.02 to 0.06 s after touchdown; 84 is 700% of 12.
			Assert.InRange(TickUntil(() => Damage(enemy) > 0f), 0.02f, 0.06f);
			Assert.Equal(84.0, Damage(enemy), 3);
			// One tick later the knight has stopped.
			Tick(0.02f);
			AssertVector(Vector3.zero, Motor(knight).velocity);

			// About 0.34 s after the blast the Body machine is back in its main state, with
			// invincibility and the fall-damage flag removed.
			AssertAt(0.34f, TickUntil(() => Machine(knight, "Body").state is GenericCharacterMain));
			Assert.False(body.HasBuff(RoR2Content.Buffs.HiddenInvincibility));
			Assert.Equal(CharacterBody.BodyFlags.None, body.bodyFlags);
		}

		[Fact]
		public void MasteryIsGrantedForAWinOnMonsoon()
		{
			// The local user's cached body is a spawned knight, so the achievement check sees the
			// knight in play.
			LocalUser user = new LocalUser { cachedBody = Knight().GetComponent<CharacterBody>() };
			AchievementManager.Install(user);
			// A main-ending win at difficulty scaling value 3 should grant exactly one achievement
			// and its unlockable.
			Run.onClientGameOverGlobal(null, new RunReport { gameEnding = RoR2Content.GameEndings.MainEnding, difficulty = new DifficultyDef { scalingValue = 3f } });
			Assert.Equal(new[] { "ZALRIVO_KNIGHT_masteryAchievement" }, user.achievements);
			Assert.Equal(new[] { "ZALRIVO_KNIGHT_masteryUnlockable" }, user.unlockables);
		}

		[Fact]
		public void MasterSpawnsTheKnightAndClosesIn()
		{
			GameObject master = pack.masterPrefabs[0];
			Assert.Equal(bodyPrefab, master.GetComponent<CharacterMaster>().bodyPrefab);
			AISkillDriver[] drivers = master.GetComponents<AISkillDriver>();
			// Sorting makes driver order irrelevant; the match means each of the four slots has
			// exactly one driver.
			Assert.Equal(new[] { SkillSlot.Primary, SkillSlot.Secondary, SkillSlot.Utility, SkillSlot.Special }, drivers.Select(d => d.skillSlot).OrderBy(s => s));
			Assert.All(drivers, d => Assert.Equal(AISkillDriver.MovementType.ChaseMoveTarget, d.movementType));
		}

		[Fact]
		public void SwingAndDashSurviveTheNetwork()
		{
			NetworkWriter writer = new NetworkWriter();
			// A swing index written on one side must read back unchanged on the other.
			new NailSlash { swingIndex = 1 }.OnSerialize(writer);
			NailSlash remoteSwing = new NailSlash();
			remoteSwing.OnDeserialize(new NetworkReader(writer.ToArray()));
			Assert.Equal(1, remoteSwing.swingIndex);

			GameObject knight = Knight();
			// A diagonal move input gives the dash a direction with two nonzero parts.
			Input(knight).moveVector = new Vector3(0.6f, 0f, 0.8f);
			Skills(knight).utility.ExecuteIfReady();
			Tick(0.02f);
			writer = new NetworkWriter();
			// The live dash is written, read into a fresh KnightDash and written again; equal
			// bytes show that every serialized field reads back.
			Machine(knight, "Body").state.OnSerialize(writer);
			KnightDash remoteDash = new KnightDash();
			remoteDash.OnDeserialize(new NetworkReader(writer.ToArray()));
			NetworkWriter again = new NetworkWriter();
			remoteDash.OnSerialize(again);
			Assert.Equal(writer.ToArray(), again.ToArray());
		}

		private class TimedProbe : ExampleTimedSkillState
		{
			/// <summary>
			/// Kept static so the test can read it after the machine has dropped the probe
			/// instance.
			/// </summary>
			public static List<(string, float)> log = new List<(string, float)>();
			protected override void OnCastEnter() => log.Add(("enter", fixedAge));
			protected override void OnCastExit() => log.Add(("exit", fixedAge));
			public override void OnExit() => log.Add(("end", fixedAge));
		}

		private class DelayedProbe : ExampleDelayedSkillState
		{
			public static float castAt;
			protected override void OnCastEnter() => castAt = fixedAge;
		}

		[Fact]
		public void TimedSkillStatesKeepTheirWindows()
		{
			GameObject knight = Knight();
			// At attack speed 2 the probe expects cast enter at 0.15 s, cast exit at 0.675 s and
			// the state's exit at 0.75 s.
			knight.GetComponent<CharacterBody>().baseAttackSpeed = 2f;
			Machine(knight, "Weapon2").SetNextState(new TimedProbe());
			Tick(1f);
			Assert.Equal(new[] { "enter", "exit", "end" }, TimedProbe.log.Select(e => e.Item1));
			AssertAt(0.15f, TimedProbe.log[0].Item2);
			AssertAt(0.675f, TimedProbe.log[1].Item2);
			AssertAt(0.75f, TimedProbe.log[2].Item2);

			// Back at attack speed 1, the delayed probe's cast comes 0.3 s in.
			knight.GetComponent<CharacterBody>().baseAttackSpeed = 1f;
			Machine(knight, "Weapon2").SetNextState(new DelayedProbe());
			Tick(0.5f);
			AssertAt(0.3f, DelayedProbe.castAt);
		}
	}
}
