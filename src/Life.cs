/*
 * Counts lives from 0 to maxLife and shows one icon per life left. Use takes one life, never going
 * below zero, and tells the delegate after every Use that leaves none. AddLife caps at maxLife.
 * Lives stay at 0 until ResetLife fills them.
 */
using UnityEngine;

// The player's lives, one icon each; tells its delegate when none is left
public class Life : MonoBehaviour
{
	public int maxLife = 3;
	public GameObject[] lifeIcons;

	private int _life;
	private ILife _delegate;

	public ILife Delegate
	{
		get { return _delegate; }
		set { _delegate = value; }
	}

	public void Use()
	{
		_life = Mathf.Max(_life - 1, 0);
		UpdateIcons();
		if (_life == 0 && _delegate != null)
		{
			_delegate.OnLifeEmpty();
		}
	}

	public void AddLife(int amount)
	{
		_life = Mathf.Min(_life + amount, maxLife);
		UpdateIcons();
	}

	public void ResetLife()
	{
		_life = maxLife;
		UpdateIcons();
	}

	void UpdateIcons()
	{
		if (lifeIcons == null)
			return;
		for (int i = 0; i < lifeIcons.Length; i++)
		{
			// Icon i shows while i < _life. With 2 lives, icons 0 and 1 show and icon 2 is hidden.
			lifeIcons[i].SetActive(i < _life);
		}
	}
}
