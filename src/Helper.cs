/*
 * Holds the state for two kinds of transition between camera controllers: a flight that blends
 * paired from/to values (pose, target, lens, clip planes, fog, up direction, projection, optional
 * path points) and a fade that carries a color, texture and alpha. In a flight, the reversed flag
 * decides which endpoint counts as the target camera, and every target getter and setter sends its
 * read or write to the matching from or to field. Each Reset puts its fields back to defaults
 * before the object is reused.
 */
using UnityEngine;

/// <summary>
/// Serializable lets Unity store and show the public fields of this class, for example when it is a
/// field of a component.
/// </summary>
[System.Serializable]
public class FlyingStruct
{
    public kCameraControl	fromCamera;
    public kCameraControl	toCamera;
    public kCameraControl	interpolatedCamera;

    /// <summary>
    /// Reset sets these to -1, whereas a fresh instance starts them at 0.
    /// </summary>
    public int				fromCameraIndex;
    public int				toCameraIndex;

    public Vector3			fromCameraPosition								= Vector3.zero;
    public Vector3			toCameraPosition								= Vector3.zero;
    public Quaternion		fromCameraRotation								= Quaternion.identity;
    public Quaternion		toCameraRotation								= Quaternion.identity;

    public Vector3			fromTargetPosition								= Vector3.zero;
    public Vector3			toTargetPosition								= Vector3.zero;
    public Quaternion		fromTargetRotation								= Quaternion.identity;
    public Quaternion		toTargetRotation								= Quaternion.identity;

    public float			fromFieldOfView;
    public float			toFieldOfView;
    public float			fromOrthoSize;
    public float			toOrthoSize;
    public float			fromShadowDistance;
    public float			toShadowDistance;
    public float			fromEyeDistance;
    public float			toEyeDistance;
    public float			fromFocalPointDistance;
    public float			toFocalPointDistance;

    public float			speed;
    public FlyingInterpolation	interpolation;
    /// <summary>
    /// Reset restores this same default.
    /// </summary>
    public FlyingMethod		method											= FlyingMethod.LookAtTarget;

    /// <summary>
    /// When true, the flight's target is fromCamera rather than toCamera, so the target accessors
    /// below read and write the from fields.
    /// </summary>
    public bool				reversed;

    /// <summary>
    /// These start as empty arrays rather than null, so code can read Length without a null check;
    /// Reset leaves them as they are.
    /// </summary>
    public Vector3[]		pathPoints										= new Vector3[0];
    public Vector3[]		pathPointTargets								= new Vector3[0];

    public float			fromNearClipPlane;
    public float			fromFarClipPlane;
    public float			toNearClipPlane;
    public float			toFarClipPlane;
    public bool				fromFog;
    public Color			fromFogColor;
    public float			fromFogDensity;
    public float			fromLinearFogStart;
    public float			fromLinearFogEnd;
    public bool				toFog;
    public Color			toFogColor;
    public float			toFogDensity;
    public float			toLinearFogStart;
    public float			toLinearFogEnd;
    public Vector3			fromDirectionUp									= Vector3.up;
    public Vector3			toDirectionUp									= Vector3.up;

    public Matrix4x4		fromProjectionMatrix							= Matrix4x4.identity;
    public Matrix4x4		toProjectionMatrix								= Matrix4x4.identity;
    /// <summary>
    /// These two are private and have no SerializeField attribute, so Unity does not serialize
    /// them; other code reaches them only through the virtual get/set methods at the end of the
    /// class.
    /// </summary>
    Vector3					fromCameraAngleOffsetDesiredEuler				= Vector3.zero;
    Vector3					toCameraAngleOffsetDesiredEuler					= Vector3.zero;

    public float			fromViewHeight;
    public float			toViewHeight;
    
    public ClipPlaneInterpolation
                            clipPlaneInterpolation;

    /// <summary>
    /// Sets camera references to null, indices to -1, vectors and colors to zero or clear,
    /// rotations and matrices to identity, and up directions to Vector3.up. It does not touch
    /// interpolatedCamera, the path arrays, the view heights or clipPlaneInterpolation.
    /// </summary>
    public virtual void Reset()
    {
        this.fromCamera						= null;
        this.toCamera						= null;

        this.fromCameraIndex				= -1;
        this.toCameraIndex					= -1;

        this.fromCameraPosition				= Vector3.zero;
        this.toCameraPosition				= Vector3.zero;
        this.fromCameraRotation				= Quaternion.identity;
        this.toCameraRotation				= Quaternion.identity;
        
        this.fromTargetPosition				= Vector3.zero;
        this.toTargetPosition				= Vector3.zero;
        this.fromTargetRotation				= Quaternion.identity;
        this.toTargetRotation				= Quaternion.identity;

        this.fromFieldOfView				= 0.0f;
        this.toFieldOfView					= 0.0f;
        this.fromOrthoSize					= 0.0f;
        this.toOrthoSize					= 0.0f;
        this.fromShadowDistance				= 0.0f;
        this.toShadowDistance				= 0.0f;
        this.fromEyeDistance				= 0.0f;
        this.toEyeDistance					= 0.0f;
        this.fromFocalPointDistance			= 0.0f;
        this.toFocalPointDistance			= 0.0f;

        this.speed							= 0.0f;
        this.interpolation					= FlyingInterpolation.Linear;
        this.method							= FlyingMethod.LookAtTarget;

        this.reversed						= false;

        this.fromNearClipPlane				= 0.0f;
        this.fromFarClipPlane				= 0.0f;
        this.toNearClipPlane				= 0.0f;
        this.toFarClipPlane					= 0.0f;
        this.fromFog						= false;
        this.fromFogColor					= Color.clear;
        this.fromFogDensity					= 0.0f;
        this.fromLinearFogStart				= 0.0f;
        this.fromLinearFogEnd				= 0.0f;
        this.toFog							= false;
        this.toFogColor						= Color.clear;
        this.toFogDensity					= 0.0f;
        this.toLinearFogStart				= 0.0f;
        this.toLinearFogEnd					= 0.0f;
        this.fromDirectionUp				= Vector3.up;
        this.toDirectionUp					= Vector3.up;

        this.fromProjectionMatrix			= Matrix4x4.identity;
        this.toProjectionMatrix				= Matrix4x4.identity;
        this.fromCameraAngleOffsetDesiredEuler= Vector3.zero;
        this.toCameraAngleOffsetDesiredEuler= Vector3.zero;
    }

    /// <summary>
    /// This is also true when both references are null, as they are right after Reset.
    /// </summary>
    public virtual bool AreCamerasIdentical()
    {
        return this.fromCamera == this.toCamera;
    }

    /// <summary>
    /// GetTargetCamera returns one of the two endpoint references, so one of the two branches
    /// normally matches. If fromCamera and toCamera are the same object, the first branch always
    /// wins, and the from fields are returned even when reversed is false.
    /// </summary>
    public virtual Vector3 GetTargetCameraPosition()
    {
        if(GetTargetCamera() == this.fromCamera)
        {
            return this.fromCameraPosition;
        }
        else if(GetTargetCamera() == this.toCamera)
        {
            return this.toCameraPosition;
        }
        return Vector3.zero;
    }

    public virtual Quaternion GetTargetCameraRotation()
    {
        if(GetTargetCamera() == this.fromCamera)
        {
            return this.fromCameraRotation;
        }
        else if(GetTargetCamera() == this.toCamera)
        {
            return this.toCameraRotation;
        }
        return Quaternion.identity;
    }

    /// <summary>
    /// Like the getters, these setters write to the from fields whenever both endpoints are the
    /// same camera, whatever the value of reversed.
    /// </summary>
    public virtual void SetTargetCameraPosition(Vector3 position)
    {
        if(GetTargetCamera() == this.fromCamera)
        {
            this.fromCameraPosition = position;
        }
        else if(GetTargetCamera() == this.toCamera)
        {
            this.toCameraPosition = position;
        }
    }

    public virtual void SetTargetCameraTargetPosition(Vector3 position)
    {
        if(GetTargetCamera() == this.fromCamera)
        {
            this.fromTargetPosition = position;
        }
        else if(GetTargetCamera() == this.toCamera)
        {
            this.toTargetPosition = position;
        }
    }

    public virtual void SetTargetCameraRotation(Quaternion rotation)
    {
        if(GetTargetCamera() == this.fromCamera)
        {
            this.fromCameraRotation = rotation;
        }
        else if(GetTargetCamera() == this.toCamera)
        {
            this.toCameraRotation = rotation;
        }
    }

    /// <summary>
    /// For example, with reversed false this returns toCamera, and GetTargetCameraPosition then
    /// yields toCameraPosition.
    /// </summary>
    public virtual kCameraControl GetTargetCamera()
    {
        return this.reversed ? this.fromCamera : this.toCamera;
    }

    /// <summary>
    /// Plain accessors for the private desired-euler offsets; being virtual, they can be overridden
    /// by a subclass.
    /// </summary>
    public virtual Vector3 GetFromCameraAngleOffsetDesiredEuler() { return this.fromCameraAngleOffsetDesiredEuler; }
    public virtual void SetFromCameraAngleOffsetDesiredEuler(Vector3 _value) { this.fromCameraAngleOffsetDesiredEuler = _value; }

    public virtual Vector3 GetToCameraAngleOffsetDesiredEuler() { return this.toCameraAngleOffsetDesiredEuler; }
    public virtual void SetToCameraAngleOffsetDesiredEuler(Vector3 _value) { this.toCameraAngleOffsetDesiredEuler = _value; }
}


/// <summary>
/// Holds the state for fading from one camera controller to another; it carries no pose or lens
/// data, only the fade color, texture, speed and current alpha.
/// </summary>
[System.Serializable]
public class FadingStruct
{
    public kCameraControl	fromCamera;
    public kCameraControl	toCamera;

    public int				fromCameraIndex;
    public int				toCameraIndex;

    public Color			color							= Color.black;
    public FadingMethod		method;
    public float			speed;

    public Texture2D		texture;
    public float			alpha;

    /// <summary>
    /// SetClearAlpha(false) is called on each camera before the references are set to null, because
    /// afterwards they could no longer be reached. A camera that tests false, such as a null
    /// reference, is skipped.
    /// </summary>
    public virtual void Reset()
    {
        if(this.fromCamera)
        {
            this.fromCamera.SetClearAlpha(false);
        }
        if(this.toCamera)
        {
            this.toCamera.SetClearAlpha(false);
        }
        this.fromCamera						= null;
        this.toCamera						= null;

        this.fromCameraIndex				= -1;
        this.toCameraIndex					= -1;

        this.color							= Color.black;
        // After Reset the fade method is None and the color is black again, matching the field
        // initializer.
        this.method							= FadingMethod.None;
        this.speed							= 0.0f;

        this.texture						= null;
        this.alpha							= 0.0f;
    }

    /// <summary>
    /// Like the flying version, this also returns true when both references are null after Reset.
    /// </summary>
    public virtual bool AreCamerasIdentical()
    {
        return this.fromCamera == this.toCamera;
    }
}
