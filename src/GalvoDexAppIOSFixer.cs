/*
 * Only carries inspector-set values: three boolean flags, plus references to black bars, register
 * controls, logo images and their alternates.
 */
using UnityEngine;

public class GalvoDexAppIOSFixer : MonoBehaviour {

	[HideInInspector]
	public string additionalProperties;
	[Header("Global Settings")]
	public bool disableReviewProblems;
	public bool disableRegister;
	public bool useAlternateLogos;

	[Header("BlackBars")]
	public GameObject blackBarTop;
	public GameObject blackBarBottom;

	[Header("Register GameObjects")]
	public GameObject registerAccountButton;
	public GameObject registerInformationText;

	[Header("galvoDex Logos")]
	public GameObject loginImage;
	public GameObject registerImage;
	public GameObject forgotPasswordImage;

	[Header("Alternate Logos")]
	public GameObject altLogin;
	public GameObject altRegister;
	public GameObject altForgotPassword;

	/// <summary>
	/// Start is empty, so nothing in this class acts on the fields.
	/// </summary>
	private void Start () {

	}
}
