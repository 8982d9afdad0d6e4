using UnityEngine;
using System.Collections;

// A modal window: Show and Close it, Confirm or Cancel it; each raises its ModalChild event. A hidden modal has a zero scale.
public class BaseModal : ModalChild
{
    private bool _closing;

    public override void Show()
    {
        transform.localScale = Vector3.one;
        OnShowAnimation();

        if(_onShow != null)
        {
            _onShow.Invoke();
        }
    }

    public override void Confirm()
    {
        if(_onConfirm != null)
        {
            _onConfirm.Invoke();
        }
    }

    public override void Cancel()
    {
        if(_onCancel != null)
        {
            _onCancel.Invoke();
        }
    }

    public override void Close()
    {
        _closing = true;
        Hide();
    }

    // Takes the modal off the screen; its hide animation ends on a later frame, and only a Close raises OnClose then
    protected override void Hide()
    {
        StartCoroutine(HideAnimation());
    }

    private IEnumerator HideAnimation()
    {
        yield return null;
        bool closing = _closing;
        _closing = false;
        transform.localScale = Vector3.zero;
        OnHideAnimation();

        if(closing && _onClose != null)
        {
            _onClose.Invoke();
        }
    }

    // Hooks of the show and hide animations
    protected virtual void OnShowAnimation()
    {
    }

    protected virtual void OnHideAnimation()
    {
    }
}
