using UnityEngine;

// A prize in a crane machine
public class CraneItem : BaseItem {
}

// Marks a prize that rides the Octo Claw's belt
public class BeltItem : MonoBehaviour {
}
