/*
 * Fills the tool text with one localized line per unlocked tool, then refreshes each diamond bonus
 * slot; Start runs this once, and BonusManager reruns it after each unlock.
 */
using System.Collections.Generic;
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace OriginalGame
{
	/// <summary>
	/// The shop's slots and the shown list of the player's tools.
	/// </summary>
	public class BonusList : MonoBehaviour
	{
		public static BonusList instance;

		public NoAdsSlot NoAdsSlot;
		public List<IAPPurchaseSlot> IAPSlots;
		public List<IAPBonusSlot> IAPBonusSlots;
		public Text ToolList;

		private void Awake()
		{
			instance = this;
		}

		void Start()
		{
			UpdateBonusList();
		}

		public void UpdateIAPBonuses()
		{
			foreach (IAPBonusSlot slot in IAPBonusSlots)
			{
				slot.Refresh();
			}
		}

		public void UpdateBonusList()
		{
			List<string> tools = new List<string>();
			foreach (BonusParameter.BonusParam bp in BonusManager.instance.GetPlayerBonusList())
			{
				// For example, tool 101 at level 1 puts 101 in place of {X} and 1 in place of {L}.
				tools.Add(LeanLocalization.GetTranslationText("TOOL").Replace("{X}", bp.index.ToString()).Replace("{L}", bp.level.ToString()));
			}
			ToolList.text = string.Join("\n", tools);

			UpdateIAPBonuses();
		}
	}
}
