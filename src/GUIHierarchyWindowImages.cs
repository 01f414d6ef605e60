/*
 * A paged image viewer window that holds groups of image contents, shows one group at a time and
 * steps through that group's images with left and right buttons, a "n / total" center label and a
 * title taken from the current content. InitializeHierarchy builds the layout (content wrapper,
 * group area, and a button bar split into left, center and right parts), turns group data queued
 * by AddGroup into groups, then applies the group and image indexes held by the WindowImages
 * component found in InitializeCustomWindow. Update polls groupIndex and contentIndex for changes,
 * keeps the arrow buttons' visibility in step, and applies any index that SetImageIndex had to
 * park. Button clicks go through WindowImages.SetImageIndex rather than changing the indexes here.
 * UpdateHeight sizes every image in the active group to fit the virtual screen before the base
 * layout runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

//GUIHierarchyWindowImages is a type of GUIHierarchyWindow that adds specific functionality for displaying images.
//The base level GUIHierarchyWindow that this class inherits from has the basic stuff to derive discrete GUI window types from that can have custom layouts and elements.
[System.Serializable]
public class GUIHierarchyWindowImages : GUIHierarchyWindow
{
	/// <summary>
	/// Each group owns its own contents array, and the code reads images through
	/// groups[groupIndex].contents.
	/// </summary>
	public GUIHierarchyWindowImagesGroup[] groups = new GUIHierarchyWindowImagesGroup[0];
	public GUIHierarchyWindowImagesContent[] contents = new GUIHierarchyWindowImagesContent[0];
	/// <summary>
	/// Group data passed to AddGroup before initialization is kept here and turned into groups in
	/// InitializeHierarchy.
	/// </summary>
	public WindowImageGroupStruct[] pendingGroupData = new WindowImageGroupStruct[0];
	/// <summary>
	/// These two indexes are public and polled every frame in Update against lastGroupIndex and
	/// lastContentIndex, so changing them from outside reapplies the image on the next frame.
	/// </summary>
	public int groupIndex = 0;
	public int contentIndex = 0;
	/// <summary>
	/// Snapshots for change detection in Update; they default to 0, so starting at group 0 and
	/// image 0 does not count as a change.
	/// </summary>
	protected int lastGroupIndex;
	protected int lastContentIndex;

	public WindowImages windowImages;

	public GUIHierarchyElement wrapper;
	public GUIHierarchyElement buttonWrapper;
	public GUIHierarchyElement groupWrapper;
	public GUIHierarchyElement buttonWrapperLeft;
	public GUIHierarchyElement buttonWrapperCenter;
	public GUIHierarchyElement buttonWrapperRight;
	public GUIHierarchyButton buttonLeft;
	public GUIHierarchyLabel centerLabel;
	public GUIHierarchyButton buttonRight;

	/// <summary>
	/// Preferred height of the button bar; UpdateImageHeight also subtracts it from the space
	/// available to images.
	/// </summary>
	protected int buttonWrapperHeight = 36;

	protected float maxImageHeight;
	protected float maxImageWidth;
	protected float targetImageHeight;
	protected float targetImageWidth;
	protected float screenSizeRatio;
	protected float imageHeight;
	protected float minimumWidth;
	protected float imageWidth;
	protected GUIHierarchyImage currentImage;

	protected float minimumButtonBarWidth;

	/// <summary>
	/// -1 means nothing is parked; SetImageIndex stores an index here when the current indexes are
	/// out of range, and Update applies it once they are valid.
	/// </summary>
	protected int pendingcontentIndex = -1;

	/// <summary>
	/// Arrow texts; the original copies are taken in Awake and used by UpdateLabels to tell arrow
	/// text (in either order) from custom text.
	/// </summary>
	protected string buttonLeftText = "<<";
	protected string originalButtonLeftText = "<<";
	protected string buttonRightText = ">>";
	protected string originalButtonRightText = ">>";

	public override void Awake(){
		base.Awake();

		// Whatever texts are set at Awake become the defaults that UpdateLabels restores and
		// compares against.
		this.originalButtonLeftText = this.buttonLeftText;
		this.originalButtonRightText = this.buttonRightText;
	}

	public override void Start(){
		base.Start();
	}

	public override void Update(){
		base.Update();

		// A change to either index reapplies the content index and the button bar. SetImageIndex
		// itself writes contentIndex, so a call to it is followed by this branch on the next
		// frame, which applies the same index once more.
		if(groupIndex != lastGroupIndex || contentIndex != lastContentIndex)
		{
			this.SetImageIndex(this.contentIndex);

			this.lastGroupIndex = groupIndex;
			this.lastContentIndex = contentIndex;

			this.UpdateButtonWrapper();
		}

		// Hides the left arrow on the first image and the right arrow on the last. Example: with 3
		// contents and contentIndex 2, left is visible (1) and right hidden (0); with a single
		// content both are hidden.
		if(groupIndex < groups.Length && contentIndex < groups[groupIndex].contents.Length){
			if(contentIndex <= 0){
				this.buttonLeft.visibility = 0f;
			}else{
				this.buttonLeft.visibility = 1f;
			}

			if(contentIndex >= groups[groupIndex].contents.Length - 1){
				this.buttonRight.visibility = 0f;
			}else{
				this.buttonRight.visibility = 1f;
			}
		}

		// Applies a parked index once the current indexes are in range. Because the range test
		// here matches the one in SetImageIndex, that call applies the index instead of parking it
		// again, and the slot is cleared to -1.
		if(groupIndex < groups.Length && contentIndex < groups[groupIndex].contents.Length && pendingcontentIndex > -1)
		{
			this.SetImageIndex(this.pendingcontentIndex);


			this.pendingcontentIndex = -1;
		}

	}

	//Refreshes image based on index
	public void RefreshImage(int groupIndex, int imageIndex)
	{
		// Out-of-range group or image indexes are ignored without error.
		if(groupIndex >= 0 && groupIndex < this.groups.Length && imageIndex >= 0 && imageIndex < this.groups[groupIndex].contents.Length)
		{
			this.groups[groupIndex].contents[imageIndex].RefreshImage();
		}
	}

	//InitializationRequirementsMet - Has to be checked
	public override bool InitializationRequirementsMet(){
		// The only requirement is that the window has not been initialized yet.
		return (!this.initialized);
	}
	
	public override bool ReadyToInitialize(){
		return (this.InitializationAllowed() && this.InitializationRequirementsMet());
	}
	//Make sure to add the new GUIHierarchyElement to the elements heirarchy and call the original method if you need it.
	public override void Initialize(){
		// Registers the wrapper chain and the button bar parts with the element hierarchy after
		// the base registration.
		base.Initialize();

		this.AddHierarchyElement(this.wrapper);
		this.AddHierarchyElement(this.contentWrapper);
		this.AddHierarchyElement(this.buttonWrapper);
		this.AddHierarchyElement(this.buttonWrapperLeft);
		this.AddHierarchyElement(this.buttonLeft);
		this.AddHierarchyElement(this.buttonWrapperCenter);
		this.AddHierarchyElement(this.buttonWrapperRight);
		this.AddHierarchyElement(this.buttonRight);
	}

	public override void InitializeCustomWindow(){
		base.InitializeCustomWindow();

		//Usually in this method you want to run code that always will be run regardless of if the window was created from a prefab or not
		//We put our code here to modify the window
		if((UnityEngine.Object)customWindow != (UnityEngine.Object)null){
			// WindowImages is looked up on the custom window's object and given a back-reference
			// to this window. InitializeHierarchy later reads its indexes through this field.
			this.windowImages = customWindow.gameObject.GetComponent<WindowImages>();
			if((UnityEngine.Object)windowImages != (UnityEngine.Object)null){
				windowImages.SetGUIHierarchyWindowImages(this);
			}
		}
	}

	public override void InitializeHierarchy(){

		int i = 0;
		
		base.InitializeHierarchy();

		// Preferred size comes from the window's width and height; -1 leaves the minimum sizes
		// unset in Unity's LayoutElement.
		this.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		this.layoutElementSettings.minWidth = -1;
		this.layoutElementSettings.minHeight = -1;
		this.layoutElementSettings.preferredWidth = this.width;
		this.layoutElementSettings.preferredHeight = this.height;
		this.SetLayoutElement(this.layoutElementSettings);

		//Initialize the base layout group

		this.contentWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		// Scrollable content gets 5 units of top and bottom padding, and UpdateImageHeight
		// subtracts that padding from the available image height.
		if(scrollableContent){
			this.contentWrapper.layoutGroupSettings.padding = new RectOffset(0,0,5,5);
		}else{
			this.contentWrapper.layoutGroupSettings.padding = new RectOffset(0,0,0,0);
		}
		this.contentWrapper.layoutGroupSettings.paddingMirror = true;
		this.contentWrapper.layoutGroupSettings.childForceExpandWidth = true;
		this.contentWrapper.SetVerticalLayoutGroup(this.contentWrapper.layoutGroupSettings);

		// Each element is created only when it is not already assigned, for example by a prefab,
		// but its layout settings are rebuilt every time.
		if((UnityEngine.Object)this.wrapper == (UnityEngine.Object)null){
			this.wrapper = manager.CreateGUIHierarchyElement("wrapper", this.contentWrapper.transform);
		}
		this.wrapper.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
		this.wrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		this.wrapper.layoutGroupSettings.childForceExpandWidth = true;
		this.wrapper.SetVerticalLayoutGroup(this.wrapper.layoutGroupSettings);

		if((UnityEngine.Object)this.groupWrapper == (UnityEngine.Object)null){
			this.groupWrapper = manager.CreateGUIHierarchyElement("groupWrapper", this.wrapper.transform);
		}
		this.groupWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		this.groupWrapper.layoutGroupSettings.childForceExpandWidth = true;
		this.groupWrapper.layoutGroupSettings.childForceExpandHeight = true;
		this.groupWrapper.SetHorizontalLayoutGroup(this.groupWrapper.layoutGroupSettings);
		this.groupWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		// A flexible height of 1 lets the group area take the leftover vertical space, while the
		// button bar keeps its preferred height.
		this.groupWrapper.layoutElementSettings.flexibleHeight = 1f;
		this.groupWrapper.SetLayoutElement(this.groupWrapper.layoutElementSettings);

		if((UnityEngine.Object)this.buttonWrapper == (UnityEngine.Object)null){
			this.buttonWrapper = manager.CreateGUIHierarchyElement("buttonWrapper", this.wrapper.transform);
		}
		this.buttonWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		this.buttonWrapper.layoutElementSettings.preferredHeight = this.buttonWrapperHeight;
		this.buttonWrapper.SetLayoutElement(this.buttonWrapper.layoutElementSettings);
		// The fitter sizes the bar vertically to its preferred height of buttonWrapperHeight and
		// leaves its width to the parent layout.
		this.buttonWrapper.contentSizeFitter = this.buttonWrapper.gameObject.AddComponent<ContentSizeFitter>();
		this.buttonWrapper.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		this.buttonWrapper.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;

		if((UnityEngine.Object)this.buttonWrapperLeft == (UnityEngine.Object)null){
			this.buttonWrapperLeft = manager.CreateGUIHierarchyElement("buttonWrapperLeft", this.buttonWrapper.transform);
		}
		this.buttonWrapperLeft.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
		this.buttonWrapperLeft.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		// RectOffset takes left, right, top, bottom, so the left part gets 4 units on the left and
		// top. The right part below mirrors this with 4 on the right.
		this.buttonWrapperLeft.layoutGroupSettings.padding = new RectOffset(4,0,4,0);
		this.buttonWrapperLeft.layoutGroupSettings.paddingMirror = true;
		this.buttonWrapperLeft.layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
		this.buttonWrapperLeft.layoutGroupSettings.childAlignmentMirror = true;
		this.buttonWrapperLeft.layoutGroupSettings.childForceExpandHeight = true;
		this.buttonWrapperLeft.SetHorizontalLayoutGroup(this.buttonWrapperLeft.layoutGroupSettings);

		if((UnityEngine.Object)this.buttonWrapperCenter == (UnityEngine.Object)null){
			this.buttonWrapperCenter = manager.CreateGUIHierarchyElement("buttonWrapperCenter", this.buttonWrapper.transform);
		}
		this.buttonWrapperCenter.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
		this.buttonWrapperCenter.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		this.buttonWrapperCenter.layoutGroupSettings.padding = new RectOffset(0,0,4,0);
		this.buttonWrapperCenter.layoutGroupSettings.paddingMirror = true;
		this.buttonWrapperCenter.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		this.buttonWrapperCenter.layoutGroupSettings.childAlignmentMirror = true;
		this.buttonWrapperCenter.SetHorizontalLayoutGroup(this.buttonWrapperCenter.layoutGroupSettings);

		if((UnityEngine.Object)this.buttonWrapperRight == (UnityEngine.Object)null){
			this.buttonWrapperRight = manager.CreateGUIHierarchyElement("buttonWrapperRight", this.buttonWrapper.transform);
		}
		this.buttonWrapperRight.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
		this.buttonWrapperRight.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		this.buttonWrapperRight.layoutGroupSettings.padding = new RectOffset(0,4,4,0);
		this.buttonWrapperRight.layoutGroupSettings.paddingMirror = true;
		this.buttonWrapperRight.layoutGroupSettings.childAlignment = TextAnchor.MiddleRight;
		this.buttonWrapperRight.layoutGroupSettings.childAlignmentMirror = true;
		this.buttonWrapperRight.layoutGroupSettings.childForceExpandHeight = true;
		this.buttonWrapperRight.SetHorizontalLayoutGroup(this.buttonWrapperRight.layoutGroupSettings);

		if((UnityEngine.Object)this.buttonLeft == (UnityEngine.Object)null){
			this.buttonLeft = manager.CreateGUIHierarchyButton("buttonLeft", this.buttonWrapperLeft.transform,"GUI Button","");
		}

		// A label is created only when the button has none, and it starts with the current arrow
		// text.
		if(!this.buttonLeft.label){
			this.buttonLeft.label = manager.CreateGUIHierarchyLabel("buttonLabel",this.buttonLeft.transform,"Help Label Center");
			this.buttonLeft.label.label = new GUITextData();
			this.buttonLeft.label.label.SetText(this.buttonLeftText);
			this.buttonLeft.label.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			this.buttonLeft.label.layoutElementSettings.preferredWidth = 60f;
			this.buttonLeft.label.SetLayoutElement(this.buttonLeft.label.layoutElementSettings);
			this.buttonLeft.label.SetMaxWidth(200f);

		}

		this.buttonLeft.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		this.buttonLeft.layoutGroupSettings.padding = new RectOffset(10,10,0,0);
		this.buttonLeft.layoutGroupSettings.paddingMirror = true;
		this.buttonLeft.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		this.buttonLeft.layoutGroupSettings.childAlignmentMirror = true;
		this.buttonLeft.SetHorizontalLayoutGroup(this.buttonLeft.layoutGroupSettings);
		// Routing clicks to this window's object is what makes OnButtonClick receive the button
		// presses.
		this.buttonLeft.SetClickCallbackObject(this.gameObject);

		if((UnityEngine.Object)this.buttonRight == (UnityEngine.Object)null){
			this.buttonRight = manager.CreateGUIHierarchyButton("buttonRight", this.buttonWrapperRight.transform,"GUI Button","");
		}

		if(!this.buttonRight.label){
			this.buttonRight.label = manager.CreateGUIHierarchyLabel("buttonLabel",this.buttonRight.transform,"Help Label Center");
			this.buttonRight.label.label = new GUITextData();
			this.buttonRight.label.label.SetText(this.buttonRightText);
			this.buttonRight.label.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			this.buttonRight.label.layoutElementSettings.preferredWidth = 60f;
			this.buttonRight.label.SetLayoutElement(this.buttonRight.label.layoutElementSettings);
			this.buttonRight.label.SetMaxWidth(200f);

		}

		this.buttonRight.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		this.buttonRight.layoutGroupSettings.padding = new RectOffset(10,10,0,0);
		this.buttonRight.layoutGroupSettings.paddingMirror = true;
		this.buttonRight.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		this.buttonRight.layoutGroupSettings.childAlignmentMirror = true;
		this.buttonRight.SetHorizontalLayoutGroup(this.buttonRight.layoutGroupSettings);
		this.buttonRight.SetClickCallbackObject(this.gameObject);


		// Queued group data becomes groups here. Names use the current array length, so two queued
		// entries with no existing groups become group_0 and group_1. Concat with ToArray
		// allocates a new array for each group.
		for(i = 0; i < this.pendingGroupData.Length; i++){
			this.groups = this.groups.Concat(new GUIHierarchyWindowImagesGroup[]{
				this.CreateGroup( "group_" + this.groups.Length, this.groupWrapper.rectTransform, this.pendingGroupData[i] )
				}).ToArray();
		}

		if((UnityEngine.Object)this.centerLabel == (UnityEngine.Object)null){
			this.centerLabel = manager.CreateGUIHierarchyLabel("centerLabel", this.buttonWrapperCenter.transform,"label");
		}
	
		this.centerLabel.SetMaxWidth(200f);
		this.centerLabel.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		this.centerLabel.layoutGroupSettings.padding = new RectOffset(10,10,0,0);
		this.centerLabel.layoutGroupSettings.paddingMirror = true;
		this.centerLabel.SetHorizontalLayoutGroup(this.buttonLeft.layoutGroupSettings);


		//update the index a final time after initialization to show the window at the final content index
		this.SetImageGroupIndex(this.windowImages.imageGroupIndex);
		this.SetImageIndex(this.windowImages.imageIndex);
	}

	public virtual void SetButtonLeftText(string _buttonLeftText){
		if((UnityEngine.Object)this.buttonLeft != (UnityEngine.Object)null && (UnityEngine.Object)this.buttonLeft.label != (UnityEngine.Object)null){
			this.buttonLeftText = _buttonLeftText;
			this.buttonLeft.label.label.SetText(this.buttonLeftText);
			// Only when the new text is one of the two default arrow strings is the label flagged
			// through SetRTLUpdated; custom text is set without it.
			if(this.buttonLeftText == this.originalButtonLeftText || this.buttonLeftText == this.originalButtonRightText){
				this.buttonLeft.label.label.SetRTLUpdated();
			}
			this.buttonLeft.label.UpdateAutoLayout();
		}
	}
	public virtual void SetButtonRightText(string _buttonRightText){
		if((UnityEngine.Object)this.buttonRight != (UnityEngine.Object)null && (UnityEngine.Object)this.buttonRight.label != (UnityEngine.Object)null){
			this.buttonRightText = _buttonRightText;
			this.buttonRight.label.label.SetText(this.buttonRightText);
			if(this.buttonRightText == this.originalButtonLeftText || this.buttonRightText == this.originalButtonRightText){
				this.buttonRight.label.label.SetRTLUpdated();
			}
			this.buttonRight.label.UpdateAutoLayout();
		}
	}


	/// <summary>
	/// Replaces the data of an existing group and lets it rebuild; indexes out of range are
	/// ignored.
	/// </summary>
	public virtual void UpdateGroup(int groupIndex, WindowImageGroupStruct groupData ){
		if(groupIndex >= 0 && groupIndex < this.groups.Length){
			this.groups[groupIndex].groupData = groupData;
			this.groups[groupIndex].UpdateGroup();
		}
	}

	/// <summary>
	/// Before initialization the data is queued, because groupWrapper may not exist yet. Afterwards
	/// the group is created under groupWrapper at once.
	/// </summary>
	public virtual void AddGroup(WindowImageGroupStruct groupData ){
		if(!this.initialized){
			this.pendingGroupData = this.pendingGroupData.Concat(new WindowImageGroupStruct[]{groupData}).ToArray();
		}else{
			this.groups = this.groups.Concat(new GUIHierarchyWindowImagesGroup[]{
				this.CreateGroup( "group_" + this.groups.Length, this.groupWrapper.rectTransform, groupData )
				}).ToArray();
		}
	}

	public virtual GUIHierarchyWindowImagesGroup CreateGroup(string name, Transform parent, WindowImageGroupStruct groupData ){
		// A plain UI element gets a group component, which is given the manager, its data and a
		// back-reference to this window.
		GUIHierarchyWindowImagesGroup returnObject = manager.CreateUIElement( name, parent ).gameObject.AddComponent<GUIHierarchyWindowImagesGroup>();
		returnObject.SetManager(manager);
		returnObject.groupData = groupData;
		returnObject.SetGUIHierarchyWindowImages(this);
		return returnObject;
	}

	/// <summary>
	/// Moving to a different group resets the content index to 0, while reselecting the same group
	/// keeps it. Only the selected group stays active: with 3 groups and _groupIndex 1, group 1
	/// shows contentIndex while groups 0 and 2 are hidden. An out-of-range index hides every group.
	/// </summary>
	public virtual void SetImageGroupIndex( int _groupIndex ){
		var i = 0;
		if(this.groupIndex != _groupIndex){
			this.contentIndex = 0;
		}
		this.groupIndex = _groupIndex;
		for(i=0; i < this.groups.Length; i++){
			if (this.groupIndex == i){
				this.groups[i].SetActive(true);
				this.groups[i].SetImageIndex(this.contentIndex);
			}else{
				this.groups[i].SetActive(false);
			}
		}
		this.UpdateLabels();
	}

	public virtual void SetImageIndex(int _contentIndex){

		// Logs every call, including the repeat calls made from Update.
		Debug.Log(this.gameObject.name +" - SetImageIndex "+ _contentIndex);



		// The range test uses the current indexes, not _contentIndex. When they are out of range,
		// as before any group exists, the value is parked in pendingcontentIndex for Update to
		// apply.
		if(this.groupIndex < this.groups.Length && this.contentIndex < this.groups[groupIndex].contents.Length){
			this.contentIndex = _contentIndex;
			this.groups[groupIndex].SetImageIndex(this.contentIndex);
			this.UpdateLabels();
		}else{
			pendingcontentIndex = _contentIndex;
		}
	}

	public override void UpdateSprite(){
		base.UpdateSprite();
	}

	/// <summary>
	/// Image sizes are computed first so that the base height calculation sees the new preferred
	/// sizes.
	/// </summary>
	public override void UpdateHeight(){

		this.UpdateImageHeight();

		base.UpdateHeight();
	}

	/// <summary>
	/// Adds the widths of both buttons and the center label, then six units of fixedPaddingOffset
	/// scaled by skinSize and the header's horizontal padding. Example: buttons 60 and 60, label
	/// 80, fixedPaddingOffset 2, skinSize 1 and header padding 10+10 give 200+12+20 = 232. The
	/// result is 0 when the bar is inactive. headerPaddingOffset is a field that this method
	/// overwrites.
	/// </summary>
	public virtual float GetMinimumButtonBarWidth(){
		headerPaddingOffset = 0;
		if((UnityEngine.Object)this.header != (UnityEngine.Object)null && (UnityEngine.Object)this.header.horizontalLayoutGroup != (UnityEngine.Object)null){
			headerPaddingOffset = (this.header.horizontalLayoutGroup.padding.left + this.header.horizontalLayoutGroup.padding.right);
		}
			minimumButtonBarWidth = 0f;
		if((UnityEngine.Object)this.buttonWrapper != (UnityEngine.Object)null && this.buttonWrapper.gameObject.activeSelf){
			if((UnityEngine.Object)this.buttonLeft != (UnityEngine.Object)null && (UnityEngine.Object)this.buttonRight != (UnityEngine.Object)null && (UnityEngine.Object)this.centerLabel != (UnityEngine.Object)null){
				minimumButtonBarWidth += (this.buttonLeft.rectTransform.rect.width);
				minimumButtonBarWidth += (this.buttonRight.rectTransform.rect.width);
				minimumButtonBarWidth += (this.centerLabel.rectTransform.rect.width);
			}
			minimumButtonBarWidth += (fixedPaddingOffset*manager.skinSize*6);
			minimumButtonBarWidth += headerPaddingOffset;
		}
		return minimumButtonBarWidth;
	}

	public virtual void UpdateImageHeight()
	{
		int i = 0;

		// The wider of the header and the button bar sets minimumWidth; contents whose image is
		// narrower are widened through their LayoutElement below.
		this.minimumWidth = Mathf.Max(this.GetMinimumHeaderWidth(), GetMinimumButtonBarWidth());

    	if(this.groupIndex < this.groups.Length && this.contentIndex < this.groups[this.groupIndex].contents.Length){
			
			contentWrapperPadding = contentWrapper.layoutGroupSettings.padding;


			// Available height in skin-scaled units is the screen height divided by skinSize,
			// minus both vertical offsets, header, footer, button bar and content padding.
			// Example: 1080 / 1 - 20*2 - 40 - 0 - 36 - 5 - 5 = 954.
			maxImageHeight = virtualScreenRectTransform.rect.height/manager.skinSize - verticalOffset*2f - headerHeight - footerHeight - buttonWrapperHeight - contentWrapperPadding.top - contentWrapperPadding.bottom;
			maxImageWidth = ((virtualScreenRectTransform.rect.width/manager.skinSize - horizontalOffset*2 - GetContentOuterWidth()));

			// The height cap is also limited by the available width divided by the current image's
			// aspect ratio: with a width of 600 and a ratio of 1.0, 954 becomes 600. Every image
			// in the group then shares this one cap.
			if(maxImageHeight > (maxImageWidth/this.groups[this.groupIndex].contents[this.contentIndex].imageAspectRatio)){
				maxImageHeight =  (maxImageWidth/this.groups[this.groupIndex].contents[this.contentIndex].imageAspectRatio);
			}


			screenSizeRatio = 1f;

			for(i=0; i < this.groups[this.groupIndex].contents.Length; i++){
				currentImage = this.groups[this.groupIndex].contents[i].image;
				if((UnityEngine.Object)currentImage != (UnityEngine.Object)null && (UnityEngine.Object)currentImage.image != (UnityEngine.Object)null && (UnityEngine.Object)currentImage.image.sprite != (UnityEngine.Object)null){


					// Target height is the texture height times imageScale, with 1 used when the
					// scale is zero or negative. Example: texture 800 at scale 0.5 gives 400,
					// which stays under a cap of 600; with a ratio of 1.5 the width becomes 600.
					targetImageHeight = (currentImage.image.sprite.texture.height * ((windowImages.imageScale > 0f)? windowImages.imageScale : 1f) * screenSizeRatio);
					targetImageWidth = targetImageHeight*this.groups[this.groupIndex].contents[i].imageAspectRatio;

					if(maxImageHeight < targetImageHeight){
						imageHeight = maxImageHeight;
					}else{
						imageHeight = targetImageHeight;
					}

					imageWidth = imageHeight*this.groups[this.groupIndex].contents[i].imageAspectRatio;

					// A LayoutElement is added on first use so that minWidth can be set on the
					// content.
					if((UnityEngine.Object)this.groups[this.groupIndex].contents[i].layoutElement == (UnityEngine.Object)null){
						this.groups[this.groupIndex].contents[i].layoutElement = this.groups[this.groupIndex].contents[i].gameObject.AddComponent<LayoutElement>();
					}
					// Narrow images get a minWidth of minimumWidth so that the header and the
					// button bar still fit; -1 clears the minimum again.
					if(imageWidth < minimumWidth){
						this.groups[this.groupIndex].contents[i].layoutElement.minWidth = minimumWidth;
					}else{
						this.groups[this.groupIndex].contents[i].layoutElement.minWidth = -1;
					}
					
					if((UnityEngine.Object)currentImage != (UnityEngine.Object)null){
						
						currentImage.layoutElementSettings = currentImage.GetBaseLayoutElement();
						// With skin-based scaling the preferred size comes straight from texture
						// size times scale, ignoring the cap computed above.
						if(windowImages.GetSkinBasedScale()){
							currentImage.layoutElementSettings.preferredHeight = (currentImage.image.sprite.texture.height * ((windowImages.imageScale > 0f)? windowImages.imageScale : 1f));
							currentImage.layoutElementSettings.preferredWidth = currentImage.layoutElementSettings.preferredHeight * this.groups[this.groupIndex].contents[i].imageAspectRatio;
						}else{
							currentImage.layoutElementSettings.preferredWidth = imageWidth;
							currentImage.layoutElementSettings.preferredHeight = imageHeight;
						}

						// An even preferred width gets no left padding and any other width gets 1.
						// A float modulo applies here, so 301.5 % 2 = 1.5 gives padding 1.
						if(currentImage.layoutElementSettings.preferredWidth % 2 == 0){
							this.groups[this.groupIndex].contents[i].horizontalLayoutGroup.padding.left = 0;
						}else{
							this.groups[this.groupIndex].contents[i].horizontalLayoutGroup.padding.left = 1;
						}

						currentImage.SetLayoutElement(currentImage.layoutElementSettings);
					}
				}
			}
		}

		// Lets the extended layout element recompute its content size after the image sizes
		// change.
		if((UnityEngine.Object)this.guiHierarchyExtendedLayoutElement != (UnityEngine.Object)null && this.guiHierarchyExtendedLayoutElement.enabled){
			this.guiHierarchyExtendedLayoutElement.UpdateContentSize();
		}
	}
		
	/// <summary>
	/// Stores the manager, then runs the parameterless overload so that base setup runs with it.
	/// </summary>
	public override void SetManager(GUIHierarchyManager _manager){
		this.manager = _manager;
		this.SetManager();
	}

	public override void SetManager(){
		base.SetManager();
	}

	public override void SetupAutoLayout(){
		base.SetupAutoLayout();
	}

	/// <summary>
	/// Heights are updated before the base layout pass so that it works with the new image sizes.
	/// </summary>
	public override void UpdateAutoLayout(){
		this.UpdateHeight();
		base.UpdateAutoLayout();
	}

	public override void LateUpdateAutoLayout(){
		base.LateUpdateAutoLayout();
	}
	//Call this if you modify layout/styling of a GUIHierarchyElement dynamically and you need to update the UnityEngine layout system to reflect your changes
	//NOT NECESSARY for events like error, logout, forcedUpdate, those change the image/text but dont edit the structure.
	public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType){
		base.ForceUpdateAutoLayout(changeType);
	}

	public override void UpdateLayoutOrientation(){
		base.UpdateLayoutOrientation();
	}



	public override void StartContentChange(){
		base.StartContentChange();
	}

	public override void DoContentChange(){
		base.DoContentChange();

		// Reapplies the current group, then writes the counter and the title. The title goes
		// directly to title.label here, while UpdateLabels uses SetTitle.
		this.SetImageGroupIndex(this.groupIndex);
		if(groupIndex < groups.Length && contentIndex < groups[groupIndex].contents.Length){
			if((UnityEngine.Object)this.centerLabel != (UnityEngine.Object)null && this.centerLabel.label != null){
				this.centerLabel.label.SetText((contentIndex + 1) + " / "+ groups[groupIndex].contents.Length);
			}
			this.title.label.SetText(groups[groupIndex].contents[contentIndex].contentData.title);
		}
	}

	public override void EndContentChange(){
		base.EndContentChange();
	}

	public virtual void UpdateLabels(){
		if(groupIndex < groups.Length && contentIndex < groups[groupIndex].contents.Length){
			if((UnityEngine.Object)this.centerLabel != (UnityEngine.Object)null && this.centerLabel.label != null){
				this.centerLabel.label.SetText((contentIndex + 1) + " / "+ groups[groupIndex].contents.Length);
			}
			// && binds tighter than ||, so the center label hides when either button shows text
			// that is neither arrow. Example: left "Back" with right ">>" hides it, and swapped
			// arrows keep it visible. This check reads the texts as they were before the reset at
			// the end of this method.
			if(this.buttonLeftText != this.originalButtonLeftText && this.buttonLeftText != this.originalButtonRightText || this.buttonRightText != this.originalButtonRightText && this.buttonRightText != this.originalButtonLeftText){
				this.centerLabel.visibility = 0f;
			}else{
				this.centerLabel.visibility = 1f;
			}
			this.SetTitle(groups[groupIndex].contents[contentIndex].contentData.title,true);
		}

		// The bar is shown or hidden for the current group before the arrow texts are rewritten.
		this.UpdateButtonWrapper();

		// Both button texts are reset to the arrows on every call, swapped when IsRightToLeft
		// reports true, so text set earlier through SetButtonLeftText or SetButtonRightText does
		// not survive the next UpdateLabels.
		if(k.data.IsRightToLeft()){
			this.SetButtonLeftText(this.originalButtonRightText);
			this.SetButtonRightText(this.originalButtonLeftText);
		}else{
			this.SetButtonRightText(this.originalButtonRightText);
			this.SetButtonLeftText(this.originalButtonLeftText);
		}

	}

	public virtual void UpdateButtonWrapper(){
		if(groupIndex < groups.Length){
			// The bar is shown only for groups with more than one content. The activeSelf checks
			// skip redundant SetActive calls, and a group index out of range leaves the bar as it
			// is.
			if(groups[groupIndex].contents.Length <= 1 && this.buttonWrapper.gameObject.activeSelf){
				this.buttonWrapper.SetActive(false);
			}

			if(groups[groupIndex].contents.Length > 1 && !this.buttonWrapper.gameObject.activeSelf){
				this.buttonWrapper.SetActive(true);
			}
		}
	}

	//GUIHierarchyElements that set this window as their click callback object call this method,
	//so you can get a 'handle' on the click event and determine which button was clicked.
	public override void OnButtonClick(object[] _params){

		// Click parameters arrive as the pointer event data followed by the clicked button, and
		// the button is matched by reference against buttonLeft and buttonRight.
		base.OnButtonClick(_params);

		//The two lines below catch the click event args and the GUIHierarchyButton that called this method
		var pointerEventData = (UnityEngine.EventSystems.PointerEventData) _params[0];
		var gUIHierarchyButton = (GUIHierarchyButton) _params[1];

		if(gUIHierarchyButton == this.buttonLeft){
			this.StepLeft();
		}else if(gUIHierarchyButton == this.buttonRight){
			this.StepRight();
		}

	}

	public virtual void StepLeft(){
		// The step goes through WindowImages with its own imageIndex minus one, so WindowImages
		// decides the new index. No bounds check is made here; the left arrow is hidden on the
		// first image.
		this.windowImages.SetImageIndex(new object[]{this.windowImages.imageIndex-1});
	}

	public virtual void StepRight(){
		// The same as StepLeft but adds one; the right arrow is hidden on the last image.
		this.windowImages.SetImageIndex(new object[]{this.windowImages.imageIndex+1});
	}
}
