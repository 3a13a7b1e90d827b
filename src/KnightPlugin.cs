/*
 * Entry point that runs once the loader creates the plug-in. instance is set first because loading
 * the Knight's bundle reads KnightPlugin.instance. The content pack provider is then registered so
 * the game can collect what the Knight's setup listed.
 */
using BepInEx;
using KnightMod.Modules;
using KnightMod.Survivors.Knight;

namespace KnightMod
{
	[BepInDependency("com.bepis.r2api")]
	[BepInPlugin(MODUID, MODNAME, MODVERSION)]
	public class KnightPlugin : BaseUnityPlugin
	{
		public const string MODUID = "com.Zalrivo.KnightMod";
		public const string MODNAME = "KnightMod";
		public const string MODVERSION = "1.0.0";

		public static KnightPlugin instance;

		private void Awake()
		{
			instance = this;
			Log.Init(Logger);

			new KnightSurvivor().Initialize();

			// The game sees the Knight only through this content pack.
			new ContentPacks().Initialize();
		}
	}
}
