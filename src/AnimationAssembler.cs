/*
 * Two classes work together to build and clean up animation curve data. KeyframeStruct is a
 * serializable, editable form of a Unity Keyframe that also tags each side with a tangent type.
 * AnimationAssembler keeps an array of curve structs and changes it in place through several
 * passes: drop curves with no keys, merge curves that target the same path, type and property,
 * drop keys that share a time, then turn tangent types into slope values and optionally average
 * linear slopes. CreateCurveFromKeys then converts a struct's keys into a Unity AnimationCurve,
 * and path helpers find objects under a root transform.
 */
using System.Linq;
using System;
using UnityEngine;

[Serializable]
public class KeyframeStruct
{
	[HideInInspector]
	public string name;
	/// <summary>
	/// Both tangent types start at the enum's zero value unless a constructor sets them.
	/// </summary>
	public KeyframeStructTangentTpye inTangentType = 0;
	public KeyframeStructTangentTpye outTangentType = 0;
	public float inTangent;
	public float outTangent;
	public float time;
	public float value;

	public KeyframeStruct(Keyframe keyframe){
		inTangent = keyframe.inTangent;
		outTangent = keyframe.outTangent;
		time = keyframe.time;
		value = keyframe.value;
		// The label is built from the copied numbers, so value 1 at time 0.5 with flat tangents
		// reads "1 @ 0.5 in: 0 out: 0".
		name = value + " @ " + time + " in: " + inTangent + " out: " + outTangent;
	}
	public KeyframeStruct(KeyframeStruct keyframe){
		name = keyframe.name;
		inTangent = keyframe.inTangent;
		outTangent = keyframe.outTangent;
		inTangentType = keyframe.inTangentType;
		outTangentType = keyframe.outTangentType;
		time = keyframe.time;
		value = keyframe.value;
		name = value + " @ " + time + " in: " + inTangent + " out: " + outTangent;
	}
	/// <summary>
	/// The tangent values are reset to 0 and only the types are taken from the arguments, so
	/// SetTangents is expected to recompute the slopes later.
	/// </summary>
	public KeyframeStruct(KeyframeStruct keyframe, KeyframeStructTangentTpye _inTangentType, KeyframeStructTangentTpye _outTangentType){
		name = keyframe.name;
		inTangent = 0;
		outTangent = 0;
		inTangentType = _inTangentType;
		outTangentType = _outTangentType;
		time = keyframe.time;
		value = keyframe.value;
		name = value + " @ " + time + " in: " + inTangent + " out: " + outTangent;
	}
	public KeyframeStruct(float _time, float _value){
		time = _time;
		value = _value;
		name = value + " @ " + time + " in: " + inTangent + " out: " + outTangent;
	}
	public KeyframeStruct(float _time, float _value, KeyframeStructTangentTpye _inTangentType, KeyframeStructTangentTpye _outTangentType){
		time = _time;
		value = _value;
		inTangentType = _inTangentType;
		outTangentType = _outTangentType;
		// Unlike the other constructors, this label shows the tangent types rather than the
		// tangent values.
		name = value + " @ " + time + " in: " + inTangentType + " out: " + outTangentType;
	}
}

[Serializable]
[ExecuteInEditMode]
public class AnimationAssembler : MonoBehaviour{
    /// <summary>
    /// Every pass below reads and replaces this array in place. It starts empty so the loops are
    /// safe before anything is assigned.
    /// </summary>
    public AnimationCurveStruct[] curves = new AnimationCurveStruct[0];
    [HideInInspector]
    public string additionalProperties;

    public Animation anim;
    public AnimationClip clip;

	public Animation targetAnim;
    public AnimationClip targetClip;

    public AnimationEvent[] animationEvents = new AnimationEvent[0];

    string clipPath = "Assets/External/Animations/";

    bool convertTransformToAbsolute = false;

	public bool setTangents;
	public bool smoothTangents;
	public bool createAnimation;
	public bool readAnimation;
	public bool printAnimation;

    public virtual void ReadAnimation(){

    }

    #region
    /// <summary>
    /// Only time, value and the two tangent values reach the Unity Keyframe; the tangent types are
    /// dropped here.
    /// </summary>
    public virtual Keyframe CreateKeyFrame(KeyframeStruct keyframeStruct){
        return new Keyframe(keyframeStruct.time, keyframeStruct.value, keyframeStruct.inTangent, keyframeStruct.outTangent);
    }

    #endregion
    #region
    public virtual void CreateClip(string clipName){
    }
    #endregion

    #region
    public virtual void CreateTargetClip(string clipName){
    }
    public virtual AnimationClip CreateAnimationClip(string fullClipPath){
        return null;
    }
    #endregion

    #region
    /// <summary>
    /// Keeps curves that have at least one key and preserves their order. Entries must not be null,
    /// because keys is read on every curve.
    /// </summary>
    public virtual void RemoveEmptyCurves(){
        int i = 0;
        AnimationCurveStruct[] newCurves = new AnimationCurveStruct[0];

        for(i=0;i<curves.Length;i++){
            if( curves[i].keys.Length > 0 ){
                newCurves = newCurves.Concat( new AnimationCurveStruct[]{ curves[i] } ).ToArray();
            }
        }

        curves = newCurves;

    }
    /// <summary>
    /// For each curve still present, every other curve with the same propertyName, type and path
    /// has its keys appended to this one and is then set to null, so later outer iterations skip
    /// it. For example, [A(x, 3 keys), B(y), C(x, 2 keys)] becomes [A with 5 keys, B]. The merged
    /// keys are neither sorted nor deduplicated.
    /// </summary>
    public virtual void MergeEquivalentCurves(){
        int i = 0;
        int j = 0;

        AnimationCurveStruct[] newCurves = new AnimationCurveStruct[0];

        for(j=0;j<curves.Length;j++){
            if( curves[j] != null ){
                int[] deleteIndexArray = new int[0];

                for(i=0;i<curves.Length;i++){
                    if( curves[i] != null && j != i && curves[j].propertyName == curves[i].propertyName && curves[j].type == curves[i].type && curves[j].path == curves[i].path ){
                        deleteIndexArray = deleteIndexArray.Concat( new int[]{ i } ).ToArray();
                    }
                }

                if( deleteIndexArray.Length > 0 ){
                    for(i=0;i<deleteIndexArray.Length;i++){
                        int deleteIndex = deleteIndexArray[i];
                        curves[j].keys = curves[j].keys.Concat( curves[deleteIndex].keys ).ToArray();
                        curves[deleteIndex] = null;
                    }
                }

                newCurves = newCurves.Concat( new AnimationCurveStruct[]{ curves[j] } ).ToArray();
            }
        }

        curves = new AnimationCurveStruct[0];

        for(j=0;j<newCurves.Length;j++){
            curves = curves.Concat( new AnimationCurveStruct[]{ newCurves[j] } ).ToArray();
        }
    }
    /// <summary>
    /// Within each curve, the first key in array order at a given time nulls every later key with
    /// that same time, and the nulled keys are then skipped as outer candidates. Times [0, 1, 0]
    /// therefore end as [0, 1], with the first 0 kept.
    /// </summary>
    public virtual void TrimRedundantKeys(){
        int i = 0;
        int j = 0;
        int k = 0;

        for(i=0;i<curves.Length;i++){

            for(j=0;j<curves[i].keys.Length;j++){
                for(k=0;k<curves[i].keys.Length;k++){

                    if( k != j && curves[i].keys[j] != null && curves[i].keys[k] != null && curves[i].keys[j].time == curves[i].keys[k].time ){
                        curves[i].keys[k] = null;
                    }

                }
            }

            // Compacts the surviving keys into a new array in their original order.
            KeyframeStruct[] newKeyframeStruct = new KeyframeStruct[0];

            int nullKeys = 0;

            for(j=0;j<curves[i].keys.Length;j++){

                if( curves[i].keys[j] != null ){
                    newKeyframeStruct = newKeyframeStruct.Concat( new KeyframeStruct[]{ curves[i].keys[j] } ).ToArray();
                }else{
                    nullKeys++;
                }
            }

            curves[i].keys = new KeyframeStruct[0];

            for(j=0;j<newKeyframeStruct.Length;j++){
                curves[i].keys = curves[i].keys.Concat( new KeyframeStruct[]{ newKeyframeStruct[j] } ).ToArray();
            }
        }
    }
    public virtual void SmoothTangents(){
        SmoothTangents(new string[0]);
    }
    /// <summary>
    /// An empty name list means every curve; otherwise only curves whose propertyName is in the
    /// list are smoothed.
    /// </summary>
    public virtual void SmoothTangents(string[] propertyNames){
        int i = 0;
        for(i=0;i<curves.Length;i++){
            if( propertyNames.Length == 0 || IsStringInArray(curves[i].propertyName, propertyNames) ){
                SmoothTangents(curves[i].keys);
            }
        }
    }
    /// <summary>
    /// Only keys that are Linear on both sides are changed. Their in and out slopes are averaged,
    /// so 2 and 4 both become 3, and both types become Free. SetTangents does not handle Free, so a
    /// later SetTangents pass will not overwrite these slopes. Running this after SetTangents
    /// averages the slopes that pass computed.
    /// </summary>
    public virtual void SmoothTangents(KeyframeStruct[] keys){
        int i = 0;
        for(i=0;i<keys.Length;i++){

            if( keys[i].inTangentType == KeyframeStructTangentTpye.Linear && keys[i].outTangentType == KeyframeStructTangentTpye.Linear ){
                float tangent = (keys[i].inTangent+keys[i].outTangent)*0.5f;
                keys[i].inTangent = tangent;
                keys[i].outTangent = tangent;

                keys[i].inTangentType = KeyframeStructTangentTpye.Free;
                keys[i].outTangentType = KeyframeStructTangentTpye.Free;
            }

        }
    }
    /// <summary>
    /// Linear search using string equality on values.
    /// </summary>
    public virtual bool IsStringInArray(string s, string[] array){
        int i = 0;
        for(i=0;i<array.Length;i++){
            if( s == array[i]){
                return true;
            }
        }

        return false;
    }
    public virtual void SetTangents(){
        int i = 0;

        for(i=0;i<curves.Length;i++){
            SetTangents(curves[i]);
        }
    }
    /// <summary>
    /// The keys are first sorted by time, and the sorted array is written back to the struct. A key
    /// is kept only when the next key is strictly later, so among equal times the last one after
    /// the stable sort survives; times [0, 1, 1, 2] keep indices 0, 2 and 3.
    /// </summary>
    public virtual void SetTangents(AnimationCurveStruct curveStruct){
        int i = 0;

        KeyframeStruct[] newKeys = new KeyframeStruct[0];
        curveStruct.keys = curveStruct.keys.OrderBy(k => k.time).ToArray();
        for(i=0;i<curveStruct.keys.Length;i++){
            if( i == curveStruct.keys.Length-1 || curveStruct.keys[i].time < curveStruct.keys[i+1].time ){
                newKeys = newKeys.Concat( new KeyframeStruct[]{ curveStruct.keys[i] } ).ToArray();
            }
        }

        if( newKeys.Length != curveStruct.keys.Length ){
            curveStruct.keys = newKeys;
        }

        // Only interior keys act as sources here. A Constant side makes the neighbouring side of
        // the same segment Constant as well, so the step holds across the whole segment.
        for(i=1;i<curveStruct.keys.Length-1;i++){

            if( curveStruct.keys[i].inTangentType == KeyframeStructTangentTpye.Constant ){
                curveStruct.keys[i-1].outTangentType = KeyframeStructTangentTpye.Constant;
            }
            if( curveStruct.keys[i].outTangentType == KeyframeStructTangentTpye.Constant ){
                curveStruct.keys[i+1].inTangentType = KeyframeStructTangentTpye.Constant;
            }

        }
        SetTangents(curveStruct.keys);
    }
    /// <summary>
    /// Fills tangent values from the types. Flat gives 0 and Constant gives infinity. Linear and
    /// BrokenLinear use the slope to the neighbouring key, so a previous key at (0, 0) and this key
    /// at (2, 4) give an in-tangent of 2. A zero time gap gives infinity. The first key's
    /// in-tangent and the last key's out-tangent keep their existing values when Linear, because
    /// they have no neighbour on that side.
    /// </summary>
    public virtual void SetTangents(KeyframeStruct[] keys){
        int i = 0;
        Vector2 a = new Vector2();
        Vector2 b = new Vector2();
        Vector2 c = new Vector2();

        for(i=0;i<keys.Length;i++){
            if( keys[i].inTangentType == KeyframeStructTangentTpye.Flat ){
                keys[i].inTangent = 0;
            }
            if( keys[i].inTangentType == KeyframeStructTangentTpye.Linear || keys[i].inTangentType == KeyframeStructTangentTpye.BrokenLinear ){
                if( i > 0 ){
                    a = new Vector2(keys[i-1].time, keys[i-1].value);
                    b = new Vector2(keys[i].time, keys[i].value);

                    c = b - a;

                    if( c.x == 0){
                        keys[i].inTangent = Mathf.Infinity;
                    }else if( c.y == 0){
                        keys[i].inTangent = 0;
                    }else{
                        keys[i].inTangent = c.y/c.x;
                    }
                }
            }
            if( keys[i].inTangentType == KeyframeStructTangentTpye.Constant ){
                keys[i].inTangent = Mathf.Infinity;
            }

            if( keys[i].outTangentType == KeyframeStructTangentTpye.Flat ){
                keys[i].outTangent = 0;
            }
            if( keys[i].outTangentType == KeyframeStructTangentTpye.Linear || keys[i].outTangentType == KeyframeStructTangentTpye.BrokenLinear ){

                if( i < keys.Length-1 ){
                    a = new Vector2(keys[i+1].time, keys[i+1].value);
                    b = new Vector2(keys[i].time, keys[i].value);

                    c = a - b;

                    if( c.x == 0){
                        keys[i].outTangent = Mathf.Infinity;
                    }else if( c.y == 0){
                        keys[i].outTangent = 0;
                    }else{
                        keys[i].outTangent = c.y/c.x;
                    }
                }
            }
            if( keys[i].outTangentType == KeyframeStructTangentTpye.Constant ){
                keys[i].outTangent = Mathf.Infinity;
            }
        }
    }
    public virtual void CreateAnimation(){
    }

    public virtual void PrintAnimation(){
    }

    /// <summary>
    /// Returns a new array that holds a new AnimationCurveStruct built from each curve through its
    /// constructor, rather than the curves array itself.
    /// </summary>
    public virtual AnimationCurveStruct[] GetCurves(){
        int i = 0;
        AnimationCurveStruct[] newCurves = new AnimationCurveStruct[0];

        for(i=0;i<curves.Length;i++){
            newCurves = newCurves.Concat( new AnimationCurveStruct[]{ new AnimationCurveStruct( curves[i] ) } ).ToArray();
        }
        return newCurves;
    }
    public virtual GameObject GetGameObject(string path, Transform rootTransform){
        return GetGameObject(path, rootTransform, false);
    }
    /// <summary>
    /// Matches each transform under the root, root included, by its path relative to the root, so
    /// an empty path matches the root itself. There is no break, so the last match wins.
    /// GetComponentsInChildren&lt;Transform&gt;() by default skips inactive objects. When nothing
    /// matches and findAlsoByName is set, the part after the last "/" is compared against object
    /// names instead, again keeping the last match.
    /// </summary>
    public virtual GameObject GetGameObject(string path, Transform rootTransform, bool findAlsoByName){
        GameObject go = null;

        Component[] components = rootTransform.gameObject.GetComponentsInChildren<Transform>();

        Transform t = null;

        foreach(Transform _t  in components){
            t = _t;
            string t_path = GetRelativePath(t.gameObject, rootTransform);
            if( path == t_path ){
                go = t.gameObject;
            }
        }

        if(!go && findAlsoByName){
            string name = "";
            string[] folders = path.Split(new char[]{"/"[0]});
            if( folders.Length > 0){
                name = folders[folders.Length-1];
            }
            if( name != ""){
                foreach(Transform _t  in components){
                    t = _t;
                    if( t.name == name){
                        go = t.gameObject;
                    }
                }
            }
        }

        return go;
    }
    /// <summary>
    /// True when rootTransform is the object's own transform or any of its ancestors; a null object
    /// gives false.
    /// </summary>
    public virtual bool IsParent(GameObject go, Transform rootTransform){
        if( go ){
            for (Transform t = go.transform; t; t = t.parent) {
                if( t == rootTransform){
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Walks up from the object and prepends each name with "/", stopping before the root. For root
    /// R &gt; A &gt; B, B gives "A/B". If the object is not under the root, the walk runs to the
    /// topmost ancestor. A null root gives an empty path.
    /// </summary>
    public virtual string GetRelativePath(GameObject go, Transform rootTransform){
        string path = "";

        if( rootTransform ){
            for (Transform t = go.transform; t && t != rootTransform; t = t.parent) {
                if( path != "" ){
                    path = t.name + "/" + path;
                }else{
                    path = t.name;
                }
            }
        }

        return path;
    }

    public virtual void Update(){
    }

    /// <summary>
    /// Replaces any existing curve with a new one built from the keys' times, values and tangent
    /// values. Running SetTangents first gives sorted keys with unique times.
    /// </summary>
    public virtual void CreateCurveFromKeys(AnimationCurveStruct curveStruct){
        int i = 0;
        curveStruct.curve = new AnimationCurve();
        for(i=0;i<curveStruct.keys.Length;i++){
            curveStruct.curve.AddKey(new Keyframe(curveStruct.keys[i].time, curveStruct.keys[i].value, curveStruct.keys[i].inTangent, curveStruct.keys[i].outTangent));
        }
    }
    #endregion
}
