/*
 * Shows a centred, draggable dialog window with a message and up to three buttons, laid out with
 * immediate-mode GUILayout, and resizes the window to fit them. UpdateText stores the raw message
 * and the labels, converting labels to right-to-left text when needed, and clears textUpdated; the
 * next Content call then fetches styles and word-wraps the message. Content measures the message
 * label and the button row, and on a Repaint event resizes the window to the largest of header
 * width, scaled minimum width, button row width and message width. Presses go to
 * k.windowDialogManager under the keys "yesButton", "noButton" and "cancelButton", and a linked
 * GUIHierarchyWindowDialog receives the same raw text.
 */
using System;
using UnityEngine;
using System.Linq;

[Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/GUI/WindowDialog")]
public class kWindowDialog : kWindow
{
    public string windowId = "";
    /// <summary>
    /// Unscaled; Content multiplies it by kGlobals.skinSize.
    /// </summary>
    private float minWidth = 250f;
    /// <summary>
    /// Reset to 50 whenever text is refreshed, and used as the width given to CalcHeight when
    /// estimating the new height.
    /// </summary>
    private float maxButtonWidth = 50f;
    
    /// <summary>
    /// Starts true, so the message size is measured only after UpdateDialogSize clears it.
    /// </summary>
    private bool dialogSizeUpdated = true;
    
    private string labelStyleName = "Window Dialog Label";
    private string buttonStyleName = "Window Dialog Button";
    private string separatorHorizontalStyleName = "Window Dialog Separator Horizontal";
    private string separatorVerticalStyleName = "Window Dialog Separator Vertical";
    
    private string dialogMsg;
    /// <summary>
    /// False while dialogMsg still holds unwrapped text; Content wraps it once and sets this.
    /// </summary>
    private bool dialogMsgSet;
    private string yesButton;
    private string noButton;
    private string cancelButton;
    private float maxButtonHeight;
    private bool maxButtonUpdated;
    private float dialogWidth;
    private float dialogHeight;
    /// <summary>
    /// Cleared by skin or language change, UpdateText and UpdateDialogSize; while false, the next
    /// Content call refetches styles and resets the measured sizes.
    /// </summary>
    private bool textUpdated = false;
    
    private bool origContentHeightSet = false;
    private float origContentHeight;
    private int newWidth;
    private int newHeight;
    
    private GUIStyle labelStyle;
    private GUIStyle buttonStyle;
    private GUIStyle separatorHorizontalStyle;
    private GUIStyle separatorVerticalStyle;

    private GUIHierarchyWindowDialog guiHierarchyWindowDialog;
    private string lexikonId;                      

    /// <summary>
    /// Setup runs before base.Awake, so the base class starts from these layout values, and the
    /// component stays disabled until ShowDialog.
    /// </summary>
    public override void Awake()
    {    
        this.enabled = false;   
        Setup(); 
        base.Awake();        
        SkinSizeMultiply();
        Initialize();
    }
    
    public virtual string GetLexikonId()
    {
        return lexikonId;
    }
    
    public virtual void SetLexikonId(string lexikonId)
    {
        this.lexikonId = lexikonId;        
    }

    public virtual void Setup()
    {
        this.closable = false;
        this.iconType = WindowIconType.None;
        this.customIconStyle = new CustomIconStyleStruct();        
        this.titleAlign = WindowTitleAlign.Center;
        this.windowType = WindowType.Header;
        this.left = 0;
        this.top = 0;
        this.width = 250;
        this.height = 70;
        this.horizontalAlign = HorizontalAlign.Center;
        this.verticalAlign = VerticalAlign.Center;
        this.horizontalOffset = 0;
        this.verticalOffset = 0;
        this.popupScale = 0.8f;
        this.popupSpeed = 15f;
        this.draggable = true;
    }

    public virtual void SetMinWidth(int _width)
    {
        minWidth = _width;
    }
    
    /// <summary>
    /// The closed event fires only for a close made with a button, and before the base hide runs.
    /// </summary>
    public override void Hide(bool _disableAfterHide, bool _closedWithButton)
    {
        if (_closedWithButton)
            k.events.DoWindowDialogClosed(windowId);
        base.Hide(_disableAfterHide, _closedWithButton);
    }
    
    /// <summary>
    /// Aligning before base.Show places the window at its computed position before it appears.
    /// </summary>
    public virtual void ShowDialog()
    {        
        AlignToScreen();
        base.Show();
        this.enabled = true;        
    }
    
    public override void Update()
    {
        base.Update();
    }
    
    /// <summary>
    /// Each enable forces centred alignment again, overriding alignment set while disabled.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
        this.horizontalAlign = HorizontalAlign.Center;
        this.verticalAlign = VerticalAlign.Center;
    }
    
    public override void OnDisable()
    {
        base.OnDisable();
    }

    public virtual void OnSkinChanged()
    {        
        textUpdated = false;    
    }

    public virtual void OnLanguageChanged()
    {        
        textUpdated = false;
    }   
       
    public override void UpdateGUIHierarchyWindow()
    {
        base.UpdateGUIHierarchyWindow();         
        
        if (guiHierarchyWindowDialog != null)
            guiHierarchyWindowDialog.UpdateText(title, dialogMsg, yesButton, noButton, cancelButton);
    }
    
    public virtual void SetDialogMsg(string _dialogMsg)
    {
        dialogMsg = _dialogMsg;
    }

    public virtual string GetDialogMsg()
    {
        return dialogMsg;
    }

    /// <summary>
    /// dialogMsg keeps the raw text and dialogMsgSet is cleared so that Content wraps it again; the
    /// title and labels are converted at once, and only when data is right-to-left and OnGUI is in
    /// use. The hierarchy window gets the unconverted strings.
    /// </summary>
    public virtual void UpdateText(string titleMsg, string dialog, string yes, string no, string cancel)
    {
        dialogMsg = dialog;
        dialogMsgSet = false;

        if (kService.data.IsRightToLeft() && k.service.UsingOnGUI())
        {
            title = kConverter.TextToRTL(titleMsg);
            yesButton = kConverter.TextToRTL(yes);
            noButton = kConverter.TextToRTL(no);
            cancelButton = kConverter.TextToRTL(cancel);
        }
        else
        {
            title = titleMsg;           
            yesButton = yes;
            noButton = no;
            cancelButton = cancel;
        }

        textUpdated = false;
        
        if (guiHierarchyWindowDialog != null)
            guiHierarchyWindowDialog.UpdateText(titleMsg, dialog, yes, no, cancel);
    }

    /// <summary>
    /// Zeroing dialogWidth and clearing both flags makes the next Content call measure the message
    /// again from scratch.
    /// </summary>
    public virtual void UpdateDialogSize()
    {
        dialogSizeUpdated = false;
        textUpdated = false;
        dialogWidth = 0;                
    }
    
    public override void Content(Rect rect, bool isRTL, Event eventReference)
    {       
        int bw = 0;
        
        // Only the first call's content height is kept.
        if (!origContentHeightSet)
        {
            origContentHeight = rect.height;
            origContentHeightSet = true;
        }
        
        if (!textUpdated)
        {
            labelStyle = GUI.skin.GetStyle(labelStyleName);
            buttonStyle = GUI.skin.GetStyle(buttonStyleName);
            separatorVerticalStyle = GUI.skin.GetStyle(separatorVerticalStyleName);
            separatorHorizontalStyle = GUI.skin.GetStyle(separatorHorizontalStyleName);

            UpdateMinimumHeaderWidth(rect, isRTL, eventReference);
            textUpdated = true;
            maxButtonUpdated = false;            
            maxButtonWidth = 50f;
            maxButtonHeight = 0f;                        
            dialogWidth = 0;            
            
            // Wrapping happens once per UpdateText, so a skin or language change alone refetches
            // styles but leaves already wrapped text as it is.
            if (!dialogMsgSet && dialogMsg != "")
            {
                dialogMsgSet = true;
                // Example: minWidth 250 at skinSize 2 gives 500, and with a 300-pixel header the
                // wrap width is 500, but on a 480-pixel-wide screen it is capped at 432.
                float wordWrapWidth = Mathf.Clamp(Mathf.Max(minimumHeaderWidth, minWidth * kGlobals.skinSize), 0, Screen.width * 0.9f);
                
                if (k.data.IsRightToLeft() && k.service.UsingOnGUI())
                    dialogMsg = kConverter.TextToRTL(dialogMsg, wordWrapWidth, labelStyle);                    
                else
                    dialogMsg = kConverter.WordWrap(dialogMsg, wordWrapWidth, labelStyle);
            }
            
            //We're going to use labelStyle.CalcHeight, which will not work if there's leading or trailing whitespace
            dialogMsg = dialogMsg.Trim();
        }
         
        GUILayout.BeginArea(rect);
        GUILayout.BeginVertical();
        
        if (dialogMsg != "")
        {
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Label(dialogMsg, labelStyle);
            
            if (!dialogSizeUpdated)
            {
                // The message size comes from the label's rect; rects of 1 pixel or less are
                // skipped, and measuring retries on a later event.
                Rect minDialogSize = GUILayoutUtility.GetLastRect();
                
                if (minDialogSize.width > 1 && minDialogSize.height > 1)
                {
                    dialogWidth = minDialogSize.width;
                    dialogHeight = minDialogSize.height;                    
                    dialogSizeUpdated = true;
                }
            }
            
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.Box("", separatorHorizontalStyle);
        }
        
        GUILayout.BeginHorizontal();        
        
        // Right-to-left order is cancel, no, yes, and left-to-right order is yes, no, cancel; a
        // separator is drawn only before a button that follows another shown button.
        if (kService.data.IsRightToLeft())
        {
            if (!kUtils.StringEmpty(cancelButton))            
            {
                if (GUILayout.Button(cancelButton, buttonStyle, GUILayout.MinHeight(maxButtonHeight)))
                    k.windowDialogManager.ProcessButtonPress(this, "cancelButton");
                
                bw = Mathf.FloorToInt(bw + GUILayoutUtility.GetLastRect().width);
            }
            
            if (!kUtils.StringEmpty(noButton))
            {
                if (!kUtils.StringEmpty(cancelButton))
                {
                    DrawSeparator();
                    bw = Mathf.FloorToInt(bw + separatorVerticalStyle.fixedWidth);
                }
                 
                if (GUILayout.Button(noButton, buttonStyle, GUILayout.MinHeight(maxButtonHeight)))
                    k.windowDialogManager.ProcessButtonPress(this, "noButton");
                    
                bw = Mathf.FloorToInt(bw + GUILayoutUtility.GetLastRect().width);
            }
            
            if (!kUtils.StringEmpty(yesButton))
            {
                if (!kUtils.StringEmpty(cancelButton) || !kUtils.StringEmpty(noButton))
                {
                    DrawSeparator();
                    bw = Mathf.FloorToInt(bw + separatorVerticalStyle.fixedWidth);
                }
                
                if (GUILayout.Button(yesButton, buttonStyle, GUILayout.MinHeight(maxButtonHeight)))
                    k.windowDialogManager.ProcessButtonPress(this, "yesButton");
                
                bw = Mathf.FloorToInt(bw + GUILayoutUtility.GetLastRect().width);
            }                            
        }
        else
        {
            if (!kUtils.StringEmpty(yesButton))            
            {
                if (GUILayout.Button(yesButton, buttonStyle, GUILayout.MinHeight(maxButtonHeight)))
                    k.windowDialogManager.ProcessButtonPress(this, "yesButton");
            
                // bw sums the widths of drawn buttons and separators, floored at each step: yes at
                // 80.6, a 2-wide separator and no at 70 give 80, 82, 152.
                bw = Mathf.FloorToInt(bw + GUILayoutUtility.GetLastRect().width);
            }
            
            if (!kUtils.StringEmpty(noButton))
            {
                if (!kUtils.StringEmpty(yesButton))
                {
                    DrawSeparator();
                    bw = Mathf.FloorToInt(bw + separatorVerticalStyle.fixedWidth);
                }
                 
                if (GUILayout.Button(noButton, buttonStyle, GUILayout.MinHeight(maxButtonHeight)))
                    k.windowDialogManager.ProcessButtonPress(this, "noButton");
                    
                bw = Mathf.FloorToInt(bw + GUILayoutUtility.GetLastRect().width);
            }
            if (!kUtils.StringEmpty(cancelButton))
            {
                if (!kUtils.StringEmpty(yesButton) || !kUtils.StringEmpty(noButton))
                {
                    DrawSeparator();
                    bw = Mathf.FloorToInt(bw + separatorVerticalStyle.fixedWidth);
                }
                
                if (GUILayout.Button(cancelButton, buttonStyle, GUILayout.MinHeight(maxButtonHeight)))
                    k.windowDialogManager.ProcessButtonPress(this, "cancelButton");
                
                bw = Mathf.FloorToInt(bw + GUILayoutUtility.GetLastRect().width);
            }
        }
        
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
        Rect contentRect = GUILayoutUtility.GetLastRect();
        GUILayout.EndArea();
        
        // Example: header 300, scaled minimum 500, button row 152 and message 420 give a width of
        // 500.
        newWidth = Mathf.FloorToInt(Mathf.Max(new float[]{ minimumHeaderWidth, minWidth * kGlobals.skinSize, bw, dialogWidth }));
        // Height is the button style's height for empty content plus the wrapped message's height,
        // both measured at maxButtonWidth; with no message only the button height counts.
        newHeight = Mathf.FloorToInt(buttonStyle.CalcHeight(new GUIContent(""), maxButtonWidth) + (dialogMsg != "" ? labelStyle.CalcHeight(new GUIContent(dialogMsg), maxButtonWidth) : 0));

        // Resizing only on Repaint uses the rects of the finished layout rather than those from
        // the Layout pass.
        if (eventReference.type == EventType.Repaint)
            ResizeToContentSize(newWidth, newHeight);
    }
    
    /// <summary>
    /// A fixed-width vertical group with flexible space above and below centres the separator box
    /// vertically in the button row.
    /// </summary>
    private void DrawSeparator()
    {
        GUILayout.BeginVertical(GUILayout.Width(separatorVerticalStyle.fixedWidth));
        GUILayout.FlexibleSpace();
        GUILayout.Box("", separatorVerticalStyle);
        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();
    }

    public virtual void SetGUIHierarchyWindowDialog(GUIHierarchyWindowDialog _guiHierarchyWindowDialog)
    {
        guiHierarchyWindowDialog = _guiHierarchyWindowDialog;
    }    
    
    /// <summary>
    /// Tells the base class which hierarchy window type pairs with this dialog.
    /// </summary>
    public override System.Type GetGUIHierarchyWindowType()
    {
        return typeof(GUIHierarchyWindowDialog);
    }
}
