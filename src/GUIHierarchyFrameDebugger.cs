/*
 * Records, for a hierarchy element, the function calls and animation clip times it reports, each
 * with a stack trace, and draws the recorded animation times as a scene gizmo graph. Reports are
 * grouped into frame entries keyed by Time.realtimeSinceStartup, and entries are appended in time
 * order. Setting reset in the inspector clears the record and restarts the time base on the next
 * Update.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class GUIHierarchyFrameDebuggerFunctionFrameData
{
	public string functionName;
	public string stackTrace;
	
	public GUIHierarchyFrameDebuggerFunctionFrameData(string _functionName, string _stackTrace)
	{
		functionName = _functionName;
		stackTrace = _stackTrace;
	}
}

[System.Serializable]
public class GUIHierarchyFrameDebuggerAnimationFrameData
{
	public string animationClipName;
	public float animationClipTime;
	public string stackTrace;
	
	public GUIHierarchyFrameDebuggerAnimationFrameData(string _animationClipName, float _animationClipTime, string _stackTrace)
	{
		animationClipName = _animationClipName;
		animationClipTime = _animationClipTime;
		stackTrace = _stackTrace;
	}
}

[System.Serializable]
public class GUIHierarchyFrameDebuggerFrameData
{
	public float time;
	
	public GUIHierarchyFrameDebuggerFunctionFrameData[] functionData;
	public GUIHierarchyFrameDebuggerAnimationFrameData[] animationData;

	public GUIHierarchyElement guiHierarchyElement;
	
	public GUIHierarchyFrameDebuggerFrameData(float _time)
	{
		time = _time;
		functionData = new GUIHierarchyFrameDebuggerFunctionFrameData[0];
		animationData = new GUIHierarchyFrameDebuggerAnimationFrameData[0];
	}
	
	public virtual void AddFunctionData(string _functionName, string _stackTrace)
	{
		// Concat with ToArray allocates a new array one longer on every addition, keeping the
		// field a plain serializable array.
		functionData = functionData.Concat(new GUIHierarchyFrameDebuggerFunctionFrameData[] {
			new GUIHierarchyFrameDebuggerFunctionFrameData(_functionName, _stackTrace)
		}).ToArray();
	}
	
	public virtual void AddAnimationData(string _animationClipName, float _animationClipTime, string _stackTrace)
	{
		animationData = animationData.Concat(new GUIHierarchyFrameDebuggerAnimationFrameData[] {
			new GUIHierarchyFrameDebuggerAnimationFrameData(_animationClipName, _animationClipTime, _stackTrace)
		}).ToArray();
	}
}

[System.Serializable]
public class GUIHierarchyFrameDebugger : MonoBehaviour
{
	[HideInInspector()]
	public string additionalProperties = "";
	
	/// <summary>
	/// Works as an inspector button: Update calls Reset once and clears the flag.
	/// </summary>
	public bool reset = false;

	public float startTime;
	
	public bool registerData = true;
	
	public GUIHierarchyFrameDebuggerFrameData[] frameData = new GUIHierarchyFrameDebuggerFrameData[0];

	public GUIHierarchyElement guiHierarchyElement;

	private Vector3 pointSize = Vector3.zero;
	
	private Vector3 lastTempVector = Vector3.zero;
	private Vector3 tempVector = Vector3.zero;

	public GUIHierarchyFrameDebuggerFrameData currentUpdateData;

	public bool newFrameDataFound;
	
	private float maximumAnimationClipTime = 0;
	private float maximumTime;
	
	private Vector3 p0;
	private Vector3 p1;
	private Vector3 p2;
	private Vector3 p3;
	
	//Public
	public virtual void Update()
	{
		// Reset also restarts startTime, which the gizmo graph uses as its time origin.
		if(reset)
		{
			Reset();
			reset = false;
		}
	}
	
	public virtual void Reset()
	{
		maximumAnimationClipTime = 0;

		startTime = Time.realtimeSinceStartup;
		
		frameData = new GUIHierarchyFrameDebuggerFrameData[0];
	}
	
	public virtual void UpdateCurrentUpdateData()
	{
		int i = 0;

		newFrameDataFound = false;

		// Searches from the newest entry backward; since entries are appended in time order, the
		// first older entry ends the search. An entry is reused only when its time equals the
		// current realtime value exactly, otherwise a new one is appended.
		for(i = frameData.Length - 1; i >= 0; i--)
		{
			if(frameData[i].time == Time.realtimeSinceStartup)
			{
				currentUpdateData = frameData[i];
				newFrameDataFound = true;
				break;
			}
			else if(frameData[i].time < Time.realtimeSinceStartup)
			{
				break;
			}
		}
		
		if(!newFrameDataFound)
		{
			currentUpdateData = new GUIHierarchyFrameDebuggerFrameData(Time.realtimeSinceStartup);

			frameData = frameData.Concat(new GUIHierarchyFrameDebuggerFrameData[] {
				currentUpdateData
			}).ToArray();
		}
	}
	
	public virtual void AddFunctionData(string functionName, GUIHierarchyElement _guiHierarchyElement)
	{
		if(registerData)
		{
			// The field keeps only the element from the most recent report.
			guiHierarchyElement = _guiHierarchyElement;

			UpdateCurrentUpdateData();

			currentUpdateData.AddFunctionData(functionName, UnityEngine.StackTraceUtility.ExtractStackTrace());
		}
	}
	
	public virtual void AddAnimationData(string animationClipName, float animationClipTime, GUIHierarchyElement _guiHierarchyElement)
	{
		if(registerData)
		{
			guiHierarchyElement = _guiHierarchyElement;

			UpdateCurrentUpdateData();
			
			currentUpdateData.AddAnimationData(animationClipName, animationClipTime, UnityEngine.StackTraceUtility.ExtractStackTrace());
		}
	}
	
	public virtual void OnDrawGizmos()
	{
		int i = 0;
		int o = 0;

		for(i = 0; i < frameData.Length; i++)
		{
			for(o = 0; o < frameData[i].animationData.Length; o++)
			{
				// The largest clip time is only ever raised here and is cleared only by Reset, so
				// it covers every recorded entry.
				if(maximumAnimationClipTime < frameData[i].animationData[o].animationClipTime)
				{
					maximumAnimationClipTime = frameData[i].animationData[o].animationClipTime;
				}
			}
		}
		
		Gizmos.color = Color.red;
		// The red line marks the top edge of the graph area, whose size comes from the transform's
		// local scale.
		Gizmos.DrawLine(new Vector3(transform.position.x, transform.position.y + transform.localScale.y, 0.0f), new Vector3(transform.position.x + transform.localScale.x, transform.position.y + transform.localScale.y, 0.0f));
		
		if(frameData.Length != 0)
		{
			lastTempVector = Vector3.zero;
			
			maximumTime = frameData[frameData.Length - 1].time;

			// Scales time so the newest entry lands at local scale x. Example: startTime 10, last
			// time 14 and scale x 2 give 0.5 per second, so an entry at 12 is drawn at x = 1.
			pointSize.x = (1.0f / (maximumTime - startTime)) * transform.localScale.x;
			pointSize.y = (1.0f / maximumAnimationClipTime) * transform.localScale.y;

			for(i = 0; i < frameData.Length; i++)
			{
				for(o = 0; o < frameData[i].animationData.Length; o++)
				{
					tempVector.x = ((frameData[i].time - startTime) * pointSize.x);
					tempVector.y = (frameData[i].animationData[o].animationClipTime * pointSize.y);
					
					DrawPoint(lastTempVector, tempVector);
					lastTempVector = tempVector;
				}
			}
		}
	}
	
	public virtual void DrawPoint(Vector3 point1, Vector3 point2)
	{
		// A zero vector stands for "no previous point", so the first point draws no segment; a
		// point that falls exactly on the origin is skipped too.
		if(point1 != Vector3.zero && point2 != Vector3.zero)
		{
			point1 += transform.position;
			point2 += transform.position;
			
			Gizmos.color = Color.white;
			Gizmos.DrawLine(point1, point2);
			
			Gizmos.color = Color.green;
			// The green marker's size is three quarters of the horizontal gap between the two
			// points.
			DrawPoint(point1, Mathf.Abs(point1.x - point2.x) * 0.75f);
		}
	}
	
	public virtual void DrawPoint(Vector3 point, float pointSize)
	{
		p0 = point;
		p1 = point;
		p2 = point;
		p3 = point;
		
		// p0 and p1 are opposite corners, as are p2 and p3, so the two lines form an X centred on
		// the point.
		p0 += transform.right * pointSize * -0.5f;
		p2 += transform.right * pointSize * -0.5f;
		p1 += transform.right * pointSize * 0.5f;
		p3 += transform.right * pointSize * 0.5f;
		
		p0 += transform.up * pointSize * -0.5f;
		p3 += transform.up * pointSize * -0.5f;
		p1 += transform.up * pointSize * 0.5f;
		p2 += transform.up * pointSize * 0.5f;
		
		Gizmos.DrawLine(p0, p1);
		Gizmos.DrawLine(p2, p3);
	}
}
