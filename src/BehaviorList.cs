/*
 * Sends a Unity message by name to every element, or to those passing a predicate, optionally
 * dropping each one from the list once it has been messaged. Elements are cast to BaseBehavior
 * before SendMessage, and DontRequireReceiver lets objects without a matching method be skipped
 * silently.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BehaviorList<T> : List<T> {

    public void SendMessageToEach(string message, object arg)
    {
        SendMessageToEach(message, arg, false);
    }

    public void SendMessageToEachAndRemove(string message, object arg)
    {
        SendMessageToEach(message, arg, true);
    }

    protected void SendMessageToEach(string message, object arg, bool removeAfterSend)
    {
        // Walking from the last index down lets RemoveAt(i) run mid-loop without shifting any
        // element not yet visited; messages therefore arrive in reverse list order.
        for (int i=this.Count-1; i>-1; i--)
        {
            (this[i] as BaseBehavior).SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);


            if (removeAfterSend)
            {
                this.RemoveAt(i);
            }
        }
    }

    public void SendMessageToMatching(string message, object arg, Predicate<T> test)
    {
        SendMessageToMatching(message, arg, test, false);
    }

    public void SendMessageToMatchingAndRemove(string message, object arg, Predicate<T> test)
    {
        SendMessageToMatching(message, arg, test, true);
    }

    protected void SendMessageToMatching(string message, object arg, Predicate<T> test, bool removeAfterSend)
    {
        for (int i=this.Count-1; i>-1; i--)
        {
            if (test(this[i]))
            {
                (this[i] as BaseBehavior).SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);

                if (removeAfterSend)
                {
                    this.RemoveAt(i);
                }
            }
        }
    }

}
