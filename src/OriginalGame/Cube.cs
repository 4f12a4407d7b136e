using UnityEngine;

namespace OriginalGame
{
	/// <summary>
	/// One cube of the block. The core's break ends the block.
	/// </summary>
	public class Cube : MonoBehaviour
	{
		public int x;
		public int y;
		public int z;
		public bool hitByBonus;
		public bool broken;

		/// <summary>
		/// Breaks the cube once and pays its value; the break effect plays when asked.
		/// </summary>
		public void Hit(bool effect)
		{
			if (broken)
			{
				return;
			}

			if (effect)
			{
				GameObject fx = Instantiate(CubeBuilder.instance.BreakEffect);
				fx.transform.parent = transform.parent;
				fx.transform.localPosition = transform.localPosition;
			}

			BonusManager.instance.coins += BonusManager.instance.CubeValue;
			Break();

			// An even count of blocks done opens the chest, an odd one the lottery.
			if (CompareTag("CoreCube"))
			{
				if (GameManager.instance.CubeForLevel % 2 == 0)
				{
					GameManager.instance.ShowChest();
				}
				else
				{
					GameManager.instance.ShowLottery();
				}
			}
		}

		/// <summary>
		/// Breaks the cube without paying: the offline popup pays for it.
		/// </summary>
		public void HitFromPassive()
		{
			if (!broken)
			{
				Break();
			}
		}

		private void Break()
		{
			broken = true;
			gameObject.SetActive(false);
			CubeBuilder.instance.CubeBroken();
		}
	}
}
