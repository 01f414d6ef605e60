/*
 * Serializable description of one animation curve: target type, property, path, the curve and its
 * keys. The copy constructor builds a new keys array but shares the same AnimationCurve object.
 */
using UnityEngine;
using System.Linq;

[System.Serializable()]
public class AnimationCurveStruct
{
	[HideInInspector()]
	public string name;
	
	public string type;
	public string propertyName;
	public string path;
	
	public AnimationCurve curve;
	
	public KeyframeStruct[] keys = new KeyframeStruct[0];
	
	public AnimationCurveStruct()
	{
		
	}
	
	public AnimationCurveStruct(AnimationCurveStruct referenceCurve)
	{
		name = referenceCurve.name;
	    type = referenceCurve.type;
	    propertyName = referenceCurve.propertyName;
	
	    keys = new KeyframeStruct[0];
	    for(var ctr = 0; ctr < referenceCurve.keys.Length; ctr++)
	    {
	    	keys = keys.Concat<KeyframeStruct>(new KeyframeStruct[]{referenceCurve.keys[ctr]}).ToArray();
	    }
	
	    path = referenceCurve.path;
	    
	    curve = referenceCurve.curve;
	}
	
	public AnimationCurveStruct(string _type, string _propertyName, string _path)
	{
		type = _type;
		propertyName = _propertyName;
		path = _path;
		// Path "Body/Arm" and property "m_IsActive" give the name "Body/Arm m_IsActive".
		name = path + " " + propertyName;
	}
    
}
