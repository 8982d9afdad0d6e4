/*
 * Picks poppers without repeats. Pop raises them, and popTime later marks them popped and calls
 * machine.OnPopControllerPop. Return lowers only those still up, calling the machine before each
 * one and again popTime later. Float and ReturnPoppersFromFloat shift the popped poppers by
 * floatHeight. ResetPoppers stops pending callbacks, so none fire after a reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Selects the poppers of a round, pops them up and brings them back, and tells the machine at each step
public class PopController : MonoBehaviour
{
	public Whackamole machine;
	public List<Popper> poppers;
	public int bonusPopperCount = 3;
	public float popTime = 0.5f;
	public float floatHeight = 0.5f;

	private List<Popper> _selectedPoppers = new List<Popper>();
	private bool _isFloating;
	private bool _hasPopped;

	public List<Popper> SelectedPoppers { get { return _selectedPoppers; } }

	public void SelectRandomPoppers(int count)
	{
		// Works on a copy so that each pick is removed and can't repeat. Asking for more than
		// there are poppers selects them all, in random order.
		List<Popper> free = new List<Popper>(poppers);
		_selectedPoppers = new List<Popper>();
		for (int i = 0; i < count && free.Count > 0; i++)
		{
			int index = UnityEngine.Random.Range(0, free.Count);
			_selectedPoppers.Add(free[index]);
			free.RemoveAt(index);
		}
	}

	public void SelectBonusPoppers()
	{
		SelectRandomPoppers(bonusPopperCount);
	}

	public void Pop()
	{
		foreach (Popper popper in _selectedPoppers)
		{
			popper.Pop();
		}
		StartCoroutine(AfterMove(() => {
			_hasPopped = true;
			machine.OnPopControllerPop();
		}));
	}

	public void Return()
	{
		_hasPopped = false;
		_isFloating = false;
		List<Popper> returned = new List<Popper>();
		foreach (Popper popper in _selectedPoppers.ToArray())
		{
			if (popper.IsPopped)
			{
				machine.OnBeforeReturnPopper(popper);
				popper.Return();
				returned.Add(popper);
			}
		}
		// returned is captured, so the delayed callback reports exactly the poppers lowered now,
		// even if the selection is replaced meanwhile.
		StartCoroutine(AfterMove(() => {
			returned.ForEach(machine.OnReturnPopper);
			machine.OnPopControllerReturn();
		}));
	}

	public void ResetPoppers()
	{
		StopAllCoroutines();
		_hasPopped = false;
		_isFloating = false;
		foreach (Popper popper in poppers)
		{
			popper.ResetPopper();
		}
		_selectedPoppers = new List<Popper>();
	}

	// True once the poppers are all the way up, until they go back
	public bool HasPoppedPoppers()
	{
		return _hasPopped;
	}

	// Zero gravity: the popped poppers float up until ReturnPoppersFromFloat
	public void Float()
	{
		_isFloating = true;
		MoveFloaters(floatHeight);
	}

	public void ReturnPoppersFromFloat()
	{
		// Lowers only if Float raised them, so a call without Float, or a second call, doesn't
		// sink them. OnReturnFloaters still follows after popTime.
		if (_isFloating)
		{
			MoveFloaters(-floatHeight);
		}
		_isFloating = false;
		StartCoroutine(AfterMove(machine.OnReturnFloaters));
	}

	void MoveFloaters(float height)
	{
		foreach (Popper popper in _selectedPoppers)
		{
			if (popper.IsPopped)
			{
				// A relative move, so each Float must be matched by one lowering to get back to
				// popped height.
				popper.transform.localPosition += Vector3.up * height;
			}
		}
	}

	IEnumerator AfterMove(Action action)
	{
		yield return new WaitForSeconds(popTime);
		action();
	}
}
