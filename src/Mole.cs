using UnityEngine;
using Lanretor.Recycler;

// What a popper holds: an alien to hit, an item that must not be hit, or a bonus round's prize or life-up
public class Mole : MonoBehaviour
{
	public enum ParticleType
	{
		Whack,
		Lucky
	}

	public int score = 1;			// points for hitting it; 0 for prizes and items
	public bool canHit = true;		// false: hitting it is a strike
	public bool isLifeUp;
	public Animator animator;

	private bool _isHit;

	public int Score { get { return score; } }
	public bool CanHit { get { return canHit; } }
	public bool IsLifeUp { get { return isLifeUp; } }
	// An alien still up and not hit yet: letting it go back is a strike
	public bool IsEnemy { get { return canHit && score > 0 && !_isHit; } }
	public bool CanReturn { get { return !IsEnemy; } }

	public void Hit()
	{
		_isHit = true;
		if (animator != null)
		{
			animator.SetTrigger("hit");
		}
	}

	public void Return()
	{
		if (animator != null)
		{
			animator.SetTrigger("return");
		}
	}

	public void SpawnParticles(ParticleType particleType)
	{
		GameObject particles = ObjectRecycler.Spawn(particleType == ParticleType.Lucky ? "lucky_particles" : "whack_particles");
		particles.transform.position = transform.position;
	}
}
