using UnityEngine;

// A rack of the prize wall and its shelves, top to bottom
public class Rack : MonoBehaviour
{
	/// <summary>
	/// Index 0 is the top shelf.
	/// </summary>
	public Shelf[] shelves;
}
