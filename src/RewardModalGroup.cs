/*
 * Group around a single reward modal that never pushes onto the stack, so the modal's close
 * finishes the group at once.
 */
using UnityEngine;

public class RewardModalGroup : ModalGroup 
{
    public RewardModal rewardModal;

	// Use this for initialization
	void Start () 
    {
        rewardModal.OnClose += OnClose;
	}

    public override void Show()
    {
        base.Show();
        rewardModal.Show();
    }

    void OnClose()
    {
        Close();
    }
}
