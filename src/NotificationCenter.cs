using System.Collections.Generic;

/// <summary>
/// Observers are keyed by an int event id; PluginMessageCenter derives it from the event-name
/// string's hash code.
/// </summary>
public delegate void OnAppEventDelegate(int name, string[] param);
public class NotificationCenter
{
    private static NotificationCenter mInstance;
    public Dictionary<int, OnAppEventDelegate> notificationDelegateDict = new Dictionary<int, OnAppEventDelegate>();

    public NotificationCenter()
    {
    }

    /// <summary>
    /// Lazily creates one shared instance on first use; there is no locking, so first use is
    /// expected from one thread.
    /// </summary>
    public static NotificationCenter GetInstance()
    {
        if (mInstance == null)
        {
            mInstance = new NotificationCenter();
        }
        return mInstance;
    }

    public void AddObsever(int name, OnAppEventDelegate onNotified)
    {
        OnAppEventDelegate onNotified2 = null;
        this.notificationDelegateDict.TryGetValue(name, out onNotified2);
        // Only a delegate identical to the whole stored chain is skipped; adding the same handler
        // to a multi-handler chain still registers it twice.
        if (onNotified != onNotified2)
        {
            onNotified2 += onNotified;
            this.notificationDelegateDict[name] = onNotified2;
        }
    }

    public void RemoveObsever(int name, OnAppEventDelegate onNotified)
    {
        OnAppEventDelegate onAppEventDelegate = null;
        // A null handler drops every observer of this event id.
        if (onNotified == null)
        {
            if (this.notificationDelegateDict.ContainsKey(name))
            {
                this.notificationDelegateDict.Remove(name);
            }
        }
        else if (this.notificationDelegateDict.TryGetValue(name, out onAppEventDelegate))
        {
            onAppEventDelegate -= onNotified;
            // Removing the last handler leaves null, so the key is removed and hasEvent turns
            // false.
            if (onAppEventDelegate == null)
            {
                this.notificationDelegateDict.Remove(name);
            }
            else
            {
                this.notificationDelegateDict[name] = onAppEventDelegate;
            }
        }
    }

    public void PostNotification(int name, string[] param)
    {
        OnAppEventDelegate _copy = null;
        if (this.notificationDelegateDict.TryGetValue(name, out _copy) && _copy != null)
        {
            // All handlers run in registration order; an exception in one stops the rest.
            _copy(name, param);
        }
    }

    public bool hasEvent(int name)
    {
        return this.notificationDelegateDict.ContainsKey(name);
    }
}
