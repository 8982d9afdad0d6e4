/*
 * Plays a door animation around scene changes, driven by an "isDoorOpen" animator bool. A
 * scene-change start event either raises the load-start event at once, when the door is already
 * closed, or closes the door. A finish event reopens it. The listeners are added in OnEnable and
 * removed in OnDisable. The remaining public methods raise the load start and finish events and
 * play door and logo sounds on this object's AudioSource.
 */
using Lanretor.Util;
using UnityEngine;

public class LoadingScreen : MonoBehaviour
{
    public Animator doorAnimator;

    public AudioSource audioSource;

    void Start()
    {
        // Start replaces any references assigned in the Inspector with this GameObject's own
        // components, so the Animator and the AudioSource must sit on the same object as this
        // script.
        audioSource = GetComponent<AudioSource>();
        doorAnimator = GetComponent<Animator>();
    }

    private void OnEnable()
    {
        SingletonBehaviour<EventManager>.Instance.AddListener<OnChangeSceneStartEvent>(StartLoading);
        SingletonBehaviour<EventManager>.Instance.AddListener<OnChangeSceneFinishEvent>(FinishLoading);
    }

    private void OnDisable()
    {
        SingletonBehaviour<EventManager>.Instance.RemoveListener<OnChangeSceneStartEvent>(StartLoading);
        SingletonBehaviour<EventManager>.Instance.RemoveListener<OnChangeSceneFinishEvent>(FinishLoading);
    }

    public void StartLoading(OnChangeSceneStartEvent aEvent)
    {

        // start loading
        var isDoorOpen = doorAnimator.GetBool("isDoorOpen");
        
        // When the door is already closed, loading can begin right away. Otherwise the door is
        // only told to close, and this branch does not raise the load event itself.
        if(!isDoorOpen)
        {
            StartLoadAction();
        }
        else
        {
            doorAnimator.SetBool("isDoorOpen", false);
        }
    }

    public void FinishLoading(OnChangeSceneFinishEvent aEvent)
    {
        // finish loading
        doorAnimator.SetBool("isDoorOpen", true);
    }

    public void StartLoadAction()
    {
        SingletonBehaviour<EventManager>.Instance.TriggerEvent(new OnLoadSceneStartEvent());
    }

    public void OnLogoDrop()
    {
        Grid.soundManager.PlaySingle(audioSource, "common_logo_drop");
    }

    public void OnDoorsOpen()
    {
    }

    public void OnDoorsClose()
    {
        Grid.soundManager.PlaySingle(audioSource, "common_open_close");
    }

    public void FinishLoadAction()
    {
        SingletonBehaviour<EventManager>.Instance.TriggerEvent(new OnLoadSceneFinishEvent());
    }


}
