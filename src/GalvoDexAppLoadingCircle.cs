using UnityEngine;
using UnityEngine.UI;
[System.Serializable]
public class GalvoDexAppLoadingCircle : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;
    public float speed = 200f;
    RectTransform thisRect;

    // Start is called before the first frame update
    public virtual void Start()
    {
        // Requires a RectTransform on the same object; without one, Update throws every frame.
        thisRect = this.GetComponent<RectTransform>();    
    }

    // Update is called once per frame
    public virtual void Update()
    {
        // Multiplying by deltaTime makes speed mean degrees per second, so 200 gives about 200
        // degrees each second at any frame rate; positive values turn it counter-clockwise about
        // Z.
        thisRect.Rotate(0f, 0f, speed * Time.deltaTime);
    }

   
}
