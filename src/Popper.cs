using UnityEngine;

// A hole of the machine: pops up holding a mole and goes back down; tapping it hits it
public class Popper : MonoBehaviour
{
	public Whackamole machine;
	public float popHeight = 0.5f;
	public bool isHit;

	private bool _isPopped;
	private Vector3 _downPosition;

	public bool IsPopped { get { return _isPopped; } }
	public bool CanHit { get { return _isPopped && !isHit; } }

	void Awake()
	{
		_downPosition = transform.localPosition;
	}

	public void Pop()
	{
		isHit = false;
		_isPopped = true;
		transform.localPosition = _downPosition + Vector3.up * popHeight;
	}

	public void Return()
	{
		_isPopped = false;
		transform.localPosition = _downPosition;
	}

	public void ResetPopper()
	{
		Return();
		isHit = false;
	}

	public void Hit()
	{
		isHit = true;
		machine.OnHitPopper(this);
	}

	void OnMouseDown()
	{
		if (CanHit)
		{
			Hit();
		}
	}
}
