/*
 * Keeps the count and its label in step. Use doesn't check CanUse, so callers must check first or
 * the count goes negative.
 */
using UnityEngine;
using UnityEngine.UI;

// The stock shown on a power-up button
public class Quantity : MonoBehaviour
{
    public Text countText;

    int _count;

    public void SetCount(int count)
    {
        _count = count;
        countText.text = count.ToString();
    }

    public bool CanUse(int amount)
    {
        return _count >= amount;
    }

    public void Use(int amount)
    {
        SetCount(_count - amount);
    }
}
