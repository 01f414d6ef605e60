/*
 * Holds the app's user-facing settings on a MonoBehaviour and keeps them in step with the stored
 * user data. Awake fetches sibling components. Start then reads the saved UserData, and
 * InitOptions copies its stay-logged-in and energy flags into fields, seeds the matching toggles
 * and subscribes every toggle. A toggle change flows through ToggleCallback into SetOption.
 * SetOption dispatches by key string to a handler that updates the field, writes UserData back
 * through app.prefs and may show a toast.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class GalvoDexAppOptions : MonoBehaviour
{
    [HideInInspector] public string additionalProperties;
    public bool isSaveEnergy;

    public bool isStayLoggedIn = true;

    GalvoDexAppController appController;
    /// <summary>
    /// Cache size held between opening the cache dialog and CacheCallback, which persists whatever
    /// value it holds at that moment.
    /// </summary>
    public int tempCacheSize;

    /// <summary>
    /// Each entry pairs a key string with an optional toggle. The key must match one of the strings
    /// SetOption compares against, or a change to that toggle does nothing.
    /// </summary>
    public Option[] options;

    /// <summary>
    /// Runs before Start, so these components are assigned before InitOptions runs and before
    /// handlers such as StayLoggedIn read app.manager.
    /// </summary>
    public virtual void Awake()
    {
        app.manager = GetComponent<GalvoDexFreeViewManager>();
        appController = GetComponent<GalvoDexAppController>();
    }

    // Start is called before the first frame update
    public virtual void Start()
    {
        UserData userData = app.prefs.GetData();
        InitOptions(userData);
    }

    public virtual void InitOptions(UserData userData)
    {
        // Copies the stored flags so the toggles below start from the saved state rather than the
        // inspector defaults.
        if (userData.stayLoggedIn)
        {
            isStayLoggedIn = true;
        }
        else
        {
            isStayLoggedIn = false;
        }

        if (userData.isSaveEnergy)
        {
            isSaveEnergy = true;
        }
        else
        {
            isSaveEnergy = false;
        }

        // Every option with a toggle is subscribed, and the isStayLoggedIn and isSaveEnergy toggles
        // get their initial status set here.
        foreach (var o in options)
        {
            if (o.toggle != null)
            {
                if (o.optionToSet == "isStayLoggedIn")
                {
                    o.toggle.initialStatus = isStayLoggedIn;
                }
                else if (o.optionToSet == "isSaveEnergy")
                {
                    o.toggle.initialStatus = isSaveEnergy;
                }

                // After this subscription, every flip of the toggle reaches ToggleCallback, which
                // finds the option again by toggle reference.
                o.toggle.Subscribe((value, type) => ToggleCallback(value, type));
            }
        }
    }

    void ToggleCallback(object _value, object _toggle)
    {
        // The toggle reports its value as an object. Below, true becomes 1 and false becomes 0,
        // the int form SetOption expects.
        bool value = Convert.ToBoolean(_value);
        AppToggle toggle = _toggle as AppToggle;

        for (int i = 0; i < options.Length; i++)
        {
            // Matches by reference, so if the same toggle appears in two entries, SetOption fires
            // for both keys.
            if (options[i].toggle == toggle)
            {
                SetOption(options[i].optionToSet, value ? 1 : 0);
            }
        }
    }

    public virtual bool GetOptionValue(string _option)
    {
        // Only the two boolean keys are known. Any other key, including the action keys, returns
        // false.
        bool val = false;
        if (_option == "isStayLoggedIn")
        {
            val = isStayLoggedIn;
        }
        else if (_option == "isSaveEnergy")
        {
            val = isSaveEnergy;
        }
        return val;
    }

    public virtual void SetOption(string key)
    {
        // Passes 0, which the action keys ignore. For the two boolean keys, 0 switches the option
        // off.
        SetOption(key, 0);
    }

    public virtual void SetOption(string key, int value)
    {
        // Exact, case-sensitive string match; an unknown key falls through and nothing happens.
        if (key == "deleteFavorites")
        {
            DeleteFavorites();
        }
        else if (key == "deleteRecent")
        {
            DeleteRecent();
        }
        else if (key == "isStayLoggedIn")
        {
            StayLoggedIn(value);
        }
        else if (key == "premiumExpiration")
        {
            PremiumExpiration(value);
        }
        else if (key == "restrictData")
        {
            RestrictData(value);
        }
        else if (key == "language")
        {
            ChangeLanguage(value);
        }
        else if (key == "isSaveEnergy")
        {
            SaveEnergy(value);
        }

    }

    void SaveEnergy(int value)
    {
        UserData userData = app.prefs.GetData();

        // Any value other than 1 counts as off, so both 0 and 2 disable energy saving.
        if (value == 1)
        {
            isSaveEnergy = true;
            userData.isSaveEnergy = true;
            app.prefs.SetData(userData);
            app.utilities.PopToast("options_energy_enabled", 3);
        }
        else
        {
            isSaveEnergy = false;
            userData.isSaveEnergy = false;
            app.prefs.SetData(userData);
            app.utilities.PopToast("options_energy_disabled", 3);
        }
    }

    void DeleteFavorites()
    {
        UserData userData = app.prefs.GetData();
        userData.favorites = string.Empty;
        app.prefs.SetData(userData);
        DoDeleteFavorites();
        // The toast appears only when the in-memory list ended up empty. DoDeleteFavorites clears
        // it only when both controller and details are present.
        if (app.controller.favorites == "") app.utilities.PopToast("favorite_deleted", 3);
    }

    public virtual void DoDeleteFavorites()
    {
        if (app.controller && app.details)
        {
            app.controller.favorites = string.Empty;
            GalvoDexAppUtils.CheckFavorites();
            // When the favourites category is on screen, the items under PageHolder_list are
            // destroyed so the visible list matches the cleared data.
            if (app.category.currentCategory == CatType.FAV) m3DStatic.DestroyAllChildren(m3DStatic.FindObject(this.gameObject, "PageHolder_list"));
        }
    }

    public virtual void DeleteRecent()
    {
        UserData userData = app.prefs.GetData();
        userData.played = string.Empty;

        app.prefs.SetData(userData);
        DoDeleteRecent();
        // As with favourites, the toast depends on the in-memory played list being empty after
        // DoDeleteRecent.
        if (app.controller.played == "") app.utilities.PopToast("recent_deleted", 3);
    }

    public virtual void DoDeleteRecent()
    {
        if (app.controller && app.details)
        {
            app.controller.played = string.Empty;
            GalvoDexAppUtils.CheckRecent();
            if (app.category.currentCategory == CatType.REC) m3DStatic.DestroyAllChildren(m3DStatic.FindObject(this.gameObject, "PageHolder_list"));
        }
    }

    void StayLoggedIn(int _value)
    {
        // Same rule as SaveEnergy: only 1 turns the flag on.
        if (_value == 1)
        {
            isStayLoggedIn = true;
        }
        else
        {
            isStayLoggedIn = false;
        }
        UserData userData = app.prefs.GetData();
        if (!isStayLoggedIn)
        {
            userData.stayLoggedIn = false;
        }
        else
        {
            userData.stayLoggedIn = true;
        }
        app.prefs.SetData(userData);
        // The profile info receives exactly the flag that was just saved, keeping the two copies
        // equal.
        app.manager.galvodexProfileInfo.isStayLoggedIn = userData.stayLoggedIn;
    }

    void PremiumExpiration(int value)
    {
    }

    void RestrictData(int value)
    {
    }

    void ChangeLanguage(int value)
    {

    }

    public virtual void CacheSizeSlider()
    {
        DialogBoxButton[] buttons = new DialogBoxButton[0];
        // Concatenating onto an empty array yields a one-element array holding only the Ok button.
        buttons = buttons.Concat(new DialogBoxButton[] { new DialogBoxButton("ok", "Ok", ButtonValue.positive) }).ToArray();
        GalvoDexAppDialog.CreateDialog("Cache", "options_cache_size", "", DialogStyle.custom, buttons, false, "Prefabs/Dialog/Dialog_Prefab_Cache_Slider");
    }

    public virtual void CacheCallback(ButtonValue _b)
    {
        UserData userData = app.prefs.GetData();
        userData.cacheSize = tempCacheSize;
        app.prefs.SetData(userData);
        // The saved size and the render player's bundle cache limit in MB get the same value.
        RenderPlayer.renderPlayer.bundleCacheSizeInMB = tempCacheSize;
    }
}
