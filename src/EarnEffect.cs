/*
 * Plays the prize sound once when this object starts, through its own AudioSource.
 */
using UnityEngine;

public class EarnEffect : MonoBehaviour {
	public AudioSource audioSource;

	void Start () {
		this.audioSource = GetComponent<AudioSource>();
		Grid.soundManager.PlaySingle( this.audioSource, "uc_prize_effect" );
	}
}
