/*
 * Pairs one modal with a blocking overlay. Showing turns the blocker on, and the modal's close
 * event turns it off again and shrinks the modal to zero scale so it is no longer visible.
 */
using UnityEngine;

public class ModalContainer : MonoBehaviour 
{
    public GameObject blocker;
    public BaseModal baseModal;

	// Use this for initialization
    void Start () 
    {
        baseModal.OnClose += OnClose;
	}

    public void Show()
    {
        blocker.SetActive(true);
        baseModal.Show();
    }

    public void Hide()
    {
    }

    private void OnClose()
    {
        blocker.SetActive(false);
        baseModal.transform.localScale = Vector3.zero;
    }
}
