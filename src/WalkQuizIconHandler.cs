/*
 * Icon behaviour that acts on each frame only after a logic has been assigned. The icon spins, and
 * with a facing target set it slows the spin until it faces the target, then stops. It eases its
 * alpha toward a desired value and hides itself when a fade-out finishes. While occlusion is on
 * and the mouse is over it, it records where the mouse ray hits it and sends a left click to the
 * walking quiz's AutoMove. WalkQuizGameItem and LogicQuizWalk toggle these behaviours through the
 * public setters.
 */
using UnityEngine;
using System;

[Serializable]
public class WalkQuizIconHandler : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	public bool occlusion = false;
	public bool rotating = false;
	public bool fading = false;
	public float fadingSpeed = 2.5f;
	
	/// <summary>
	/// The spin rate in degrees per second is baseRotationSpeed times rotationSpeedModifier, which
	/// is 100 at full speed.
	/// </summary>
	private float baseRotationSpeed = 100f;
	private float rotationSpeedModifier = 1f;
	/// <summary>
	/// Captured in Awake from the material and put back by ResetAlpha.
	/// </summary>
	private float origAlpha = 1f;
	private float desiredAlpha = 1f;
	private Vector3 clickPosition = Vector3.zero;
	private CommonClickHandler commonClickHandler = null;
	private bool mouseOver;
	private Transform faceTowards;
	private float angleToCam = 0f;
	/// <summary>
	/// A value of -1 means there is no earlier angle sample to compare against.
	/// </summary>
	private float lastAngleToCam = 0f;
	/// <summary>
	/// Set while the angle to the target is shrinking. The first frame it grows again after that,
	/// the spin stops.
	/// </summary>
	private bool rotatingOnWard;
	private int origLayer = 0;
	private Logic logic;
	private Color tempColor = new Color();
	private RaycastHit hit = new RaycastHit();
	private Vector3 forwardDirection = Vector3.zero;
	private Vector3 towardsDirection = Vector3.zero;
	private Ray ray = new Ray();
	
	public virtual void SetLogic(Logic _logic)
	{
		logic = _logic;
	}
	public virtual Vector3 GetClickPosition()
	{
		return clickPosition;
	}
	public virtual void ResetClickPosition()
	{
		clickPosition = Vector3.zero;
	}
	public virtual bool IsFading()
	{
		return fading;
	}
	public virtual void FadeOut()
	{
		desiredAlpha = 0f;
		fading = true;
	}
	public virtual void FadeIn()
	{
		desiredAlpha = 1f;
		fading = true;
	}
	
	public virtual void Awake()
	{
		origLayer = gameObject.layer;
		if(GetComponent<Renderer>() != null)
		{
			if(GetComponent<Renderer>().material != null)
			{
				origAlpha = GetComponent<Renderer>().material.color.a;
			}
		}
		commonClickHandler = new CommonClickHandler(10f, 0.025f);
	}
	
	public virtual void Update()
	{
		hit = new RaycastHit();
		if(logic != null)
		{
			if(rotating)
			{
				transform.Rotate(Vector3.up * Time.deltaTime * baseRotationSpeed * rotationSpeedModifier);
			}
			if(faceTowards != null)
			{
				forwardDirection = transform.rotation * Vector3.forward;
				towardsDirection =  Quaternion.LookRotation(faceTowards.transform.position - transform.position) * Vector3.forward;
				Debug.DrawLine(transform.position + Vector3.up * .25f, transform.position + forwardDirection + Vector3.up * .25f, Color.red);
				Debug.DrawLine(transform.position + Vector3.up * .25f, transform.position + towardsDirection + Vector3.up * .25f, Color.green);
				// Folded into 0–90 so that either face of the icon counts; for example, 150
				// degrees becomes 30.
				angleToCam = Vector3.Angle(forwardDirection, towardsDirection);
				if(Vector3.Angle(forwardDirection, towardsDirection) > 90f)
				{
					angleToCam = Mathf.Abs(180f - Vector3.Angle(forwardDirection, towardsDirection));
				}
				
				// When the angle is shrinking, speed scales with the remaining angle; for example,
				// 45 degrees gives a modifier of 0.5. Once the modifier falls to 0.1 or below it
				// is no longer updated, so it stays at that value.
				if(lastAngleToCam != -1f)
				{
					if(lastAngleToCam > angleToCam)
					{
						if(rotationSpeedModifier > .1f)
						{ 
							rotationSpeedModifier = angleToCam / 90f;
						}
						Debug.DrawLine(transform.position, transform.position + Vector3.up*10f, Color.green);
						rotatingOnWard = true;
					}
					else
					{
						// The angle has started to grow after shrinking, so the icon has passed
						// the facing point. Rotation stops, the target is cleared and the speed is
						// restored.
						if(rotatingOnWard)
						{
							rotating = false;
							faceTowards = null;
							rotationSpeedModifier = 1f;
						}
						Debug.DrawLine(transform.position, transform.position + Vector3.up*10f, Color.red);
						rotatingOnWard = false;
					}
				}
				
				lastAngleToCam = angleToCam;
			}
			else
			{
				// With no target, the icon spins at full speed and the angle history is dropped.
				rotationSpeedModifier = 1f;
				lastAngleToCam = -1f;
			}
			
			if(fading)
			{
				// Closes a fixed fraction of the remaining gap each frame. At 60 fps and a
				// fadingSpeed of 2.5, that fraction is about 4%.
				SetAlpha(Mathf.Lerp(GetAlpha(), desiredAlpha, Time.deltaTime * fadingSpeed));
				// The alpha snaps once it is within 0.01 of the target. With no renderer GetAlpha
				// returns 0, so a fade-out finishes on its first frame.
				if(CloseEnough(GetAlpha(), desiredAlpha))
				{
					SetAlpha(desiredAlpha);
					// A finished fade-out ends by hiding the icon and turning off clicks.
					if(desiredAlpha <= 0f)
					{
						SetVisible(false);
						SetOcclusion(false);
					}
					fading = false;
				}
			}
			// Occlusion acts as the click-enable flag here.
			if(occlusion)
			{
				if(mouseOver)
				{
					if(logic.mainCamera != null)
					{
						ray = logic.mainCamera.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
						
						// The point is recorded only when the first collider hit is this icon's
						// own; otherwise the previous point is kept.
						if (Physics.Raycast (ray, out hit) && hit.collider != null) 
						{
							if(hit.collider == GetComponent<Collider>())
							{
								clickPosition = hit.point;
							}
						}
					}
					
					// The click handler is updated, read and reset on each hovered frame.
					commonClickHandler.Update();
					if(commonClickHandler.leftButton.click)
					{
						DoClick();
					}
					commonClickHandler.Reset();
				}
			}
		}
	}

    public virtual void OnMouseEnter()
    {
        mouseOver = true;
    }
    public virtual void OnMouseExit()
    {
        mouseOver = false;
    }
	
	public virtual void DoClick()
	{
		if(logic != null)
		{
			((LogicQuizWalk)logic).AutoMove(this);
		}
	}
	
	public virtual void SetVisible(bool _visible)
	{
		if(_visible)
		{
			// A newly shown icon starts at a random heading.
			transform.rotation = Quaternion.Euler(0f, UnityEngine.Random.Range(0,360), 0f);
		}
		if(gameObject != null)
		{
			if(gameObject.GetComponent<Renderer>() != null)
			{
				gameObject.GetComponent<Renderer>().enabled = _visible;
				if(_visible)
				{
					gameObject.layer = origLayer;
				}
				else
				{
					// Layer 2 is Unity's Ignore Raycast layer, so default raycasts pass through a
					// hidden icon. The collider is turned off as well, but only when a renderer is
					// present.
					gameObject.layer = 2;
				}
				if(GetComponent<Collider>() != null)
				{
					GetComponent<Collider>().enabled = _visible;
				}
			}
		}
	}
	public virtual void SetOcclusion(bool _occlusion)
	{
		occlusion = _occlusion;
	}
	public virtual void SetRotating(bool _rotating)
	{
		rotating = _rotating;
	}
	public virtual void SetFacing(UnityEngine.Transform target)
	{
		faceTowards = target;
	}
	public virtual void ResetAlpha()
	{
		fading = false;
		if(GetComponent<Renderer>() != null)
		{
			if(GetComponent<Renderer>().material != null)
			{
				tempColor = GetComponent<Renderer>().material.color;
				tempColor.a = origAlpha;
				GetComponent<Renderer>().material.color = tempColor;
			}
		}
	}
	
	public virtual void SetAlpha(float alpha)
	{
		if(GetComponent<Renderer>() != null)
		{
			if(GetComponent<Renderer>().material != null)
			{
				tempColor = GetComponent<Renderer>().material.color;
				tempColor.a = alpha;
				GetComponent<Renderer>().material.color = tempColor;
			}
		}
	}
	/// <summary>
	/// Returns 0 when there is no renderer or material.
	/// </summary>
	public virtual float GetAlpha()
	{
		float alpha = 0f;
		if(GetComponent<Renderer>() != null)
		{
			if(GetComponent<Renderer>().material != null)
			{
				alpha = GetComponent<Renderer>().material.color.a;
			}
		}
		return alpha;
	}
	public virtual bool CloseEnough(float a, float b)
	{
		if(Mathf.Abs(a - b) < .01f)
		{
			return true;
		}
		return false;
	}
}
