/*
 * Purchase-failed modal that adds nothing to the base modal's behaviour.
 */
using UnityEngine;

public class PurchaseFailedModal : BaseModal 
{
}
