/*
 * Describes one UI panel as a serializable record: its GameObject and a tablet variant, animation
 * type and direction, timing, priority, access level and a set of behaviour flags. The constructor
 * fills the core fields from a GameObject and leaves the rest at their declared defaults.
 */
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class _Panel
{
    public string id;
    /// <summary>
    /// Lets Unity load data serialized under the key object into this field.
    /// </summary>
    [FormerlySerializedAs("object")]
    public GameObject _obj;
    public GameObject object_Tablet;
    public AnimType animType = AnimType.None;
    public AnimDirection direction = AnimDirection.None;
    public Vector3 startingPosition;
    public float animationTimeOverride;
    public GalvoDexAppAnimation anim;
    public bool ignorePanelBehaviour;
    public bool hasItsOwnAnim;
    public int priority;
    public bool fastChange;
    public bool overrideDefaultBehaviour;

    public float lastSetPanelSize;
    public float divider = 1f;

    [Space(10)]
    public bool hasInit;
    public bool hasClose;
    public bool hasTransitionFinishedCallback;
    [Space(10)]
    public bool enableInputFields;
    public bool disableInputFields;
    [Space(10)]
    public PanelAccessLevel accessLevel;
    [Space(10)]
    public bool inputFieldClearOnHide;
    public bool scrollResetOnHide;
    [Space(10)]
    public bool setPanel;
    public float buttonSize;
    [Space(10)]
    public bool setLayout;
    [Space(10)]
    public bool init;
    public GameObject callbackObject;


    public _Panel(UnityEngine.GameObject _object, AnimType _animType, AnimDirection _direction, float _animationTimeOverride, bool _ignorePanelBehaviour, bool _hasItsOwnAnim, int _priority)
    {
        // The id is the GameObject's name, so panels built from objects with the same name share
        // an id.
        id = _object.name;
        _obj = _object;
        animType = _animType;
        direction = _direction;
        animationTimeOverride = _animationTimeOverride;
        ignorePanelBehaviour = _ignorePanelBehaviour;
        hasItsOwnAnim = _hasItsOwnAnim;
        priority = _priority;
        // Captures the object's local position as it is at construction; later moves do not update
        // it.
        startingPosition = _object.transform.localPosition;

        divider = 1f;
    }
}
