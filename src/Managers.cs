/*
 * Keeps one instance alive across scene loads: the first to wake becomes Instance and survives
 * loading, and later copies destroy their own GameObject.
 */
using UnityEngine;

public class Managers : MonoBehaviour { 
	private static Managers s_Instance = null;

	public static Managers Instance
	{
		get { return s_Instance; }
		private set { s_Instance = value; }
	}

	private void Awake()
	{
		if (Instance != null) {
			if (Instance != this) {
				Destroy(gameObject);
			}
		} else {
			s_Instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}
}
