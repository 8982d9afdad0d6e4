/*
 * Decides when to show the review prompt by counting game boots, which are stored in save data,
 * and exits from game machines, which are held only in memory. Each count goes up only while the
 * player has not reviewed, and each increase checks the limits. Reaching either limit shows the
 * Review modal group and zeroes both counts. OnReview stores the app version, which stops all
 * later counting and prompting.
 */
using UnityEngine;
using Lanretor.Util;

public class ReviewHandler : MonoBehaviour 
{
    /// <summary>
    /// Not saved, so it starts at zero each session, unlike BootCount.
    /// </summary>
    private int _machineUseCounter;

    public bool willCheckMachineUse;
    public int maxMachineUseCount = 20;

    public int maxGameBootCount = 5;
    public bool willCheckGameBoot = true;

    void Awake()
    {
        SingletonBehaviour<EventManager>.Instance.AddListener<OnExitGameMachineEvent> (OnExitGameMachine);
        SingletonBehaviour<EventManager>.Instance.AddListener<OnSyncManagerInitEvent> (OnInitUserData);
    }

    void OnDestroy()
    {
        SingletonBehaviour<EventManager>.Instance.RemoveListener<OnExitGameMachineEvent> (OnExitGameMachine);
        SingletonBehaviour<EventManager>.Instance.RemoveListener<OnSyncManagerInitEvent> (OnInitUserData);
    }

    void OnInitUserData(OnSyncManagerInitEvent aEvent)
    {
        if(willCheckGameBoot && !HasReviewedGame())
        {
            // With the default maxGameBootCount of 5, the fifth unreviewed init brings BootCount
            // to 5 and shows the prompt.
            SingletonBehaviour<AccountManager>.Instance.SaveData.BootCount++;
            CheckReviewNag();
        }
    }

    private bool HasReviewedGame()
    {
        return SingletonBehaviour<AccountManager>.Instance.SaveData.ReviewedVersion != string.Empty;
    }

	public void ResetCounter()
    {
        if(!HasReviewedGame())
        {
            _machineUseCounter = 0;
            ResetBootCounter();
        }
    }

    private void ResetBootCounter()
    {
        SingletonBehaviour<AccountManager>.Instance.SaveData.BootCount = 0;
    }

    public void OnReview()
    {
        SingletonBehaviour<AccountManager>.Instance.SaveData.ReviewedVersion = Application.version;
    }

    void OnExitGameMachine(OnExitGameMachineEvent exit)
    {
        if(willCheckMachineUse && !HasReviewedGame())
        {
            _machineUseCounter++;
            CheckReviewNag();
        }
    }

    private void CheckReviewNag()
    {
        if(HasReviewedGame())
        {
            return;
        }

        // Either limit alone is enough; for example, 20 machine exits with the defaults.
        if(SingletonBehaviour<AccountManager>.Instance.SaveData.BootCount >= maxGameBootCount || _machineUseCounter >= maxMachineUseCount)
        {
            Grid.modalManager.ShowModal (ModalGroupType.Review);
            // Zeroing both counts means the prompt returns only after another full round, not on
            // every later event.
            ResetCounter();
        }
    }
}
