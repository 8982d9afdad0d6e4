/*
 * A warning modal that adds no behaviour to BaseModal.
 */
using UnityEngine;

public class NoCoinsWarningModal : BaseModal
{
}
