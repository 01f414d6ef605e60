/*
 * Pairs one icon with one zone. Each setter forwards its value to whichever of the two is present
 * and stores it in a private flag that the matching getter returns. SetEnabled drives the icon's
 * click handling (occlusion) and the zone's triggering together, while SetActive only stores its
 * flag.
 */
using UnityEngine;
using System;

[Serializable]
public class WalkQuizGameItem
{
	public WalkQuizIconHandler icon;
	public WalkQuizZoneHandler zone;
	private bool active = false;
	private bool enabled = false;
	private bool visible = false;
	private bool rotating = false;
	private bool fading = false;
	
	
	public virtual bool IsFading()
	{
		return icon.IsFading();
	}
	public virtual void SetActive(bool _active)
	{
		active = _active;
	}
	public virtual bool GetActive()
	{
		return active;
	}
	/// <summary>
	/// Enabling covers both ways into a question: clicking the icon and walking into the zone.
	/// </summary>
	public virtual void SetEnabled(bool _enabled)
	{
		if(icon != null)
		{
			icon.SetOcclusion(_enabled);
		}
		if(zone != null)
		{
			zone.SetTriggering(_enabled);
		}
		enabled = _enabled;
	}
	public virtual bool GetEnabled()
	{
		return enabled;
	}
	public virtual void SetVisible(bool _visible)
	{
		if(icon != null)
		{
			icon.SetVisible(_visible);
		}
		visible = _visible;
	}
	public virtual bool GetVisible()
	{
		return visible;
	}
	public virtual void SetRotating(bool _rotating)
	{
		if(icon != null)
		{
			icon.SetRotating(_rotating);
		}
		rotating = _rotating;
	}
	public virtual bool GetRotating()
	{
		return rotating;
	}
	
	/// <summary>
	/// Restores the icon's original alpha and stops any fade in progress.
	/// </summary>
	public virtual void ResetAlpha()
	{
		if(icon != null)
		{
			icon.ResetAlpha();
		}
	}
}
