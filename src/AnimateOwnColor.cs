/*
 * Each frame, copies four public float channels into the color of an assigned Image and Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimateOwnColor : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;
    public float red;
    public float green;
    public float blue;
    public float alpha;
	public Image image;
	public Text text;
    void Update()
    {
		// Either target may be unassigned; null ones are skipped.
		if (image != null)
		{
			image.color = new Color(this.red, this.green, this.blue, this.alpha);
		}
		if (text != null)
		{
			text.color = new Color(this.red, this.green, this.blue, this.alpha);
		}
	}
}
