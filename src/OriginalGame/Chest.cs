using DG.Tweening;
using UnityEngine;

namespace OriginalGame
{
	/// <summary>
	/// The chest that opens after a core: it shows the tool it unlocked, if any, then closes.
	/// </summary>
	public class Chest : MonoBehaviour
	{
		public Transform TopChest;
		public Transform BonusPop;
		public GameObject Bonus;

		private float topChestStartY;
		private bool canHit;

		private void Awake()
		{
			topChestStartY = TopChest.localPosition.y;
		}

		/// <summary>
		/// The chest appears closed and empty, ready to be hit.
		/// </summary>
		public void Grow()
		{
			canHit = true;
			TopChest.localPosition = new Vector3(0, topChestStartY, 0);
			if (BonusPop.childCount > 0)
			{
				Destroy(BonusPop.GetChild(0).gameObject);
			}
			GetComponent<Collider>().enabled = true;
		}

		/// <summary>
		/// Opens once: the lid rises, the unlocked tool shows, then the chest closes.
		/// </summary>
		public void Hit()
		{
			if (!canHit)
			{
				return;
			}
			canHit = false;

			if (Bonus != null)
			{
				GameObject go = Instantiate(Bonus);
				go.transform.parent = BonusPop;
				go.transform.localPosition = Vector3.zero;
				Bonus = null;
			}

			GetComponent<Collider>().enabled = false;
			DOTween.Sequence().Append(TopChest.DOLocalMoveY(4f, 0.3f)).AppendInterval(1f).OnComplete(() => GameManager.instance.HideChest());
		}
	}
}
