/*
 * Base for a group of related modals shown as one unit. Subclasses push a modal onto a stack when
 * it shows and pop it when it closes. Close finishes the group when the stack is empty, raising
 * OnCloseModalGroup and hiding the coin panel. Otherwise it asks the top modal to close, and that
 * modal's close handler typically pops it and calls Close again.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public abstract class ModalGroup : MonoBehaviour 
{
    private Action<ModalGroup> _onCloseModalGroup;

    public ModalGroupType groupType;

    public event Action<ModalGroup> OnCloseModalGroup
    {
        add 
        { 
            // Removing first keeps a handler from being registered twice, so a manager that
            // subscribes on every show still gets one callback.
            _onCloseModalGroup -= value;
            _onCloseModalGroup += value; 
        }
        remove { _onCloseModalGroup -= value; }
    }

    private Stack<BaseModal> modalStack;

    public bool usesCoinPanel;
    public GameObject coinPanel;

    public Canvas modalCanvas;

    void Awake()
    {
        modalStack = new Stack<BaseModal>();
    }
        
    protected void QueueModal(BaseModal modal)
    {
        // A modal already on the stack is not pushed again, so a repeated show leaves one entry.
        if(!modalStack.Contains(modal))
        {
            modalStack.Push(modal);
        }
    }

    protected void DequeueModal()
    {
        // Stack.Pop throws on an empty stack, so each call must follow a matching push.
        modalStack.Pop();
    }

    private bool CanCloseModalGroup()
    {
        return modalStack.Count < 1;
    }

    public virtual void Show()
    {
        if(coinPanel != null)
        {
            // The panel is shown only for groups that set usesCoinPanel and hidden for the rest.
            coinPanel.SetActive(usesCoinPanel);
        }
    }

    public virtual void Close()
    {
        if(CanCloseModalGroup())
        {
            if(_onCloseModalGroup != null)
            {
                _onCloseModalGroup.Invoke(this);
            }

            if(coinPanel != null)
            {
                coinPanel.SetActive(false);
            }
        }
        else if(modalStack.Count > 0)
        {
            BaseModal modal = modalStack.Peek();

            if(modal != null)
            {
                modal.Close();
            }
        }
    }
}
