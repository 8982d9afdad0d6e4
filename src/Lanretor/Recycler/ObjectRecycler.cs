using System.Collections.Generic;
using UnityEngine;

namespace Lanretor.Recycler
{
	// Spawns copies of its prefabs by key (the prefab's name), reusing a copy that was put away (deactivated)
	public class ObjectRecycler : MonoBehaviour
	{
		public List<GameObject> prefabs;

		private static ObjectRecycler _instance;
		private readonly Dictionary<string, List<GameObject>> _pool = new Dictionary<string, List<GameObject>>();

		void Awake()
		{
			_instance = this;
		}

		public static GameObject Spawn(string key)
		{
			List<GameObject> pool;
			if (!_instance._pool.TryGetValue(key, out pool))
			{
				_instance._pool[key] = pool = new List<GameObject>();
			}
			GameObject spawned = pool.Find(x => x != null && !x.activeSelf);
			if (spawned == null)
			{
				spawned = Instantiate(_instance.prefabs.Find(x => x.name == key));
				pool.Add(spawned);
			}
			spawned.SetActive(true);
			return spawned;
		}
	}
}
