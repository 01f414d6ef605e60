/*
 * This code turns the screen rectangles of UI windows into blocking regions and moves stuck 2D
 * texts so they sit where a ray toward them hits a collider. UpdateRects clears eight region
 * rects, and ExpandRect classifies each window rect of positive size by its centre and stretches
 * it to the screen edges. UpdateRaycast collects the active stuck texts and maps each text and its
 * first line into pixel positions under colliderParent. It then casts from the line toward the
 * text against colliderParent's layer. A steep enough hit gives the text a stuck position in front
 * of the hit, and a missed or grazing ray passes a false flag instead. Each step appends segments
 * to paired debug arrays, which UpdateDebugLines draws.
 */
using System;
using System.Linq;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using Type = System.Type;
using Random = UnityEngine.Random;

[Serializable]
public class Text2DStickAreaManagerRectData
{
	/// <summary>
	/// Starts empty so UpdateRects can run before the first assignment.
	/// </summary>
	public Rect[] blockingRects = new Rect[0];
	public Rect leftTopRect;
	public Rect leftBottomRect;
	public Rect rightTopRect;
	public Rect rightBottomRect;
	public Rect leftRect;
	public Rect rightRect;
	public Rect topRect;
	public Rect bottomRect;
	
	
	public kText2D[] text2Ds = new kText2D[0];
	/// <summary>
	/// Angle in degrees between the ray and the hit surface; hits at this angle or below, which are
	/// near-grazing, are treated as misses.
	/// </summary>
	float minimumRaycastAngle = 20;
	float currentRaycastAngle;
	bool rectOnLeft;
	bool rectOnRight;
	bool rectOnTop;
	bool rectOnBottom;
	float offsetX;
	float offsetY;
	
	Transform colliderParent;
	Transform lineTransform;
	Transform textTransform;
	
	Vector3 textScreenPosition;
	Vector3 lineScreenPosition;
	Vector3 raycastFromPosition;
	Vector3 raycastToPosition;
	Vector3 textRectOffset = Vector3.zero;
	Vector3 raycastDirection;
	
	/// <summary>
	/// Element i of both arrays forms one segment, so every append adds to both arrays together.
	/// </summary>
	Vector3[] debugFromPositions = new Vector3[0];
	Vector3[] debugToPositions = new Vector3[0];
	
	kCameraControl activeCamera;
	
	public virtual void SetColliderParent(Transform _colliderParent)
	{
		colliderParent = _colliderParent;
	}
	
	public virtual void UpdateRaycast()
	{
		int i = 0;
		// The list is rebuilt by appending on every call, so texts that became inactive or unstuck
		// drop out.
		text2Ds = new kText2D[0];
		for(i = 0; i < k.textManager.text2Ds.Length; i++)
		{
			if(k.textManager.text2Ds[i].gameObject.activeSelf && k.textManager.text2Ds[i].stuck == true)
			{
				text2Ds = text2Ds.Concat(new kText2D[1]{k.textManager.text2Ds[i]}).ToArray();
			}
		}
		UpdateRaycast(text2Ds);
	}
	
	public virtual void UpdateRaycast(kText2D[] _texts)
	{
		int i = 0;
		
		// The debug segments reset here, so segments added by per-text calls made elsewhere
		// accumulate until the next list call.
		debugFromPositions = new Vector3[0];
		debugToPositions = new Vector3[0];
		
		for(i = 0; i < _texts.Length; i++)
		{
			// Texts with no first line are skipped, because the ray starts at lines[0].
			if(_texts[i].lines.Length > 0 && _texts[i].lines[0] != null)
			{
				UpdateRaycast(_texts[i]);
			}
		}
	}
	
	public virtual void UpdateDebugLines()
	{
		int i = 0;
		// The loop stops at the shorter array, so an unpaired start point is never read.
		for(i = 0; i < debugFromPositions.Length		&&		i < debugToPositions.Length; i++)
		{
			Debug.DrawLine(debugFromPositions[i], debugToPositions[i], Color.white);
		}
	}
	
	/// <summary>
	/// The first four segments outline the rect in raw pixel coordinates at z 0. The next four
	/// outline a copy with x negated and y moved down by Screen.height, offset by colliderParent's
	/// position.
	/// </summary>
	public virtual void AddDebugRect(Rect _rect)
	{
		debugFromPositions = debugFromPositions.Concat(new Vector3[1]{new Vector3(_rect.x, _rect.y, 0)}).ToArray();
		debugToPositions = debugToPositions.Concat(new Vector3[1]{new Vector3(_rect.x + _rect.width, _rect.y, 0)}).ToArray();
		
		debugFromPositions = debugFromPositions.Concat(new Vector3[1]{new Vector3(_rect.x + _rect.width, _rect.y, 0)}).ToArray();
		debugToPositions = debugToPositions.Concat(new Vector3[1]{new Vector3(_rect.x + _rect.width, _rect.y + _rect.height, 0)}).ToArray();
		
		debugFromPositions = debugFromPositions.Concat(new Vector3[1]{new Vector3(_rect.x + _rect.width, _rect.y + _rect.height, 0)}).ToArray();
		debugToPositions = debugToPositions.Concat(new Vector3[1]{new Vector3(_rect.x, _rect.y + _rect.height, 0)}).ToArray();
		
		debugFromPositions = debugFromPositions.Concat(new Vector3[1]{new Vector3(_rect.x, _rect.y + _rect.height, 0)}).ToArray();
		debugToPositions = debugToPositions.Concat(new Vector3[1]{new Vector3(_rect.x, _rect.y, 0)}).ToArray();
		
		
		
		debugFromPositions = debugFromPositions.Concat(new Vector3[1]{new Vector3(_rect.x * -1, _rect.y - Screen.height, 0) + colliderParent.position}).ToArray();
		debugToPositions = debugToPositions.Concat(new Vector3[1]{new Vector3((_rect.x + _rect.width) * -1, _rect.y - Screen.height, 0) + colliderParent.position}).ToArray();
		
		debugFromPositions = debugFromPositions.Concat(new Vector3[1]{new Vector3((_rect.x + _rect.width) * -1, _rect.y - Screen.height, 0) + colliderParent.position}).ToArray();
		debugToPositions = debugToPositions.Concat(new Vector3[1]{new Vector3((_rect.x + _rect.width) * -1, _rect.y + _rect.height - Screen.height, 0) + colliderParent.position}).ToArray();
		
		debugFromPositions = debugFromPositions.Concat(new Vector3[1]{new Vector3((_rect.x + _rect.width) * -1, _rect.y + _rect.height - Screen.height, 0) + colliderParent.position}).ToArray();
		debugToPositions = debugToPositions.Concat(new Vector3[1]{new Vector3(_rect.x * -1, _rect.y + _rect.height - Screen.height, 0) + colliderParent.position}).ToArray();
		
		debugFromPositions = debugFromPositions.Concat(new Vector3[1]{new Vector3(_rect.x * -1, _rect.y + _rect.height - Screen.height, 0) + colliderParent.position}).ToArray();
		debugToPositions = debugToPositions.Concat(new Vector3[1]{new Vector3(_rect.x * -1, _rect.y - Screen.height, 0) + colliderParent.position}).ToArray();
	}
	
	public virtual void UpdateRaycast(kText2D text)
	{
		activeCamera = text.GetCurrentCamera();
		if(activeCamera != null)
		{
			Rect rect = text.GetScreenRect();
			
			AddDebugRect(rect);
			
			// The point is converted to top-down pixel y with z dropped, so it can be used
			// directly as a local position under colliderParent.
			textScreenPosition = activeCamera.GetComponent<Camera>().WorldToScreenPoint(text.transform.position);
			textScreenPosition.y = Screen.height - textScreenPosition.y;
			textScreenPosition.z = 0;
			
			
			
			lineScreenPosition = activeCamera.GetComponent<Camera>().WorldToScreenPoint(text.lines[0].transform.position);
			lineScreenPosition.y = Screen.height - lineScreenPosition.y;
			lineScreenPosition.z = 0;
			
			
			
			
			if(colliderParent != null)
			{
				// The helper transforms are created once and reused for every text; without a
				// colliderParent none exist and the raycast is skipped.
				if(lineTransform == null)
				{
					lineTransform = new GameObject("lineTransform").transform;
					lineTransform.SetParent(colliderParent);
				}
				if(textTransform == null)
				{
					textTransform = new GameObject("textTransform").transform;
					textTransform.SetParent(colliderParent);
				}
			}
			
			// draw line from and to helper text objects
			if(lineTransform != null		&&		textTransform != null)
			{
				
				// Setting local positions and reading back world positions maps the pixel
				// coordinates through colliderParent's flipped transform into the space the
				// raycast runs in.
				textTransform.localPosition = textScreenPosition;
				lineTransform.localPosition = lineScreenPosition;
				raycastToPosition = textTransform.position;
				raycastFromPosition = lineTransform.position;
				
				textRectOffset = Vector3.zero;
				
				raycastDirection = raycastToPosition - raycastFromPosition;
				
				// The offset is half the text rect's size, signed toward the direction from line
				// to text, so the ray ends past the text point; a 200×40 rect with direction (-3,
				// 5) gives an offset of (-100, 20).
				if(raycastDirection.x < 0)
				{
					textRectOffset.x = rect.width * -0.5f;
				}
				else
				{
					textRectOffset.x = rect.width * 0.5f;
				}
				
				if(raycastDirection.y < 0)
				{
					textRectOffset.y = rect.height * -0.5f;
				}
				else
				{
					textRectOffset.y = rect.height * 0.5f;
				}
				
				
				UpdateRaycast(text, raycastFromPosition, raycastToPosition, textRectOffset);
			}
		}
		
	}
	
	/// <summary>
	/// Returns true when a qualifying hit moved the text and false when the text was given a false
	/// stuck flag.
	/// </summary>
	public virtual bool UpdateRaycast(kText2D text, Vector3 raycastFromPosition, Vector3 raycastToPosition, Vector3 offset)
	{
		int i = 0;
		
		activeCamera = text.GetCurrentCamera();
		
		RaycastHit[] hits = null;
		
		// The direction includes the offset, and its length is the ray's maximum distance, so only
		// colliders between the line and the offset end point count.
		raycastDirection = raycastToPosition + offset - raycastFromPosition;
		
		
		hits = Physics.RaycastAll(raycastFromPosition, raycastDirection, raycastDirection.magnitude, 1 << colliderParent.gameObject.layer);
		
		float longestDistance = 0;
		float closestDistance = float.PositiveInfinity;
		int closestHit = -1;
		
		// Only the nearest hit with a collider is kept; closestHit stays -1 when nothing is hit.
		for(i = 0; i < hits.Length; i++)
		{
			if(hits[i].collider)
			{
				if(hits[i].distance > longestDistance)
				{
					longestDistance = hits[i].distance;
				}
				
				if(hits[i].distance < closestDistance)
				{
					closestDistance = hits[i].distance;
					closestHit = i;
				}
				
			}
		}
		
		if(closestHit > -1)
		{
			// This is the ray's elevation above the surface: a head-on hit gives 90, and a ray
			// skimming at 10 degrees gives 10.
			currentRaycastAngle = 90 - Vector3.Angle(hits[closestHit].normal, raycastFromPosition - hits[closestHit].point);
		}
		else
		{
			currentRaycastAngle = 0;
		}
		
		if(closestHit > -1		&&		currentRaycastAngle > minimumRaycastAngle)
		{
			debugFromPositions = debugFromPositions.Concat(new Vector3[1]{raycastFromPosition}).ToArray();
			debugToPositions = debugToPositions.Concat(new Vector3[1]{hits[closestHit].point}).ToArray();
			
			debugFromPositions = debugFromPositions.Concat(new Vector3[1]{hits[closestHit].point}).ToArray();
			debugToPositions = debugToPositions.Concat(new Vector3[1]{hits[closestHit].point + offset}).ToArray();
			
			// The target backs off from the hit by the offset, undoes the parent's position and
			// flip, and turns y back to bottom-up pixels; with the hit at the parent's position
			// plus (-500, -300), no offset and height 1080, the target is (500, 780). Its z is the
			// camera-to-text distance, which gives the text's depth.
			Vector3 targetPosition = (hits[closestHit].point - offset) - colliderParent.position;
			targetPosition.x = targetPosition.x * -1;
			targetPosition.y = targetPosition.y * -1;
			targetPosition.y = Screen.height - targetPosition.y;
			
			targetPosition.z = Vector3.Distance(activeCamera.transform.position, text.transform.position);
			
			text.SetExternalStuckHandling(true);
			text.SetStuckPosition(targetPosition, true);
			return true;
		}
		else 
		{
			// On a miss the debug lines show the full ray and the offset segment beyond its end.
			debugFromPositions = debugFromPositions.Concat(new Vector3[1]{raycastFromPosition}).ToArray();
			debugToPositions = debugToPositions.Concat(new Vector3[1]{raycastToPosition}).ToArray();
			
			debugFromPositions = debugFromPositions.Concat(new Vector3[1]{raycastToPosition}).ToArray();
			debugToPositions = debugToPositions.Concat(new Vector3[1]{raycastToPosition + offset}).ToArray();
			
			text.SetExternalStuckHandling(true);
			text.SetStuckPosition(Vector3.zero, false);
			return false;
		}
	}
	
	
	//
	// Rect building
	//
	public virtual void ExpandRect(Rect _rect)
	{
		// A centre in the left 40% of the width counts as left, one beyond 60% as right, and
		// anything else as neither; height is classified the same way. Each slot keeps only the
		// last rect assigned to it, and a rect centred on both axes is stored nowhere.
		Rect rect = new Rect(_rect.x, _rect.y, _rect.width, _rect.height);
		
		if(rect.x + (rect.width * 0.5f) < Screen.width * 0.4f)
		{
			rectOnLeft = true;
			rectOnRight = false;
		}
		else if(rect.x + (rect.width * 0.5f) > Screen.width * 0.6f)
		{
			rectOnLeft = false;
			rectOnRight = true;
		}
		else
		{
			rectOnLeft = false;
			rectOnRight = false;
		}
		
		if(rect.y + (rect.height * 0.5f) < Screen.height * 0.4f)
		{
			rectOnTop = true;
			rectOnBottom = false;
		}
		else if(rect.y + (rect.height * 0.5f) > Screen.height * 0.6f)
		{
			rectOnTop = false;
			rectOnBottom = true;
		}
		else
		{
			rectOnTop = false;
			rectOnBottom = false;
		}
		
		
		// Left rects grow to x 0, right rects to the right edge, and the rest span the full width;
		// with width 1920, x 100 and width 300, the centre 250 is below 768, so the rect becomes x
		// 0, width 400.
		if(rectOnLeft == true)
		{
			offsetX = rect.x;
			rect.x = 0;
			rect.width = rect.width + offsetX;
		}
		else if(rectOnRight == true)
		{
			offsetX = (Screen.width - (rect.x + rect.width));
			rect.width = rect.width + offsetX;
		}
		else 
		{
			rect.x = 0;
			rect.width = Screen.width;
		}
		
		if(rectOnTop == true)
		{
			offsetY = rect.y;
			rect.y = 0;
			rect.height = rect.height + offsetY;
		}
		else if(rectOnBottom == true)
		{
			offsetY = (Screen.height - (rect.y + rect.height));
			rect.height = rect.height + offsetY;
		}
		else 
		{
			rect.y = 0;
			rect.height = Screen.height;
		}
		
		
		// see which rect should be expanded
		if(rectOnLeft)
		{
			if(rectOnTop)
			{
				leftTopRect = rect;
			}
			else if(rectOnBottom)
			{
				leftBottomRect = rect;
			}
			else 
			{
				leftRect = rect;
			}
		}
		else if(rectOnRight)
		{
			if(rectOnTop)
			{
				rightTopRect = rect;
			}
			else if(rectOnBottom)
			{
				rightBottomRect = rect;
			}
			else 
			{
				rightRect = rect;
			}
		}
		else if(rectOnTop)
		{
			topRect = rect;
		}
		else if(rectOnBottom)
		{
			bottomRect = rect;
		}
	}
	
	
	public virtual void UpdateRects()
	{
		int i = 0;
		
		// All eight regions reset to zero size on each call, so a slot that no window fills this
		// frame stays empty.
		leftTopRect = new Rect(0,0,0,0);
		leftBottomRect = new Rect(0,0,0,0);
		rightTopRect = new Rect(0,0,0,0);
		rightBottomRect = new Rect(0,0,0,0);
		leftRect = new Rect(0,0,0,0);
		rightRect = new Rect(0,0,0,0);
		topRect = new Rect(0,0,0,0);
		bottomRect = new Rect(0,0,0,0);
		
		for(i = 0; i < blockingRects.Length; i++)
		{
			// Rects with zero or negative width or height are skipped.
			if(blockingRects[i].width > 0 && blockingRects[i].height > 0)
			{
				ExpandRect(blockingRects[i]);
			}
		}
	}
}
