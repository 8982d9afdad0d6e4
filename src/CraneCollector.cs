/*
 * Specialises the generic collect area for crane items without adding behaviour.
 */
using UnityEngine;

public class CraneCollector : CollectArea<CraneItem> 
{
}
