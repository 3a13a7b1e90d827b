/*
 * Holds the plug-in's log source and writes warnings and errors to it. Init must run first,
 * because _logSource stays null until then.
 */
using BepInEx.Logging;

namespace KnightMod.Modules
{
	internal static class Log
	{
		private static ManualLogSource _logSource;

		internal static void Init(ManualLogSource logSource)
		{
			_logSource = logSource;
		}

		internal static void Warning(object data) => _logSource.LogWarning(data);
		internal static void Error(object data) => _logSource.LogError(data);
	}
}
