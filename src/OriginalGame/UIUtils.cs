using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace OriginalGame
{
	public static class UIUtils
	{
		/// <summary>
		/// True when a UI element lies under the screen position.
		/// </summary>
		public static bool IsPointerOverUIObject(Vector2 position)
		{
			List<RaycastResult> results = new List<RaycastResult>();
			EventSystem.current.RaycastAll(new PointerEventData(EventSystem.current) { position = position }, results);
			return results.Count > 0;
		}
	}
}
