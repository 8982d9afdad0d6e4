/*
 * BeginTimer restarts the countdown, showing each number from count down to 1 for a second, then
 * hides the text and fires OnFinishTimer. StopTimer cancels it without firing. Adding a handler
 * twice leaves one copy.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// Counts down before the machine starts (3, 2, 1) and tells its listeners when it ends
public class StartTimer : MonoBehaviour
{
	public int count = 3;
	public Text timerText;

	private Action _onFinishTimer;

	public event Action OnFinishTimer
	{
		add
		{
			_onFinishTimer -= value;
			_onFinishTimer += value;
		}
		remove
		{
			_onFinishTimer -= value;
		}
	}

	public void BeginTimer()
	{
		StopTimer();
		// Started by name because StopCoroutine with a string stops only coroutines started by
		// that name.
		StartCoroutine("CountDown");
	}

	public void StopTimer()
	{
		StopCoroutine("CountDown");
		ShowText(false);
	}

	void ShowText(bool show)
	{
		if (timerText != null)
		{
			timerText.gameObject.SetActive(show);
		}
	}

	IEnumerator CountDown()
	{
		ShowText(true);
		// With count 0 the loop is skipped and the timer finishes at once.
		for (int i = count; i > 0; i--)
		{
			if (timerText != null)
			{
				timerText.text = i.ToString();
			}
			yield return new WaitForSeconds(1f);
		}
		ShowText(false);
		if (_onFinishTimer != null)
		{
			_onFinishTimer();
		}
	}
}
