using System.Collections.Generic;
using UnityEngine;

namespace OriginalGame
{
	/// <summary>
	/// Builds the block of unit cubes around its transform, the core at its centre, and tells
	/// GameManager how much of it is broken.
	/// </summary>
	public class CubeBuilder : MonoBehaviour
	{
		public static CubeBuilder instance;

		public GameObject BreakEffect;

		private GameObject currentCube;
		private Cube[,,] cubes = new Cube[0, 0, 0];
		private int size;
		private int brokenCount;

		private void Awake()
		{
			instance = this;
		}

		/// <summary>
		/// Replaces the current block with size x size x size cubes; size is odd, so one cube is the centre.
		/// </summary>
		public void BuildCube(int size)
		{
			DeleteCurrentCube();
			this.size = size;
			brokenCount = 0;
			cubes = new Cube[size, size, size];
			currentCube = new GameObject("Block");
			currentCube.transform.parent = transform;

			float half = (size - 1) / 2f;
			for (int x = 0; x < size; x++)
			{
				for (int y = 0; y < size; y++)
				{
					for (int z = 0; z < size; z++)
					{
						GameObject go = new GameObject("Cube", typeof(BoxCollider));
						go.tag = x == size / 2 && y == size / 2 && z == size / 2 ? "CoreCube" : "Cube";
						go.transform.parent = currentCube.transform;
						go.transform.localPosition = new Vector3(x - half, y - half, z - half);
						Cube cube = go.AddComponent<Cube>();
						cube.x = x;
						cube.y = y;
						cube.z = z;
						cubes[x, y, z] = cube;
					}
				}
			}
		}

		public void DeleteCurrentCube()
		{
			if (currentCube)
			{
				Destroy(currentCube);
			}
			currentCube = null;
			cubes = new Cube[0, 0, 0];
		}

		/// <summary>
		/// Turns the block about the world's axes.
		/// </summary>
		public void RotateCube(Vector3 euler)
		{
			currentCube.transform.localRotation = Quaternion.Euler(euler) * currentCube.transform.localRotation;
		}

		/// <summary>
		/// A random unbroken cube with an open face, neither the core nor taken by a tool; null when
		/// there is none.
		/// </summary>
		public Cube GetRandomExternalCube()
		{
			List<Cube> external = new List<Cube>();
			foreach (Cube cube in cubes)
			{
				if (!cube.broken && !cube.hitByBonus && !cube.CompareTag("CoreCube") && IsExternal(cube))
				{
					external.Add(cube);
				}
			}
			return external.Count == 0 ? null : external[Random.Range(0, external.Count)];
		}

		public void ResethitByBonus()
		{
			foreach (Cube cube in cubes)
			{
				cube.hitByBonus = false;
			}
		}

		public void CubeBroken()
		{
			brokenCount++;
			GameManager.instance.CubeProgress((float)brokenCount / cubes.Length);
		}

		private bool IsExternal(Cube cube)
		{
			return IsOpen(cube.x - 1, cube.y, cube.z) || IsOpen(cube.x + 1, cube.y, cube.z)
				|| IsOpen(cube.x, cube.y - 1, cube.z) || IsOpen(cube.x, cube.y + 1, cube.z)
				|| IsOpen(cube.x, cube.y, cube.z - 1) || IsOpen(cube.x, cube.y, cube.z + 1);
		}

		private bool IsOpen(int x, int y, int z)
		{
			return x < 0 || y < 0 || z < 0 || x >= size || y >= size || z >= size || cubes[x, y, z].broken;
		}
	}
}
