using UnityEngine;

// An item of a game machine, known by its key
public class BaseItem : MonoBehaviour
{
	public string key;
}
