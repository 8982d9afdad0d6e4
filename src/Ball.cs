using UnityEngine;

// A basketball: held and thrown by the flick, scored once through the hoop (DidShoot)
public class Ball : MonoBehaviour
{
	public BallType type;
	public int baseScore = 2;
	public GameObject effect;

	public bool DidShoot { get; set; }
	public bool IsHeld { get; set; }
	public bool IsThrown { get; set; }
	public int Score { get; set; }

	Rigidbody _body;

	void Awake()
	{
		_body = GetComponent<Rigidbody>();
		Score = baseScore;
	}

	public void ActivateEffect()
	{
		effect.SetActive(true);
	}

	public void DeactivateEffect()
	{
		Score = baseScore;
		effect.SetActive(false);
	}

	// Launches the ball to pass through target after rising height above its start
	public void ShootBall(Vector3 target, float height)
	{
		Vector3 start = transform.position;
		float gravity = -Physics.gravity.y;
		float up = Mathf.Sqrt(2f * gravity * height);
		float time = up / gravity + Mathf.Sqrt(2f * Mathf.Max(0f, height - (target.y - start.y)) / gravity);

		_body.velocity = new Vector3((target.x - start.x) / time, up, (target.z - start.z) / time);
	}
}
