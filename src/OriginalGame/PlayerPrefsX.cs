using UnityEngine;

namespace OriginalGame
{
	/// <summary>
	/// Booleans kept in PlayerPrefs as 1 or 0.
	/// </summary>
	public static class PlayerPrefsX
	{
		public static bool GetBool(string key, bool defaultValue)
		{
			return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
		}

		public static void SetBool(string key, bool value)
		{
			PlayerPrefs.SetInt(key, value ? 1 : 0);
		}
	}
}
