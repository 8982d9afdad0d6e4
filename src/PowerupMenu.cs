using UnityEngine;
using UnityEngine.UI;

// The power-up button and the menu of power-ups it opens
public class PowerupMenu : MonoBehaviour
{
    public Button button;
    public GameObject menu;

    public void EnableButton(bool enable)
    {
        button.interactable = enable;
    }

    public bool IsOpen()
    {
        return menu.activeSelf;
    }

    public void ClosePowerup()
    {
        menu.SetActive(false);
    }
}
