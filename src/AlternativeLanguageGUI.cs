/*
 * Draws a row of language flag icons to the left of a named toolbar button and turns a click on
 * one into a language change. Update waits for k.skinManager to report IsInitialized, then finds
 * the anchor button and fills languageIconData from kData.languages. OnGUI draws the icons and
 * calls SetLanguage on a mouse-up, which only records the wanted id and a time; a later Update
 * passes the id on to k.control. OnLanguageChanged marks the current entry so OnGUI draws its
 * highlighted texture.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class AlternativeLanguageGUI : MonoBehaviour {
    [HideInInspector] public string additionalProperties;

    public string anchorToolButtonName = "Volume";

    public int padding = 10;

    public ToolButtonStruct anchorToolButton;
    public AlternativeLanguageGUILanguageIconData[] languageIconData = new AlternativeLanguageGUILanguageIconData[] { };

    public int depth = -300;

    public bool load;

    /// <summary>
    /// Set once DoReady has run, so the anchor lookup and the load happen a single time after the
    /// skin is ready.
    /// </summary>
    private bool initialized;
    private int buttonHeight;
    private int buttonWidth;

    private float languageChangeTime;
    private float languageChangeDelay = 0.25f;
    private string desiredLanguage;
    private GUIHierarchyAlternativeLanguageGUI guiHierarchyAlternativeLanguageGUI;

    public virtual void DoReady() {
        GetAnchor();
        Load();
    }

    public virtual void GetAnchor() {
        anchorToolButton = k.toolButtons.GetButton(anchorToolButtonName);
    }

    public virtual void Awake() {
        guiHierarchyAlternativeLanguageGUI = gameObject.AddComponent<GUIHierarchyAlternativeLanguageGUI>();
    }

	public virtual void Update() {
		if(load) {
			Load();
			load = false;
		}

		if(!initialized && k.skinManager && k.skinManager.IsInitialized()) {
			DoReady();
			initialized = true;
		}

		// Holds while languageChangeTime is still ahead of Time.time, as it is right after
		// SetLanguage; resetting it to -1 makes each request apply only once.
		if(languageChangeTime > Time.time) {
			k.control.SetLanguage(desiredLanguage, SenderType.Anything);
			languageChangeTime = -1;
		}
	}

	/// <summary>
	/// Linear search by id; an unknown id gets a new entry appended, so repeated Load calls update
	/// existing entries instead of adding duplicates.
	/// </summary>
	public virtual AlternativeLanguageGUILanguageIconData GetAlternativeLanguageIconData(string id) {
		int i = 0;

		for (i = 0; i < languageIconData.Length; i++) {
			if ((languageIconData[i].id == id)) {
			    return languageIconData[i];
			}
		}

        AlternativeLanguageGUILanguageIconData alternativeLanguageGUILanguageIconData = new AlternativeLanguageGUILanguageIconData(id);
		languageIconData = languageIconData.Concat(new AlternativeLanguageGUILanguageIconData[] {alternativeLanguageGUILanguageIconData}).ToArray();

		return alternativeLanguageGUILanguageIconData;
	}

	public virtual void Load() {
		int i = 0;

		for (i = 0; i < kData.languages.Length; i++) {
			GetAlternativeLanguageIconData(kData.languages[i].id).icon = kData.languages[i].flags.icon;
		}
	}

	public virtual void SetLanguage(int index) {
		SetLanguage(languageIconData[index]);
	}

	public virtual void SetLanguage(AlternativeLanguageGUILanguageIconData chosenLanguageIconData) {
		desiredLanguage = chosenLanguageIconData.id;
		languageChangeTime = Time.time + languageChangeDelay;
	}

	public virtual void OnReady() {
		// OnLanguageChanged reads only slot 1, so this marks the entry for kGlobals.languageId as
		// current.
		OnLanguageChanged(new object[] { "dickbutt", kGlobals.languageId, null });
	}

	public virtual void OnLanguageChanged(object[] _params)
    {
        int i = 0;

        var currentLanguage = Convert.ToString(_params[1]);

        for (i = 0; i < languageIconData.Length; i++)
        {
            if ((languageIconData[i].id == currentLanguage))
            {
                languageIconData[i].enabled = true;
            }
            else
            {
                languageIconData[i].enabled = false;
            }
        }
    }

	public virtual void OnGUI()
	{
        int i = 0;

        // Lower GUI.depth values draw on top of other OnGUI output.
        GUI.depth = depth;
		if(anchorToolButton != null) {
			// buttonWidth and buttonHeight hold the size of the last icon drawn in the previous
			// pass and are 0 on the first. Example: anchor x 800, padding 10, skinSize 1 and
			// buttonWidth 32 give xpos 758.
			int xpos = Mathf.FloorToInt(anchorToolButton.rect.x - (padding * kGlobals.skinSize) - buttonWidth);
			// Example: visible toolbar height 60, buttonHeight 32 and anchor height 48 give 60 -
			// 32 - 8 = 20.
			int ypos = Mathf.FloorToInt(k.toolBar.GetVisibleHeight() - buttonHeight - (anchorToolButton.rect.height - buttonHeight) * 0.5f);

			// Walks backward so the last entry sits next to the anchor and each earlier one
			// further left; entries missing either texture are skipped and take no space.
			for (i = languageIconData.Length - 1; i >= 0; i--) {
				if (languageIconData[i].icon && languageIconData[i].iconEnabled) {
					buttonHeight = languageIconData[i].icon.height;
					buttonWidth = languageIconData[i].icon.width;

					Rect desiredrect = new Rect(xpos, ypos, languageIconData[i].icon.width, languageIconData[i].icon.height);
					// The current language shows iconEnabled, all others show icon.
					GUI.DrawTexture(desiredrect, (languageIconData[i].enabled ? languageIconData[i].iconEnabled : languageIconData[i].icon));

					if(desiredrect.Contains(Event.current.mousePosition) && Event.current.type == EventType.MouseUp) SetLanguage(languageIconData[i]);

					// Example: icon width 32, padding 10 and skinSize 1 move xpos from 758 to 716.
					xpos -= Mathf.FloorToInt(desiredrect.width + (padding * kGlobals.skinSize));
				}
			}
		}
	}

}
