/*
 * A lazily created global registry that maps integer event ids to multicast delegates. Observers
 * are added or removed per id, and PostNotification synchronously calls every handler registered
 * for an id with that id and the string parameters. An id's entry is created when a non-null
 * handler is first added and removed when its last handler leaves.
 */
using System.Collections.Generic;

public delegate void OnAppEventDelegate(int eventId, string[] param);
public class NotificationCenter
{
    private static NotificationCenter mInstance;
    public Dictionary<int, OnAppEventDelegate> notificationDelegateDict = new Dictionary<int, OnAppEventDelegate>();

    public NotificationCenter()
    {
    }

    public static NotificationCenter GetInstance()
    {
        if (mInstance == null)
        {
            mInstance = new NotificationCenter();
        }
        return mInstance;
    }

    public void AddObsever(int eventId, OnAppEventDelegate onNotified)
    {
        OnAppEventDelegate handlers = null;
        this.notificationDelegateDict.TryGetValue(eventId, out handlers);
        // A handler is skipped only when it equals the whole stored delegate. Adding the sole
        // registered handler again is ignored, but once two handlers are registered, re-adding one
        // appends a second copy.
        if (onNotified != handlers)
        {
            // When no entry exists, handlers is null and += yields onNotified alone.
            handlers += onNotified;
            this.notificationDelegateDict[eventId] = handlers;
        }
    }

    public void RemoveObsever(int eventId, OnAppEventDelegate onNotified)
    {
        OnAppEventDelegate onAppEventDelegate = null;
        // Passing a null handler drops every handler for the id.
        if (onNotified == null)
        {
            if (this.notificationDelegateDict.ContainsKey(eventId))
            {
                this.notificationDelegateDict.Remove(eventId);
            }
        }
        else if (this.notificationDelegateDict.TryGetValue(eventId, out onAppEventDelegate))
        {
            // This removes the last occurrence of onNotified; a handler that was never added
            // leaves the delegate unchanged.
            onAppEventDelegate -= onNotified;
            if (onAppEventDelegate == null)
            {
                this.notificationDelegateDict.Remove(eventId);
            }
            else
            {
                this.notificationDelegateDict[eventId] = onAppEventDelegate;
            }
        }
    }

    public void PostNotification(int eventId, string[] param)
    {
        OnAppEventDelegate handlers = null;
        if (this.notificationDelegateDict.TryGetValue(eventId, out handlers) && handlers != null)
        {
            // Handlers run in the order they were added, and an exception in one stops the rest.
            handlers(eventId, param);
        }
    }

    public bool hasEvent(int eventId)
    {
        return this.notificationDelegateDict.ContainsKey(eventId);
    }
}
