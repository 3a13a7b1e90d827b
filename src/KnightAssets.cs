/*
 * Loads borrowed base-game effect prefabs into static fields and builds the Vengeful Spirit
 * projectile by cloning a base-game piercing projectile. Init runs CreateEffects, then
 * CreateProjectiles. Both fetch prefabs through LoadAddressable, which blocks until the load
 * finishes and logs a warning for any key that yields nothing. A field stays null when its load
 * fails and no fallback applies, so code that reads these fields must allow for that.
 */
using R2API;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace KnightMod.Survivors.Knight
{
	// Effects and the projectile are borrowed from vanilla assets.
	public static class KnightAssets
	{
		// nail slash / impact
		public static GameObject nailSwingEffect;
		public static GameObject nailHitEffect;

		public static GameObject dashEffect;        // HuntressBlinkEffect
		public static GameObject shadeDashEffect;   // ImpBlinkEffect

		public static GameObject wraithsEffect;

		// Desolate Dive: ground slam impact
		public static GameObject diveImpactEffect;

		public static GameObject focusHealEffect;

		public static GameObject vengefulSpiritProjectile;

		public static void Init(AssetBundle assetBundle)
		{
			CreateEffects();
			CreateProjectiles();
		}

		private static GameObject LoadAddressable(string key)
		{
			GameObject asset = Addressables.LoadAssetAsync<GameObject>(key).WaitForCompletion();
			// Unity's bool conversion counts both a null and a destroyed object as missing. The
			// asset is returned either way, so callers still have to check it.
			if (!asset)
			{
				Modules.Log.Warning("Knight: missing vanilla asset " + key);
			}
			return asset;
		}

		// optional effects fall back to a sibling when missing
		private static void CreateEffects()
		{
			nailSwingEffect     = LoadAddressable("RoR2/Base/Merc/MercSwordSlash.prefab");
			nailHitEffect       = LoadAddressable("RoR2/Base/Merc/OmniImpactVFXSlashMerc.prefab");

			// dashEffect is loaded before the shade dash because the shade dash falls back to it.
			// For the same reason, wraithsEffect is loaded before diveImpactEffect.
			dashEffect          = LoadAddressable("RoR2/Base/Huntress/HuntressBlinkEffect.prefab");
			shadeDashEffect     = LoadAddressable("RoR2/Base/Imp/ImpBlinkEffect.prefab") ?? dashEffect;

			wraithsEffect       = LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/OmniEffect/OmniExplosionVFXQuick");
			diveImpactEffect    = LoadAddressable("RoR2/Base/Loader/LoaderGroundSlam.prefab") ?? wraithsEffect;

			focusHealEffect     = LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/MedkitHealEffect");
		}

		private static void CreateProjectiles()
		{
			// Vengeful Spirit is a clone of a piercing vanilla projectile
			GameObject template = LoadAddressable("RoR2/Base/Commando/FMJRamping.prefab") ?? LegacyResourcesAPI.Load<GameObject>("Prefabs/Projectiles/FMJ");
			// If neither the addressable nor the legacy path loads, vengefulSpiritProjectile stays
			// null and nothing is registered.
			if (!template)
			{
				Modules.Log.Error("Knight: no piercing projectile found; Vengeful Spirit disabled");
				return;
			}

			vengefulSpiritProjectile = PrefabAPI.InstantiateClone(template, "KnightVengefulSpiritProjectile");

			ProjectileSimple projectileSimple = vengefulSpiritProjectile.GetComponent<ProjectileSimple>();
			// Speed and lifetime are overridden only when the clone has a ProjectileSimple;
			// otherwise it keeps the template's movement values.
			if (projectileSimple)
			{
				projectileSimple.desiredForwardSpeed = KnightStaticValues.vengefulSpiritSpeed;
				projectileSimple.lifetime = KnightStaticValues.vengefulSpiritLifetime;
			}

			Modules.Content.AddProjectilePrefab(vengefulSpiritProjectile);
		}
	}
}
