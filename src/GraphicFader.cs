using UnityEngine;
using UnityEngine.UI;

// Fades UI graphics together: the value is their alpha, 0 hidden to 1 shown
public class GraphicFader : MonoBehaviour
{
	public Graphic[] graphics;

	public void SetValue(float value)
	{
		foreach (Graphic graphic in graphics) {
			Color color = graphic.color;
			color.a = value;
			graphic.color = color;
		}
	}
}
