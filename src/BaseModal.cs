using UnityEngine;

// A modal window: Show and Close it, Confirm or Cancel it; each raises its ModalChild event. A hidden modal has a zero scale.
public class BaseModal : ModalChild
{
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
        Hide();

        if(_onClose != null)
        {
            _onClose.Invoke();
        }
    }

    // Takes the modal off the screen without raising OnClose; OnHideAnimation follows, as at the end of the hide animation
    protected override void Hide()
    {
        transform.localScale = Vector3.zero;
        OnHideAnimation();
    }

    // Hooks of the show and hide animations
    protected virtual void OnShowAnimation()
    {
    }

    protected virtual void OnHideAnimation()
    {
    }
}
