/*
 * Shows modal groups on request. It keeps one queue of waiting groups per canvas sorting order, so
 * groups on the same layer appear one at a time while groups on different layers can be visible
 * together. ShowModal finds the group by type, enqueues it once and shows the queue head. When
 * that group reports that it closed, the head is dequeued and the next one is shown. A back press
 * closes the head of the highest non-empty layer.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Lanretor.Util;

public class ModalManager : MonoBehaviour 
{
    public List<ModalGroup> modalGroupList;

    private Dictionary<int, Queue<ModalGroup>> modalGroupDict;

    void Start()
    {
        modalGroupDict = new Dictionary<int, Queue<ModalGroup>>();
    }

    public void OnEnable()
    {
        SingletonBehaviour<EventManager>.Instance.AddListener<OnBackPressedEvent>(OnBackPressed);
    }

    public void OnDestroy()
    {
        SingletonBehaviour<EventManager>.Instance.RemoveListener<OnBackPressedEvent>(OnBackPressed);
    }

    private void OnBackPressed(OnBackPressedEvent _aEvent)
    {
        // No queue exists until a group has been shown.
        if(modalGroupDict.Count < 1)
        {
            return;
        }

        // Picks the highest sorting order that still has a waiting group. For example, keys 0
        // (empty) and 10 (one group) give 10. If every queue is empty, DefaultIfEmpty yields 0,
        // which the checks below handle.
        int modalSortingOrder = modalGroupDict.Keys.Where(order => modalGroupDict[order].Count > 0).DefaultIfEmpty().Max();

        if(modalGroupDict.ContainsKey(modalSortingOrder))
        {
            Queue<ModalGroup> modalGroupQueue = modalGroupDict[modalSortingOrder];

            if(modalGroupQueue.Count > 0)
            {
                ModalGroup modalGroupClose = modalGroupQueue.Peek();
                modalGroupClose.Close();
            }
        }
    }

    public void ShowModal(ModalGroupType modalGroupType)
    {
        ModalGroup modalGroup = modalGroupList.Find(modal => modal.groupType == modalGroupType);

        if(modalGroup == null)
        {
            return;
        }

        var modalGroupQueue = GetModalGroupQueue(modalGroup);

        if(!modalGroupQueue.Contains(modalGroup))
        {
            modalGroupQueue.Enqueue(modalGroup);
        }


        ProcessModalQueue(modalGroupQueue);
    }

    private void ProcessModalQueue(Queue<ModalGroup> modalGroupQueue)
    {
        if(modalGroupQueue.Count > 0)
        {
            ModalGroup modalGroup = modalGroupQueue.Peek();
            // The group's add accessor drops an earlier identical subscription, so re-showing the
            // same head does not make its close dequeue twice.
            modalGroup.OnCloseModalGroup += OnCloseModalGroup;
            // Runs on every ShowModal call, so enqueueing a second group calls Show on the current
            // head again rather than on the new group.
            modalGroup.Show();
        }
    }

    private void OnCloseModalGroup(ModalGroup modalGroup)
    {
        var modalGroupQueue = GetModalGroupQueue(modalGroup);

        if(modalGroupQueue.Count > 0)
        {
            // The dequeued entry is taken to be the closing group, because only queue heads are
            // shown and subscribed.
            modalGroupQueue.Dequeue();
        }
    
        ProcessModalQueue(modalGroupQueue);
    }

    private Queue<ModalGroup> GetModalGroupQueue(ModalGroup modalGroup)
    {
        // The queue key is the group's canvas sorting order, so modalCanvas must be assigned. A
        // sorting order seen for the first time gets a new empty queue.
        int sortingOrder =  modalGroup.modalCanvas.sortingOrder;

        if(!modalGroupDict.ContainsKey(sortingOrder))
        {
            modalGroupDict.Add(sortingOrder, new Queue<ModalGroup>());
        }

        return modalGroupDict[sortingOrder];
    }

    /// <summary>
    /// True when any layer still holds a group, including the one currently on screen.
    /// </summary>
    public bool IsShowingModal()
    {
        foreach (int modalSortingOrder in modalGroupDict.Keys)
        {
            Queue<ModalGroup> modalGroupQueue = modalGroupDict[modalSortingOrder];

            if(modalGroupQueue.Count > 0)
            {
                return true;
            }
        }

        return false;
    }

    public void CloseAllModals()
    {
        foreach (ModalGroup modal in modalGroupList)
        {
        }
    }
}
