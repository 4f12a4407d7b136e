using System.Collections.Generic;
using UnityEngine;

namespace OriginalGame
{
	/// <summary>
	/// Holds the coins and the player's tools, and sets the unlocked tools to work on the block.
	/// </summary>
	public class BonusManager : MonoBehaviour
	{
		public static string PLAYER_PREFS_COINS = "PLAYER_PREFS_COINS";
		public static string PLAYER_PREFS_BONUS_LEVEL = "PLAYER_PREFS_BONUS_LEVEL_";

		public static BonusManager instance;

		public BonusParameter Parameters = new BonusParameter();

		private long _coins;
		private Dictionary<int, float> toolTimes = new Dictionary<int, float>();
		private Dictionary<int, List<Cube>> toolCubes = new Dictionary<int, List<Cube>>();

		public long coins
		{
			get
			{
				return _coins;
			}

			set
			{
				// Stored as a string because PlayerPrefs has no long type.
				_coins = value;
				PlayerPrefs.SetString(PLAYER_PREFS_COINS, _coins.ToString());
				UIManager.instance.UpdateCoins(_coins);
			}
		}

		/// <summary>
		/// The coins one broken cube is worth without the small booster: it rises with the level and
		/// with the permanent multiplier.
		/// </summary>
		public long NoBoosterCubeValue
		{
			get { return (GameManager.instance.Level + 1) * (1 + IAPManager.instance.PermanentMultiplier); }
		}

		/// <summary>
		/// The small booster doubles what a broken cube pays while it is on.
		/// </summary>
		public long CubeValue
		{
			get { return NoBoosterCubeValue * (GameManager.instance.SmallBonus ? 2 : 1); }
		}

		private void Awake()
		{
			instance = this;
			_coins = long.Parse(PlayerPrefs.GetString(PLAYER_PREFS_COINS, "0"));
			foreach (BonusParameter.BonusParam bp in Parameters.Bonuses)
			{
				bp.level = PlayerPrefs.GetInt(PLAYER_PREFS_BONUS_LEVEL + bp.index, 0);
			}
		}

		void Start()
		{
			UIManager.instance.UpdateCoins(_coins);
		}

		/// <summary>
		/// Each tool takes its cubeDestroy cubes from the block, then breaks them once its time to
		/// break has passed.
		/// </summary>
		void Update()
		{
			foreach (BonusParameter.BonusParam bp in GetPlayerBonusList())
			{
				if (bp.index < 100)
				{
					continue;
				}

				if (!toolCubes.ContainsKey(bp.index))
				{
					toolCubes[bp.index] = new List<Cube>();
					toolTimes[bp.index] = 0;
				}

				List<Cube> cubes = toolCubes[bp.index];
				while (cubes.Count < bp.cubeDestroy)
				{
					Cube cube = CubeBuilder.instance.GetRandomExternalCube();
					if (!cube)
					{
						break;
					}
					cube.hitByBonus = true;
					cubes.Add(cube);
				}

				toolTimes[bp.index] += Time.deltaTime;
				if (toolTimes[bp.index] >= bp.TimeToBreak())
				{
					toolTimes[bp.index] = 0;
					foreach (Cube cube in cubes)
					{
						if (cube)
						{
							cube.Hit(true);
						}
					}
					cubes.Clear();
				}
			}
		}

		/// <summary>
		/// Restarts every tool's cycle; the cubes they had taken are left to CubeBuilder.ResethitByBonus.
		/// </summary>
		public void ResetBonuses()
		{
			toolTimes.Clear();
			toolCubes.Clear();
		}

		public List<BonusParameter.BonusParam> GetPlayerBonusList()
		{
			return Parameters.Bonuses.FindAll(bp => bp.level > 0);
		}

		/// <summary>
		/// The first tool not yet unlocked, or null when all are.
		/// </summary>
		public BonusParameter.BonusParam GetNextBonus()
		{
			return Parameters.Bonuses.Find(bp => bp.level == 0);
		}

		public void UnlockBonusFromIndex(int index)
		{
			BonusParameter.BonusParam bonus = Parameters.Bonuses.Find(bp => bp.index == index);
			bonus.level = 1;
			PlayerPrefs.SetInt(PLAYER_PREFS_BONUS_LEVEL + index, bonus.level);
			BonusList.instance.UpdateBonusList();
		}

		public GameObject GetUnlockObjectForIndex(int index)
		{
			return Parameters.Bonuses.Find(bp => bp.index == index).unlockObject;
		}
	}
}
