/*
 * Adds nothing to BaseModal; everything it does comes from the base class.
 */
using UnityEngine;

public class FeedbackRequestModal : BaseModal
{
}
