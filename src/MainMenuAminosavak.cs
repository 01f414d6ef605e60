/*
 * Draws an IMGUI grid of menu items, one per child of a language XML node, each showing a texture
 * with a translated name below it. Camera change and fade events set a fading state that Update
 * turns into an eased alpha for the whole menu, while a separate text alpha follows
 * kGlobals.texts. Releasing the mouse over an item's image starts that item's callTemplate event
 * and disables the menu until TurnOnMenu or the first skin change enables it. Handlers taking
 * object arrays expect their arguments in fixed positions.
 */
using UnityEngine;

[System.Serializable]
public class MainMenuAminosavak : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;
    public Texture2D textureEmpty;

    public int screenOffsetX = 50;
    public int screenOffsetY = 25;
    public int textHeight = 20;

    public int cols = 5;
    public int rows = 4;
    public AminoMenuItem [] aminoMenuItems = new AminoMenuItem[0];

    private int xAdd = 40;
    private int yAdd = 3;

    public float textFadeSpeed = 2.0f;
    public float fadeSpeed = 2.0f;

    public bool menuEnabled;
    public int XMLChildNum;
    public kCameraControl menuCamera;

    private int x;
    private int y;
    private float alpha;
    private float textAlpha;

    private Color labelColor = Color.white;
    private int fontSize = 14;
    private bool isRTL;
    private bool isStarted;

    private kControlButtons controlButtons;

    /// <summary>
    /// Set by camera change and fade events and read by Update to move alpha toward 1 or 0.
    /// </summary>
    private MainMenuAminosavakFadingState fadingState;

    /// <summary>
    /// Re-enables item clicks after a click disabled them.
    /// </summary>
    public virtual void TurnOnMenu(object[] _params)
    {
        menuEnabled = true;
    }

    public virtual void Awake()
    {
        controlButtons = FindObjectOfType<kControlButtons>();
    }

    /// <summary>
    /// Expects the camera at position 0, followed by time and delay; only a fade-out of the camera
    /// named "Loader Camera" starts the fade-in.
    /// </summary>
    public virtual void OnCameraFadedOut(object [] _params)
    {
        kCameraControl __camera = _params[0] as kCameraControl;
        object time = _params[1];
        object delay = _params[2];

        if (__camera.name == "Loader Camera")
        {
            OnFadingIn();
        }
    }

    /// <summary>
    /// Leaving menuCamera fades the menu out and switching to it fades the menu in; other changes
    /// leave the state alone.
    /// </summary>
    public virtual void OnBeforeCameraChange(object [] _params)
    {
        kCameraControl __currentCamera = _params[0] as kCameraControl;
        kCameraControl __newCamera = _params[1] as kCameraControl;

        if (__currentCamera == menuCamera)
        {
            fadingState = MainMenuAminosavakFadingState.FadingOut;
        }
        else if (__newCamera == menuCamera)
        {
            fadingState = MainMenuAminosavakFadingState.FadingIn;
        }
    }

    public virtual void OnFadingIn()
    {
        fadingState = MainMenuAminosavakFadingState.FadingIn;
    }

    public virtual void Update()
    {
        // Easing alone only approaches its target, so alpha snaps to 1 above 0.9 and to 0 below
        // 0.1 to finish each fade.
        if (fadingState == MainMenuAminosavakFadingState.FadingIn && alpha < 1.0f)
        {
            alpha = Mathf.Lerp(alpha,1.0f,Time.deltaTime * fadeSpeed);

            if (alpha > 0.9f)
            {
                alpha = 1.0f;
            }
        }
        else if (fadingState == MainMenuAminosavakFadingState.FadingOut && alpha > 0.0f)
        {
            alpha = Mathf.Lerp(alpha,0.0f,Time.deltaTime * fadeSpeed);

            if (alpha < 0.1f)
            {
                alpha = 0.0f;
            }
        }

        if (kGlobals.texts)
        {
            if (textAlpha < 1.0f)
            {
                textAlpha = Mathf.Lerp(textAlpha,1.0f,Time.deltaTime * textFadeSpeed);
                
                if (textAlpha > 0.9f)
                {
                    textAlpha = 1.0f;
                }
            }
        }
        else
        {
            if (textAlpha > 0.0f)
            {
                // Mirrors the fade-in, which equals easing toward 0; for example 0.5 with a factor
                // of 0.1 gives 1 - 0.55 = 0.45.
                textAlpha = 1.0f - Mathf.Lerp(1.0f - textAlpha,1.0f,Time.deltaTime * textFadeSpeed);
                
                if (textAlpha < 0.1f)
                {
                    textAlpha = 0.0f;
                }
            }
        }
    }

    public virtual void OnGUI()
    {
        Rect itemRect = new Rect();
        GUISkin __skin = k.skinManager.GetCurrentGUISkin();

        // Nothing is drawn or clickable until the language data and skin exist and alpha is above
        // 0.
        if (kData.language.dataXML != null && __skin != null && alpha > 0.0f)
        {
            GUIStyle textStyle = new GUIStyle("label");

            isRTL = k.data.IsRightToLeft();
            XMLNode translation = kData.language.dataXML.children[XMLChildNum];

            int menuOffsetX = screenOffsetX;
            int menuOffsetY = Mathf.FloorToInt(screenOffsetY + __skin.GetStyle("Tool Bar").fixedHeight);

            // Cells divide the area between margins, the tool bar and the control bar; for example
            // a width of 1024 with offset 50 and 5 columns gives 184 pixels.
            int itemWidth = Mathf.FloorToInt((Screen.width - (menuOffsetX*2))*1.0f/cols);
            int itemHeight = Mathf.FloorToInt((Screen.height - __skin.GetStyle("Control Bar").fixedHeight - menuOffsetY - screenOffsetY)*1.0f/rows);

            int nodeCount = kData.language.dataXML.children[XMLChildNum].children.Length;

            // aminoMenuItems is indexed by the XML child position, so it needs at least as many
            // entries as the node has children.
            for (int a=0;a<nodeCount;a++)
            {
                string aminoText = null;

                // Items fill rows left to right; with 5 columns item 7 lands in column 2 of row 1.
                x = menuOffsetX + (a % cols) * itemWidth;
                y = menuOffsetY + (a / cols) * itemHeight;

                GUIContent buttonContent = new GUIContent();

                if (isRTL)
                {
                    aminoText = kConverter.TextToRTL(translation.children[a].attributes["nev"],GetType().Name + translation.children[a].attributes["nev"]);
                }
                else
                {
                    aminoText = translation.children[a].attributes["nev"];
                }

                if (aminoMenuItems[a].texture)
                {
                    buttonContent.image = aminoMenuItems[a].texture;
                }
                else
                {
                    buttonContent.image = textureEmpty;
                }

                textStyle.imagePosition = ImagePosition.ImageAbove;
                textStyle.normal.textColor = new Color(0,0,0);
                textStyle.alignment = TextAnchor.MiddleCenter;

                // The image fits its cell minus textHeight: a 184 by 120 cell with textHeight 20
                // gives a 120 by 100 image 32 pixels in from the left. A taller cell gives a
                // square image centred in the height left over after textHeight.
                if (itemWidth >= itemHeight)
                {
                    itemRect = new Rect((int)(x + (itemWidth - itemHeight)/2),(int)(y),(int)(itemHeight),(int)(itemHeight - textHeight));
                }
                else
                {
                    itemRect = new Rect((int)(x),(int)(y + (itemHeight- itemWidth - textHeight)/2),(int)(itemWidth),(int)(itemWidth));
                }

                // The text box fills the cell from the image's bottom edge down.
                Rect textRect = new Rect((int)(x),(int)(itemRect.y + itemRect.height),(int)(itemWidth),(int)(y + itemHeight - (itemRect.y + itemRect.height)));

                GUI.color = new Color(1.0f,1.0f,1.0f,alpha);

                GUI.Label(itemRect,buttonContent,textStyle);

                GUIStyle aminoStyle = __skin.GetStyle("Label Black");
                aminoStyle.alignment = TextAnchor.MiddleCenter;
                aminoStyle.normal.textColor = new Color(labelColor.r,labelColor.g,labelColor.b,textAlpha);
                // Font size scales with screen height against 610 pixels, so 14 becomes 28 at 1220
                // pixels.
                aminoStyle.fontSize = Mathf.FloorToInt(fontSize * (Screen.height*1.0f/610));

                GUI.Label(textRect,aminoText,aminoStyle);

                // An item starts when the menu is enabled and the mouse is released over it, which
                // is a click.
                if (menuEnabled && controlButtons.IsInitialized() && Event.current.type == EventType.MouseUp && itemRect.Contains(Event.current.mousePosition) && !k.popupMenu.IsMouseOverMenu())
                {
                    // Items without a callTemplate are ignored; starting one disables the menu so
                    // one release cannot start a second event.
                    if (aminoMenuItems[a].callTemplate)
                    {
                        aminoMenuItems[a].callTemplate.StartEvent();
                        menuEnabled = false;
                    }
                }
            }
        }
    }


    /// <summary>
    /// Only three-element arrays of red, green and blue apply; the label's alpha comes from
    /// textAlpha.
    /// </summary>
    public virtual void SetLabelColor(object[] _params)
    {
        if (_params.Length == 3)
        {
            labelColor = new Color(System.Convert.ToSingle(_params[0]),System.Convert.ToSingle(_params[1]),System.Convert.ToSingle(_params[2]));
        }
    }

    public virtual void SetFontSize(object[] _params)
    {
        fontSize = System.Convert.ToInt32(_params[0]);
    }

    /// <summary>
    /// Only the first skin change enables the menu; later ones leave menuEnabled unchanged.
    /// </summary>
    public virtual void OnSkinChanged()
    {
        if (isStarted == false)
        {
            isStarted = true;
            menuEnabled = true;
        }
    }
}
