/*
 * Sets the text of a confirmation prompt that names the membership type the player is about to
 * buy, in place of the current one.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class MembershipWarningModal : MonoBehaviour {
	public Text membershipWarning;

	public void SetMembershipType(MembershipType membershipType) {
		// The enum name is inserted as it is, with no localization.
		this.membershipWarning.text = "Are you sure you want to\nbuy a " + membershipType.ToString() + " Membership?\n\nThis will replace your\ncurrent active membership.";
	}
}
