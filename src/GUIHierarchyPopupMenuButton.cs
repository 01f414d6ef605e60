/*
 * A button that opens the layout's main popup menu and fades out while that menu shows. Each
 * Update sets its visibility to one minus the menu's visibility, or to 1 when the menu is
 * concealed or not set, so the button and the menu crossfade. A click while the button is fully
 * visible aligns the menu left or right, then to the bottom, and shows it. Other clicks, and
 * pointer enter and exit, are passed to the manager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using UnityEngine.EventSystems;
using UnityEngine.Networking.NetworkSystem;
using LitJson;
using UnityEngine.Video;
using EasyAR;

[System.Serializable]
public class GUIHierarchyPopupMenuButton:GUIHierarchyButton, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
	/// <summary>
	/// Set through SetLayoutDefault. Until then, UpdateVisibilityChange keeps the button fully
	/// visible.
	/// </summary>
	protected GUIHierarchyLayoutDefault layoutDefault;

	public override void Awake()
	{		
		base.Awake();
	}
	
	public override void Start ()
	{
		base.Start();
	}
		
	public override void Update()
	{
		base.Update();

		UpdateVisibilityChange();
	}

	/// <summary>
	/// Example: a menu visibility of 0.25 gives the button 0.75. The comparison skips the write
	/// when the value already matches.
	/// </summary>
	public virtual void UpdateVisibilityChange()
	{		
		if(layoutDefault != null && layoutDefault.popupMenu != null && !layoutDefault.popupMenu.IsConcealed())
		{
			if(layoutDefault.popupMenu.visibility != 1f-visibility)
			{
				visibility=1f-layoutDefault.popupMenu.visibility;
			}
		}
		else
		{
			visibility=1f;
		}
	}

	public override bool InitializationRequirementsMet()
	{
		// Has no requirement beyond not being initialized yet.
		return (!initialized);
	}	
	
	public override bool ReadyToInitialize()
	{
		return(InitializationAllowed() && InitializationRequirementsMet());
	}

	public override void Initialize()
	{	
		base.Initialize();
	}
	
	public override void InitializeHierarchy()
	{
		base.InitializeHierarchy();
	}
		
	public override void UpdateSprite()
	{
		base.UpdateSprite();
	}
		
	public override void SetManager()
	{
		base.SetManager();		
	}

	public virtual void SetLayoutDefault(GUIHierarchyLayoutDefault _layoutDefault)
	{
		layoutDefault=_layoutDefault;
	}
			
	public override void SetupAutoLayout()
	{
		base.SetupAutoLayout();
	}

	public override void BeforeUpdateAutoLayout()
	{
		base.BeforeUpdateAutoLayout();
	}
		
	public override void UpdateAutoLayout()
	{
		BeforeUpdateAutoLayout();
		
		base.UpdateAutoLayout();
	}
	
	public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
	{
		base.ForceUpdateAutoLayout(changeType);
	}

	public override void UpdateLayoutOrientation()
	{
		base.UpdateLayoutOrientation();
	}

	public override void OnClick()
	{		
		base.OnClick();
	}

	public override void OnPointerClick(PointerEventData eventData)
	{	
		if(eventData != null)
		{
			RenderSharp.Debug.Log(gameObject.name+" OnClick - "+eventData.button);
		}

		// Clicks are ignored while the time scale is zero.
		if(Time.timeScale > 0)
		{
			if(visibility == 1)
			{
				// The icon corners are only used to check that four were returned before opening
				// the menu.
				icon.rectTransform.GetWorldCorners(worldCorners);
				
				if(worldCorners.Length == 4)
				{
					// The left side bar's menu button aligns the menu to the left and any other
					// button aligns it to the right. This is swapped in right-to-left layouts.
					bool leftRightCondition=layoutDefault.sideBarLeft.menuButton.rectTransform == rectTransform;
					
					if(manager.isRTL)
					{
						leftRightCondition=!leftRightCondition;	
					}
					
					if(leftRightCondition)
					{
						layoutDefault.popupMenu.horizontalAlign=HorizontalAlign.Left;
					}
					else
					{
						layoutDefault.popupMenu.horizontalAlign=HorizontalAlign.Right;
					}

					layoutDefault.popupMenu.verticalAlign=VerticalAlign.Bottom;
					
					layoutDefault.popupMenu.Show();
				}
			}
			else
			{
				if(manager != null)
				{
					// A click while the button is partly faded is passed to the manager instead of
					// opening the menu.
					manager.RegisterPointerClick(this, eventData);
				}
			}
		}
	}
	
	public override void OnPointerEnter(PointerEventData eventData)
	{		
		if(manager != null)
		{
			manager.RegisterPointerEnter(this, eventData);
		}
	}
	
	public override void OnPointerExit(PointerEventData eventData)
	{		
		if(manager != null)
		{
			manager.RegisterPointerExit(this, eventData);
		}
	}
}
