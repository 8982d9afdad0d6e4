/*
 * Base for modal UI components. It declares confirm, cancel, close, show and hide operations, plus
 * four events that subscribers use to follow a modal's lifecycle. Each event's add accessor
 * removes the handler before adding it, so subscribing the same delegate twice still leaves one
 * registration and one call per raise. The backing delegates are protected so that subclasses can
 * raise them directly, for example at the end of an animation.
 */
using System;
using UnityEngine;

public abstract class ModalChild : MonoBehaviour 
{
    protected Action _onConfirm;
    protected Action _onCancel;
    protected Action _onClose;
    protected Action _onShow;

    public event Action OnConfirm
    {
        add 
        { 
            _onConfirm -= value;
            _onConfirm += value; 
        }
        remove { _onConfirm -= value; }
    }

    public event Action OnCancel
    {
        add 
        { 
            _onCancel -= value;
            _onCancel += value; 
        }
        remove { _onCancel -= value; }
    }

    public event Action OnClose
    {
        add 
        { 
            _onClose -= value;
            _onClose += value; 
        }
        remove { _onClose -= value; }
    }

    public event Action OnShow
    {
        add 
        { 
            _onShow -= value;
            _onShow += value; 
        }
        remove { _onShow -= value; }
    }

    public abstract void Confirm();
    public abstract void Cancel();
    public abstract void Close();
    public abstract void Show();
    protected abstract void Hide();
}
