/*
 * A modal with no members of its own; it behaves as BaseModal.
 */
using UnityEngine;

public class RemoveAdsModal : BaseModal
{
}
