/*
 * Chest that opens once per round. Hit draws a reward from GameManager, pays it or pops a bonus
 * object, and raises the lid with a DOTween sequence that ends by hiding the chest. ShowBonus
 * plays the same opening for display only, without paying. Reset closes the lid and clears the
 * round so the chest can be hit again.
 */
using DG.Tweening;
using UnityEngine;

namespace OriginalGame
{
	public class LotteryChest : MonoBehaviour
	{

		private float topChestStartY;
		public Transform TopChest;
		public bool Opened;
		public bool readyToReset;
		public GameObject Diamond;
		public GameObject Coin;
		public GameObject Bonus;
		public Transform BonusPop;
		/// <summary>
		/// Cleared on opening, so repeat hits before Reset do nothing.
		/// </summary>
		private bool canHit = true;

		// Use this for initialization
		void Start()
		{
			topChestStartY = TopChest.localPosition.y;
		}

		// Update is called once per frame
		void Update()
		{

		}

		public void Hit()
		{
			Debug.Log("hitchest");
			if (!canHit)
			{
				return;
			}

			canHit = false;
			Opened = true;
			// 0 pops a bonus tool, 1 gives a diamond, and any other value gives coins.
			int reward = GameManager.instance.GetLotteryReward();

			if (reward == 0)
			{
				Debug.Log("lottery tool");
				GameManager.instance.SetLotteryUnlockBonus(this);
				GameObject go = Object.Instantiate(Bonus);
				SetLayerRecursively(go, 9);
				// The scale is saved first because assigning a parent keeps the world scale;
				// restoring it keeps the prefab's own local scale.
				Vector3 s = go.transform.localScale;
				go.transform.parent = BonusPop;
				go.transform.localScale = s;
				go.transform.localPosition = Vector3.zero;
				go.transform.localEulerAngles = Vector3.zero;
			}
			else if (reward == 1)
			{
				Debug.Log("lottery diamond");
				Diamond.SetActive(true);
                IAPManager.instance.Diamonds += 1;
                IAPManager.instance.DiamondEarned += 1;
				
			}
			else
			{
				Debug.Log("lottery coin");
				Coin.SetActive(true);
				// Coins are size squared times (level + 1) times 4, e.g. size 5 at level 2 gives
				// 25 × 3 × 4 = 300.
				BonusManager.instance.coins += (GameManager.instance.GetSizeForLevel(GameManager.instance.Level) * GameManager.instance.GetSizeForLevel(GameManager.instance.Level) * (GameManager.instance.Level + 1) * 4);
			}

			Sequence seq = DOTween.Sequence();

			// The lid rises to local y 4 in 0.3 s and pauses 0.2 s; only after that is the chest
			// marked ready and hidden.
			seq.Append(TopChest.DOLocalMoveY(4f, 0.3f)).AppendInterval(0.2f).OnComplete(() =>
			{
				readyToReset = true;
				GameManager.instance.HideLotteryChest();
				GetComponent<Collider>().enabled = true;
			});

			// Disabled at once so the chest takes no hits while the lid moves; the end of the
			// sequence enables it again.
			GetComponent<Collider>().enabled = false;
		}

		public void ShowBonus()
		{
			canHit = false;
			Opened = true;
			int reward = GameManager.instance.GetLotteryDisplayReward();

			if (reward == 0)
			{
				Debug.Log("lottery tool");

				GameManager.instance.SetLotteryDisplayUnlockBonus(this);
				// With no Bonus set, a diamond is shown in place of the tool.
				if (Bonus != null)
				{
					GameObject go = Object.Instantiate(Bonus);
					SetLayerRecursively(go, 9);
					Vector3 s = go.transform.localScale;
					go.transform.parent = BonusPop;
					go.transform.localScale = s;
					go.transform.localPosition = Vector3.zero;
					go.transform.localEulerAngles = Vector3.zero;
				}
				else
				{
					Diamond.SetActive(true);
				}

			}
			else if (reward == 1)
			{
				Debug.Log("lottery diamond");
				Diamond.SetActive(true);
				
			}
			else
			{
				Coin.SetActive(true);
			}

			Sequence seq = DOTween.Sequence();

			seq.Append(TopChest.DOLocalMoveY(4f, 0.3f)).AppendInterval(0.2f).OnComplete(() =>
			{
				readyToReset = true;
				GetComponent<Collider>().enabled = true;
			});

			GetComponent<Collider>().enabled = false;
		}

		public void Reset()
		{
			canHit = true;
			Opened = false;
			Diamond.SetActive(false);
			Coin.SetActive(false);
			// x and z are reset to 0, and only the starting y is kept.
			TopChest.localPosition = new Vector3(0, topChestStartY, 0);
			readyToReset = false;
			Bonus = null;
			GetComponent<Collider>().enabled = true;

			if (BonusPop.childCount > 0)
			{
				// Only the first child is destroyed, since Hit and ShowBonus each place one object
				// there.
				Object.Destroy(BonusPop.GetChild(0).gameObject);
			}
		}

		private void SetLayerRecursively(GameObject obj, int newLayer)
		{
			if (null == obj)
			{
				return;
			}

			obj.layer = newLayer;

			foreach (Transform child in obj.transform)
			{
				if (null == child)
				{
					continue;
				}
				SetLayerRecursively(child.gameObject, newLayer);
			}
		}
	}
}
