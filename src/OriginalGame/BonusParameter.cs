using System;
using System.Collections.Generic;
using UnityEngine;

namespace OriginalGame
{
	/// <summary>
	/// The tools' table. Tools have index 100 and up, in the order they unlock; level is the
	/// player's level of the tool, 0 while it is locked.
	/// </summary>
	[Serializable]
	public class BonusParameter
	{
		[Serializable]
		public class BonusParam
		{
			public int index;
			public int level;
			public float timeToBreak;
			public float reductionPerLevel;
			public int cubeDestroy;
			public int levelMinToUnlock;
			public int levelMaxToUnlock;
			public GameObject unlockObject;

			/// <summary>
			/// Seconds between two breaks, levels counted as in PassiveGeneration.GetIncomePerSecond.
			/// </summary>
			public float TimeToBreak()
			{
				if (level <= 10)
				{
					return timeToBreak - reductionPerLevel * (level - 1);
				}
				return timeToBreak - reductionPerLevel * 9 - 0.1f * (level - 10);
			}
		}

		public List<BonusParam> Bonuses = new List<BonusParam>
		{
			new BonusParam { index = 100, timeToBreak = 2f, reductionPerLevel = 0.1f, cubeDestroy = 1, levelMinToUnlock = 0, levelMaxToUnlock = 0 },
			new BonusParam { index = 101, timeToBreak = 3f, reductionPerLevel = 0.15f, cubeDestroy = 2, levelMinToUnlock = 0, levelMaxToUnlock = 1 },
			new BonusParam { index = 102, timeToBreak = 4f, reductionPerLevel = 0.2f, cubeDestroy = 3, levelMinToUnlock = 1, levelMaxToUnlock = 3 },
			new BonusParam { index = 103, timeToBreak = 5f, reductionPerLevel = 0.25f, cubeDestroy = 5, levelMinToUnlock = 2, levelMaxToUnlock = 5 },
			new BonusParam { index = 104, timeToBreak = 6f, reductionPerLevel = 0.3f, cubeDestroy = 8, levelMinToUnlock = 4, levelMaxToUnlock = 8 },
			new BonusParam { index = 105, timeToBreak = 8f, reductionPerLevel = 0.4f, cubeDestroy = 12, levelMinToUnlock = 6, levelMaxToUnlock = 12 }
		};
	}
}
