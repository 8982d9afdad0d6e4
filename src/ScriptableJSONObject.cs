using UnityEngine;

// Base of the data assets made in the editor (shop items)
[System.Serializable]
public class ScriptableJSONObject : ScriptableObject
{
}
