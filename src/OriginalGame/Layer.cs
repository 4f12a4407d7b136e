using UnityEngine;

namespace OriginalGame
{
	/// <summary>
	/// Holds only a layer index for other scripts.
	/// </summary>
	public class Layer : MonoBehaviour
	{

		public int Index;

		// Use this for initialization
		void Start()
		{

		}

		// Update is called once per frame
		void Update()
		{

		}
	}
}
