/*
 * Shows or hides the assigned spinnerCanvas GameObject by toggling its active state.
 */
using UnityEngine;

public class Spinner : MonoBehaviour
{

    public GameObject spinnerCanvas;

    public void Show(){
        spinnerCanvas.SetActive(true);
    }

    public void Hide(){
        spinnerCanvas.SetActive(false);
    }
}
