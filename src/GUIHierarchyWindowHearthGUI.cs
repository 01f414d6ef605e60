using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
 
[System.Serializable]
public class GUIHierarchyWindowHearthGUI : GUIHierarchyWindow
{
	public Texture texture = null;
	public GUIHierarchyImage image = null;

	public GUIHierarchyElement buttonWrapper = null;

	public GUIHierarchyButton button1 = null;
	private string button1Text = "";
	public GUIHierarchyButton button2 = null;
	private string button2Text = "";

	public GUIHierarchyImage separator1 = null;
	public GUIHierarchyImage separator2 = null;

	public HearthGUI hearthGUI = null;

    public override void Awake ()
    {
    	base.Awake ();
    }
     
    // Use this for initialization
    public override void Start(){
    	base.Start();
	}
     
    // Update is called once per frame
    public override void Update (){
    
    	base.Update ();
    	if(button1 != null){
    		// Buttons are dimmed to half visibility when the matching last state is false. This
    		// reads hearthGUI every frame, so hearthGUI must be set (see InitializeCustomWindow)
    		// and lastStates must hold at least two entries once a button exists.
    		button1.visibility = hearthGUI.lastStates[0] ? 1.0f : 0.5f;
    	}
    	if(button2 != null){
    		button2.visibility = hearthGUI.lastStates[1] ? 1.0f : 0.5f;
    	}
    }

    public override bool InitializationRequirementsMet(){
		// Initialization is required only once; after initialized is set this window never reports
		// itself ready again.
		return !initialized;
    }
    public override bool ReadyToInitialize(){
		return InitializationAllowed() && InitializationRequirementsMet();
    }

    public override void Initialize(){
    	base.Initialize();
    
    	AddHierarchyElement(image);
		// The braces only mark that button1 and button2 sit inside buttonWrapper; they do not
		// change what runs.
		AddHierarchyElement(buttonWrapper); {
			AddHierarchyElement(button1);
    		AddHierarchyElement(button2);
    	}
    
    }

    public override void InitializeCustomWindow(){
    	base.InitializeCustomWindow();
    	
    	// hearthGUI comes from the custom window's own GameObject; if that object has no
    	// HearthGUI, Update will fail once a button exists and clicks will be ignored.
    	hearthGUI = customWindow.gameObject.GetComponent<HearthGUI>();
    }

    public override void InitializeHierarchy(){
		base.InitializeHierarchy();

		if(image == null){
            image = manager.CreateGUIHierarchyImage(
   			    "image",
                 this.contentWrapper.transform,
                "???"
            );
		}

        // Setup the element's layout group settings.
        image.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        
		// Fine tune the layout element settings.
		image.layoutElementSettings.preferredWidth = 250f;
		image.layoutElementSettings.preferredHeight = 250f;
		    
		// Add and setup the layout element component based on our current GUIHierarchyLayoutElementSettings.
		image.SetLayoutElement(image.layoutElementSettings);

		image.SetRawImage(texture);
        // The material is taken from the manager, so manager must be set before the hierarchy is built.
        image.rawImage.material = manager.imageMaterial;

		if(buttonWrapper == null){
            buttonWrapper = manager.CreateGUIHierarchyElement(
   			    "buttonWrapper",
                 this.contentWrapper.transform
            );
		}

		// Setup the element's layout group settings.
        buttonWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();

		// Fine tune the layout group settings.
		buttonWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 10, 0);
		// Only 10 units of top padding separate the image from the first separator.
		buttonWrapper.layoutGroupSettings.paddingMirror = true;

		// Fine tune some more layout group settings.
		buttonWrapper.layoutGroupSettings.childForceExpandWidth = true;
		    
		// Add and setup the layout group component based on our current GUIHierarchyLayoutSettings.
		buttonWrapper.SetVerticalLayoutGroup(buttonWrapper.layoutGroupSettings);

		// The separators are created on every run, with no null check unlike the buttons. They are
		// created in sibling order between the buttons, so the order of these create calls decides
		// the stacking: separator, button1, separator, button2.
		separator1 = manager.CreateGUIHierarchyImage(
  			    "separator1",
                 buttonWrapper.transform,
                "GUI Quiz Game Button Separator"
            );
        
		separator1.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		// A preferred height of 1 keeps the separator as a thin divider line.
		separator1.layoutElementSettings.preferredHeight = 1f;
		separator1.SetLayoutElement(separator1.layoutElementSettings);

		if(button1 == null){
	        // Create the button object.
	        button1 = manager.CreateGUIHierarchyButton(
	        	"button1",
	            buttonWrapper.transform,
	            "???",
	            "???"
	        );
		}

        // Setup the element's layout group settings.
        button1.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        
		// Fine tune the layout group settings.
		button1.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 0);
		button1.layoutGroupSettings.paddingMirror = true;
		button1.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		button1.layoutGroupSettings.childAlignmentMirror = true;
		    
		// Add and setup the layout group component based on our current GUIHierarchyLayoutSettings.
		button1.SetHorizontalLayoutGroup(button1.layoutGroupSettings);

        // Setup the element's layout group settings.
        button1.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        
		// Fine tune the layout element settings.
		button1.layoutElementSettings.preferredHeight = 35f;
		    
		// Add and setup the layout element component based on our current GUIHierarchyLayoutElementSettings.
		button1.SetLayoutElement(button1.layoutElementSettings);

		// Set the button's callback.
		button1.SetClickCallbackObject(this.gameObject);
        
		// Setup the button's label.
        if(button1.label == null){
            button1.label = manager.CreateGUIHierarchyLabel(
                "label1",
                button1.transform,
                "Label Black"
            );
            // Only a label created here receives the stored text; an empty stored string leaves
            // the label with whatever text it was created with.
            if(button1Text != ""){
            	button1.label.label.SetNewText(button1Text);
            }
        }

		separator2 = manager.CreateGUIHierarchyImage(
  			    "separator2",
                 buttonWrapper.transform,
                "GUI Quiz Game Button Separator"
            );
        
		separator2.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		separator2.layoutElementSettings.preferredHeight = 1f;
		separator2.SetLayoutElement(separator2.layoutElementSettings);

		if(button2 == null){
	        // Create the button object.
	        button2 = manager.CreateGUIHierarchyButton(
	        	"button2",
	            buttonWrapper.transform,
	            "???",
	            "???"
	        );
		}

        // Setup the element's layout group settings.
        button2.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        
		// Fine tune the layout group settings.
		button2.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 0);
		button2.layoutGroupSettings.paddingMirror = true;
		button2.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		button2.layoutGroupSettings.childAlignmentMirror = true;
		    
		// Add and setup the layout group component based on our current GUIHierarchyLayoutSettings.
		button2.SetHorizontalLayoutGroup(button2.layoutGroupSettings);

        // Setup the element's layout group settings.
        button2.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        
		// Fine tune the layout element settings.
		button2.layoutElementSettings.preferredHeight = 35f;
		    
		// Add and setup the layout element component based on our current GUIHierarchyLayoutElementSettings.
		button2.SetLayoutElement(button2.layoutElementSettings);

		// Set the button's callback.
		button2.SetClickCallbackObject(this.gameObject);
        
		// Setup the button's label.
        if(button2.label == null){
            button2.label = manager.CreateGUIHierarchyLabel(
                "label2",
                button2.transform,
                "Label Black"
            );
            if(button2Text != ""){
            	button2.label.label.SetNewText(button2Text);
            }
        }
    }
    
    public virtual void SetButtonLabel(string rawLabel, int index){
    	Debug.Log(gameObject.name+" - SetButtonLabel "+rawLabel+" "+index);
    	if(index == 0){
	    	// Text goes straight onto the label if it already exists; otherwise it is kept and
	    	// applied when InitializeHierarchy builds the label, so labels can be set before or
	    	// after building. Indexes other than 0 and 1 are ignored.
	    	if(button1 != null && button1.label != null){
	    		button1.label.label.SetNewText(rawLabel);
	    	}else{
	    		button1Text = rawLabel;
	    	}
    	}
    	if(index == 1){
	    	if(button2 != null && button2.label != null){
	    		button2.label.label.SetNewText(rawLabel);
	    	}else{
	    		button2Text = rawLabel;
	    	}
    	}
    }

	public override void UpdateSprite(){
		base.UpdateSprite();
	}
     
	public override void SetManager(GUIHierarchyManager _manager){
	    // The manager is stored before the parameterless overload runs, so base code there already
	    // sees manager.
	    manager = _manager;
	    SetManager();
	}
     
	public override void SetManager(){
		base.SetManager();
	}

	public override void SetupAutoLayout(){
		base.SetupAutoLayout();
	}

	public override void UpdateAutoLayout(){
		base.UpdateAutoLayout();
	}

	public override void LateUpdateAutoLayout(){
		base.LateUpdateAutoLayout();
	}

	public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType){
		base.ForceUpdateAutoLayout(changeType);
	}

	public override void UpdateLayoutOrientation(){
		base.UpdateLayoutOrientation();
	}
	
	public override void StartContentChange(){
		base.StartContentChange ();
	}
    
	public override void DoContentChange(){
		base.DoContentChange ();
	}
   
	public override void EndContentChange(){
		base.EndContentChange ();
	}

    //-------------------------------
	//--- h. BUTTON CLICK EVENTS ----
	//-------------------------------
	public override void OnButtonClick(object[] _params){
		// DESCRIPTION:   	Called by the parent button if clicked
		// _params:			_params[0] PointerEventData - the event data (has info like isMouse, isMouseLeft, isMouseRight)
		//					_params[1] GUIHierarchyButton - the pressed button
		 
		base.OnButtonClick(_params);
		// The params are cast without checks: index 0 must be a PointerEventData and index 1 the
		// GUIHierarchyButton that was pressed, or the cast throws. The event data is read but not
		// used further here.
		PointerEventData data = (PointerEventData)_params[0];
		GUIHierarchyButton button = (GUIHierarchyButton)_params[1];
		
		if (hearthGUI != null)
		{
			// The pressed button is matched by reference, so only button1 and button2 as stored on
			// this window set a state; clicks from any other button leave the states untouched.
			if(this.button1 == button){
				// A click only ever sets the state to true; nothing in this class sets it back to
				// false.
				hearthGUI.states[0] = true;
			}
			if(this.button2 == button){
				hearthGUI.states[1] = true;
			}
		}
	}
}
