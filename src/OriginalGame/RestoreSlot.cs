/*
 * Button handler that asks DalmevanSauce to restore earlier purchases.
 */
using UnityEngine;

namespace OriginalGame
{
	public class RestoreSlot : MonoBehaviour
	{

		public void Restore()
		{
			DalmevanSauce.RestorePurchases();
		}
	}
}
