/*
 * Holds boolean conditions for a panel button; the constructor enables every user-type and
 * platform flag and disables hidden, both requirement flags and dev.
 */
using System;

[Serializable]
public class PanelButtonConditions
{
    public PanelButtonConditions() {
        free = true;
        user = true;
        premium = true;
        monthly = true;

        ios = true;
        android = true;

        hidden = false;
        needAllowedSubscription = false;
        needAllowedPlayStore = false;
        dev = false;
    }

    public bool free;
    public bool user;
    public bool premium;
    public bool monthly;

    public bool ios;
    public bool android;

    public bool hidden;
    public bool needAllowedSubscription;
    public bool needAllowedPlayStore;

    public bool dev;
}
