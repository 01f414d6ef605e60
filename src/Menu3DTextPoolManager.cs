/*
 * Keeps a fixed pool of 2D labels, with optional 3D twins, and hands them out round robin to image
 * previews. In play mode Awake puts each 2D label and its same-index 3D label under a new pivot,
 * then clones a background under that pivot, so text2Ds, text3Ds, textPivots and textBackgrounds
 * line up by index. Each frame Update moves the pivots when the filter display changes, fades 3D
 * text and backgrounds, and shortens labels that are too wide. It also keeps a visibility object
 * attached to the current camera. In edit mode the addText2D and addText3D inspector flags work as
 * one-shot buttons that grow the pool.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[System.Serializable]
[ExecuteInEditMode]
public class Menu3DTextPoolManager : MonoBehaviour
{
	[UnityEngine.HideInInspector]
	public string additionalProperties;

	public kText2D[] text2Ds = new kText2D[0];
	public kText3D[] text3Ds = new kText3D[0];

	public Menu3DImageBase[] menu3DImageBases = new Menu3DImageBase[0];

	public Renderer[] textBackgrounds = new Renderer[0];
	public Transform[] textPivots = new Transform[0];

	public bool addText2D;
	public bool addText3D;

	public Menu3DImage menu3DImage;
	public Menu3DFilterDisplayManager menu3DFilterDisplayManager;

	public kText2D text2D;
	public kText3D text3D;

	/// <summary>
	/// Width limit before scaling by kGlobals.skinSize; a label wider than the product loses one
	/// word per frame in UpdateSize.
	/// </summary>
	public float maxTextWidth = 210f;

	/// <summary>
	/// Next pool slot AssignText hands out; it wraps to 0 after the last 2D label, so with three
	/// labels the slots go 0, 1, 2, 0.
	/// </summary>
	public int assingIndex = 0;

	/// <summary>
	/// Appended by TrimText and stripped again before the next trim, so repeated trims never stack
	/// ellipses.
	/// </summary>
	private string dotDotDot = "…";

	public Renderer textBackgroundPrototype;

	public kCameraControl currentCamera;
	public kCameraControl lastCamera;
	public Transform visibilityObject;
	private Vector3 visibilityObjectBasePosition;
	private Vector3 visibilityObjectClosePosition;
	private Vector3 visibilityObjectPosition;

	private Menu3DImagePreview menu3DImagePreview;

	private bool hasFilterOn = false;

	private Color tempColor;
	private Rect textRect;

	/// <summary>
	/// Scratch state for TrimText: chunk indices of the first word holding "(" and of the last
	/// later word holding ")", or -1 when not found.
	/// </summary>
	private int bracketStartIndex;
	private int bracketEndIndex;
	private string bracketString = "";

	/// <summary>
	/// Set by OnReady; until then AssignText refuses every request.
	/// </summary>
	private bool ready;

	/// <summary>
	/// Pivots must exist before backgrounds, because each background is parented to its label's
	/// parent, which by then is that label's pivot. kGlobals.texts starts false here, which fades
	/// 3D text out in UpdateAlpha and blocks AssignText until it is set again.
	/// </summary>
	public virtual void Awake()
	{
		if (Application.isPlaying == true)
		{
			kGlobals.texts = false;
			CreateTextPivots();
			CreateTextBackgrounds();
			k.events.AddToReceivers(this.gameObject, MessageSendingMethod.Send, false);
		}
	}

	private string[] textChunks;
	public virtual void Start()
	{
		if (Application.isPlaying == true)
		{
			// Sized to the 2D pool so that slot i records which image base currently owns label i;
			// DoesImageBaseHasText searches it.
			menu3DImageBases = new Menu3DImageBase[text2Ds.Length];
		}
	}

	/// <summary>
	/// A label with no 3D counterpart lets its background follow the 2D text's alpha. A label with
	/// one fades the 3D text toward full or zero alpha depending on kGlobals.texts. It also makes
	/// the 2D copy fully transparent so only the 3D text shows, and lets the background follow the
	/// 3D alpha while visible.
	/// </summary>
	public virtual void UpdateAlpha()
	{
		int i = 0;
		for (i = 0; i < text2Ds.Length; i++)
		{
			if (i < textBackgrounds.Length && textBackgrounds[i] != null)
			{
				if (text2Ds[i] != null && i >= text3Ds.Length)
				{
					tempColor = textBackgrounds[i].material.color;
					tempColor.a = text2Ds[i].visible == true ? text2Ds[i].GetCurrentTextColor().a : 0f;
					textBackgrounds[i].material.color = tempColor;
				}
				else if (text3Ds[i] != null)
				{
					tempColor = text3Ds[i].textColor;
					// Eases rather than stepping: at 60 fps the factor is about 0.17, so each
					// frame closes about a sixth of the remaining gap.
					tempColor.a = Mathf.Lerp(text3Ds[i].textColor.a, (kGlobals.texts == true) ? 1f : 0f, Time.deltaTime * 10f);
					text3Ds[i].textColor = tempColor;
					tempColor = text2Ds[i].textColor;
					tempColor.a = 0f;
					text2Ds[i].textColor = tempColor;
					tempColor = textBackgrounds[i].material.color;
					tempColor.a = text3Ds[i].visible == true ? text3Ds[i].textColor.a : 0f;
					textBackgrounds[i].material.color = tempColor;
				}
			}
		}
	}

	/// <summary>
	/// Runs every frame, so a label that is too wide loses one more word per frame until its
	/// measured width fits. Right-to-left languages are hidden instead of trimmed. The same-index
	/// 3D label is trimmed along with it.
	/// </summary>
	public virtual void UpdateSize()
	{
		int i = 0;
		for (i = 0; i < text2Ds.Length; i++)
		{
			textRect = text2Ds[i].GetScreenRect();
			if (textRect.width > maxTextWidth * kGlobals.skinSize)
			{
				if (k.data.IsRightToLeft() == true)
				{
					text2Ds[i].visible = false;
				}
				else
				{
					text2Ds[i].SetText(TrimText(text2Ds[i].GetText()));
					text2Ds[i].visible = true;
					if (i < text3Ds.Length)
					{
						text3Ds[i].SetText(TrimText(text3Ds[i].GetText()));
						text3Ds[i].visible = true;
					}
				}
			}
			else
			{
				// A label that fits is shown again, which also undoes an earlier right-to-left
				// hide.
				text2Ds[i].visible = true;
			}
		}
	}

	/// <summary>
	/// Drops the last space-separated word and appends the ellipsis. For "Big Red House" the chunks
	/// are Big, Red and House; the join loop stops before House and gives "Big Red…". A second call
	/// strips the ellipsis first and gives "Big…". A single word returns just the ellipsis.
	/// </summary>
	public virtual string TrimText(string _text)
	{
		int i = 0;

		_text = _text.Replace(dotDotDot, "");

		textChunks = _text.Split(" "[0]);
		_text = "";

		bracketStartIndex = -1;
		bracketEndIndex = -1;

		for (i = 0; i < textChunks.Length; i++)
		{
			if (bracketStartIndex == -1)
			{
				if (textChunks[i].IndexOf("(") > -1)
				{
					bracketStartIndex = i;
				}
			}
			else if (textChunks[i].IndexOf(")") > -1)
			{
				bracketEndIndex = i;
			}
		}
		// Merges the bracketed run into its last chunk and empties the earlier ones, so a
		// parenthesised group is kept or dropped as one unit and never split.
		if (bracketStartIndex > -1 && bracketEndIndex > -1)
		{
			bracketString = "";
			for (i = bracketStartIndex; i <= bracketEndIndex; i++)
			{
				bracketString += textChunks[i];
				if (i <= bracketEndIndex - 1)
				{
					textChunks[i] = "";
				}
				else
				{
					textChunks[i] = bracketString;
				}
			}
		}
		for (i = 0; i < textChunks.Length - 1; i++) // -1 because of the dotDotDot thing
		{
			_text += textChunks[i];
			// Adds no space after an emptied bracket chunk, and none after index Length-2, the
			// last chunk joined.
			if (i < textChunks.Length - 2 && textChunks[i] != "")
			{
				_text += " ";
			}
		}
		_text += dotDotDot;
		return _text;
	}

	/// <summary>
	/// Raises a pivot 2.52 local units while a filter is showing, and otherwise puts it back at its
	/// parent's origin.
	/// </summary>
	public virtual void SetTextPivot(Transform textPivot, bool _filterOn)
	{
		if (_filterOn == true)
		{
			textPivot.localPosition = new Vector3(0f, 2.52f, 0f);
		}
		else
		{
			textPivot.localPosition = new Vector3(0f, 0f, 0f);
		}
	}

	public virtual void SetTextPivot(bool _filterOn)
	{
		int i = 0;
		for (i = 0; i < textPivots.Length; i++)
		{
			SetTextPivot(textPivots[i], _filterOn);
		}
	}

	public virtual void Update()
	{
		if (Application.isPlaying == true)
		{
			// Reapplies pivot heights only when the filter state flips, not every frame.
			if (menu3DFilterDisplayManager != null && hasFilterOn != menu3DFilterDisplayManager.HasFilterOn())
			{
				hasFilterOn = menu3DFilterDisplayManager.HasFilterOn();
				SetTextPivot(hasFilterOn);
			}
			UpdateAlpha();
			UpdateSize();
			currentCamera = k.cameraManager.GetCurrentCamera();
			if (visibilityObject != null && currentCamera != null && currentCamera.target != null)
			{
				// Reparents only when the camera changes; the local rotation is zeroed so the
				// object points along the camera.
				if (lastCamera != currentCamera)
				{
					visibilityObject.SetParent(currentCamera.transform);
					visibilityObject.localEulerAngles = Vector3.zero;
					lastCamera = currentCamera;
				}

				if (menu3DImage != null)
				{
					// The base point sits 6 below the camera and 6 beyond its target distance, so
					// with the target 10 units away z is 16; the close point is 2 in front. The
					// lerp factor is only 0 or 1, so this picks the close point whenever
					// menu3DImage.smoothTime is positive and the base point otherwise.
					visibilityObjectBasePosition = new Vector3(0f, -6f, Vector3.Distance(currentCamera.transform.position, currentCamera.target.position) + 6f);
					visibilityObjectClosePosition = new Vector3(0f, -6f, 2f);
					visibilityObjectPosition = Vector3.Lerp(visibilityObjectBasePosition, visibilityObjectClosePosition, (menu3DImage.smoothTime > 0f) ? 1f : 0f);
					visibilityObject.localPosition = visibilityObjectPosition;
				}
			}
		}
		else
		{
			// In edit mode each flag adds one item and then clears itself.
			if (addText2D == true)
			{
				AddText2D();
				addText2D = false;
			}
			if (addText3D == true)
			{
				AddText3D();
				addText3D = false;
			}
		}
	}



	/// <summary>
	/// Creates one pivot per 2D label as a sibling of this manager, moves the label and its
	/// same-index 3D label under it, then resets the pivot's local transform. Pivots are appended,
	/// so textPivots[i] matches text2Ds[i] only when the array starts empty.
	/// </summary>
	public virtual void CreateTextPivots()
	{
		int i = 0;
		Transform textPivot = null;
		for (i = 0; i < text2Ds.Length; i++)
		{
			textPivot = new GameObject(text2Ds[i].name + "_pivot").transform;
			textPivot.transform.SetParent(this.transform.parent);
			text2Ds[i].transform.SetParent(textPivot);
			if (i < text3Ds.Length)
			{
				text3Ds[i].transform.SetParent(textPivot);
			}
			textPivot.transform.localPosition = Vector3.zero;
			textPivot.transform.localEulerAngles = Vector3.zero;
			textPivot.transform.localScale = Vector3.one;

			textPivots = textPivots.Concat(new Transform[]{ textPivot }).ToArray();
		}
	}

	/// <summary>
	/// Does nothing without a prototype. Each clone copies the prototype's local position, rotation
	/// and scale under its label's pivot, and clones are appended in label order.
	/// </summary>
	public virtual void CreateTextBackgrounds()
	{
		int i = 0;
		if (textBackgroundPrototype != null)
		{
			Renderer textBackground = null;
			for (i = 0; i < text2Ds.Length; i++)
			{
				textBackground = GameObject.Instantiate(textBackgroundPrototype);
				textBackground.transform.SetParent(text2Ds[i].transform.parent);
				textBackground.transform.localPosition = textBackgroundPrototype.transform.localPosition;
				textBackground.transform.localEulerAngles = textBackgroundPrototype.transform.localEulerAngles;
				textBackground.transform.localScale = textBackgroundPrototype.transform.localScale;
				textBackground.name = text2Ds[i].name + "_bg";
				textBackgrounds = textBackgrounds.Concat(new Renderer[] { textBackground }).ToArray();
			}
		}
	}
	
	public virtual bool DoesImageBaseHasText(Menu3DImageBase menu3DImageBase)
	{
		int i = 0;
		for (i = 0; i < menu3DImageBases.Length; i++)
		{
			if (menu3DImageBase == menu3DImageBases[i])
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Forwards to every slot owner and skips empty slots.
	/// </summary>
	public virtual void SetupText2D()
	{
		int i = 0;
		for (i = 0; i < menu3DImageBases.Length; i++)
		{
			if (menu3DImageBases[i] != null)
			{
				menu3DImageBases[i].SetupText2D();
			}
		}
	}

	public virtual void SetupText3D()
	{
		int i = 0;
		for (i = 0; i < menu3DImageBases.Length; i++)
		{
			if (menu3DImageBases[i] != null)
			{
				menu3DImageBases[i].SetupText3D();
			}
		}
	}
	
	/// <summary>
	/// Gives the next slot to an image base that has a Menu3DImagePreview and holds no slot yet,
	/// once OnReady has run and while kGlobals.texts is true. Otherwise it returns false and leaves
	/// the pool unchanged. The slot's labels and background move to the image base's layer, and the
	/// slot's previous owner is overwritten, so it no longer counts as having text.
	/// </summary>
	public virtual bool AssignText(Menu3DImageBase menu3DImageBase)
	{
		menu3DImagePreview = menu3DImageBase.gameObject.GetComponent<Menu3DImagePreview>();
		if (menu3DImagePreview != null && DoesImageBaseHasText(menu3DImageBase) == false && ready == true && kGlobals.texts == true)
		{
			menu3DImageBase.AssignText(text2Ds[assingIndex], textPivots[assingIndex]);
			if (assingIndex < text3Ds.Length)
			{
				menu3DImageBase.AssignText(text3Ds[assingIndex], textPivots[assingIndex]);
				text3Ds[assingIndex].gameObject.layer = menu3DImageBase.gameObject.layer;
			}
			// A newly assigned pivot takes the current filter height at once instead of waiting
			// for the next flip in Update.
			SetTextPivot(textPivots[assingIndex], menu3DFilterDisplayManager != null && menu3DFilterDisplayManager.HasFilterOn());
			text2Ds[assingIndex].gameObject.layer = menu3DImageBase.gameObject.layer;
			if (assingIndex < textBackgrounds.Length)
			{
				textBackgrounds[assingIndex].gameObject.layer = menu3DImageBase.gameObject.layer;
			}
			menu3DImageBases[assingIndex] = menu3DImageBase;
			assingIndex++;
			if (assingIndex >= text2Ds.Length)
			{
				assingIndex = 0;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Pads to two digits for object names: 7 gives "07", while 12 stays "12".
	/// </summary>
	public virtual string GetIndex(int intIndex)
	{
		string index = "" + intIndex;
		if (intIndex < 10)
		{
			index = "0" + index;
		}
		return index;
	}

	/// <summary>
	/// Clones the last 3D label, so at least one must already exist. The name uses the count before
	/// appending: with four labels the clone is text3d_04.
	/// </summary>
	public virtual void AddText3D()
	{
		text3D = (GameObject.Instantiate(text3Ds[text3Ds.Length - 1].gameObject)).GetComponent<kText3D>();
		text3D.transform.SetParent(this.transform);
		text3D.name = "text3d_" + GetIndex(text3Ds.Length);
		text3Ds = text3Ds.Concat(new kText3D[]{ text3D }).ToArray();
	}

	/// <summary>
	/// Creates a bare 2D label named from the current count, such as text_03 when three already
	/// exist.
	/// </summary>
	public virtual void AddText2D()
	{
		text2D = (new GameObject("text_" + GetIndex(text2Ds.Length))).AddComponent<kText2D>();
		text2D.transform.SetParent(this.transform);
		text2Ds = text2Ds.Concat(new kText2D[]{ text2D }).ToArray();
	}

	public virtual void OnReady()
	{
		ready = true;
	}
}
