/*
 * Shows one menu tile. It works in edit mode as well as play mode. It picks an image for its image
 * plane from the assigned element, the project data, a synthetic category, the plane's current
 * texture or a missing-image fallback, and picks again whenever element or data changes between
 * frames. A pooled 2D or 3D title label is handed in through the AssignText overloads, reparented
 * beside this object and filled with the localized title. 3D labels queued through UpdateText3D
 * are rescaled in Update to fit the text3DBound collider, and the queue is kept until one whole
 * pass fits. Rail and curve positions are delegated to an optional Menu3DImageBasePosition, whose
 * indices are cached here.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
[ExecuteInEditMode]
public class Menu3DImageBase : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public Menu3DElement element;

	public RenderPlayerMenuData data;

	public Renderer borderPlane;
	public Renderer imagePlane;
	public Collider hitPlane;

	public kText3D text3D;
	public Collider text3DBound;

	public bool createTextureInstance = false;

	public Menu3DImageBasePosition imageBasePosition;

	public bool hidden;

	/// <summary>
	/// Receives the text of the last label that went through the fit step in UpdateText3D(kText3D,
	/// Collider).
	/// </summary>
	protected string lastText = "";

	/// <summary>
	/// -1 means unknown; while it is -1, GetRailSegmentIndex falls back to imageBasePosition.
	/// </summary>
	public float railSegmentIndex = -1;
	public float curveSegmentIndex = -1;

	public Menu3DManager manager;

	/// <summary>
	/// Compared with element on each Update; any difference reloads the image through UpdateScene,
	/// in the editor as well as at runtime.
	/// </summary>
	[HideInInspector]
	public Menu3DElement lastElement;
	[HideInInspector]
	public RenderPlayerMenuData lastMenuData;

	protected bool lastHidden;

	protected Menu3DRow row;

	protected kCameraControl activeCamera;
	protected Menu3DCamera activeMenu3DCamera;
	protected Menu3DCamera menu3DCamera;

	protected RenderPlayerMenuProjectData projectData;

	/// <summary>
	/// Filled in Start only in play mode, so in the editor Show and Hide switch no renderers.
	/// </summary>
	protected Renderer[] allRenderers = new Renderer[0];

    /// <summary>
    /// An earlier label is hidden only if it still shares this object's parent; a label that has
    /// since been moved elsewhere is left alone. The layer and the kGlobals.texts activation are
    /// reapplied only when the layer differs.
    /// </summary>
    public virtual void AssignText(kText3D _text3D, Transform _transform)
    {
		if (addedText3D != null && addedText3D.transform.parent == transform.parent)
		{
			addedText3D.visible = false;
		}
		if (_text3D.gameObject.layer != gameObject.layer)
		{
			_text3D.gameObject.layer = gameObject.layer;
			_text3D.SetActive(kGlobals.texts);
		}
		_text3D.visible = true;
		addedText3D = _text3D;
		// The local rotation is saved before SetParent and reapplied afterwards, so the reparented
		// transform keeps its angles while its position and scale are reset.
		originalEulerAngles = _transform.localEulerAngles;
		_transform.SetParent(transform.parent);
		_transform.localPosition = Vector3.zero;
		_transform.localEulerAngles = originalEulerAngles;
		_transform.localScale = Vector3.one;
		addedText3D.transform.localPosition = new Vector3(0, -1.26f, -0.1f);
		addedText3D.transform.localEulerAngles = Vector3.zero;
		addedText3D.transform.localScale = Vector3.one;
		// Project data is looked up once on data's GameObject and cached; without it the label is
		// cleared instead of titled.
		if (menuProjectData == null && data != null)
		{
			menuProjectData = data.gameObject.GetComponent<RenderPlayerMenuProjectData>();
		}
		if (menuProjectData != null)
		{
			SetupText3D();
		}
		else
		{
			addedText3D.SetText("");
		}
	}
	/// <summary>
	/// Label received through AssignText; separate from the serialized text3D field.
	/// </summary>
	kText3D addedText3D;

	Vector3 originalEulerAngles;

    /// <summary>
    /// Writes the title for the current k.data language; if the label, the project data or k.data
    /// is missing, the old text stays.
    /// </summary>
    public virtual void SetupText3D()
    {
		if (addedText3D != null && menuProjectData != null && k.data != null)
		{
			addedText3D.SetText(menuProjectData.GetTitle(k.data.languageId).GetText());
		}
	}

	kText2D text2D;

	public virtual void AssignText(kText2D _text2D, Transform _transform)
	{
		if (text2D != null && text2D.transform.parent == transform.parent)
		{
			text2D.visible = false;
		}
		if (_text2D.gameObject.layer != gameObject.layer)
		{
			_text2D.gameObject.layer = gameObject.layer;
			_text2D.SetActive(kGlobals.texts);
		}
		_text2D.visible = true;
		text2D = _text2D;
		originalEulerAngles = _transform.localEulerAngles;
		_transform.SetParent(transform.parent);
		_transform.localPosition = Vector3.zero;
		_transform.localEulerAngles = originalEulerAngles;
		_transform.localScale = Vector3.one;
		text2D.transform.localPosition = new Vector3(0, -1.3f, 0);
		text2D.transform.localEulerAngles = Vector3.zero;
		text2D.transform.localScale = Vector3.one;
		if (menuProjectData == null && data != null)
		{
			menuProjectData = data.gameObject.GetComponent<RenderPlayerMenuProjectData>();
		}
		if (menuProjectData != null)
		{
			SetupText2D();
		}
		else
		{
			text2D.SetText("");
		}
	}

	public virtual void SetupText2D()
	{
		if (text2D != null && menuProjectData != null && k.data != null)
		{
			text2D.SetText(menuProjectData.GetTitle(k.data.languageId).GetText());
		}
	}

	Menu3DTextPoolManager menu3DTextPoolManager;

	RenderPlayerMenuProjectData menuProjectData;

	bool gotText;

	/// <summary>
	/// Needs row to be set when the pool manager is not cached yet. The pool is asked only while
	/// gotText is false, so once a request succeeds no more are made until RemoveText2D.
	/// </summary>
	public virtual void AddText2D()
	{
		if (menu3DTextPoolManager == null)
		{
			menu3DTextPoolManager = row.manager.GetMenu3DTextPoolManager();
		}
		if (menu3DTextPoolManager != null)
		{
			if (gotText == false)
			{
				gotText = menu3DTextPoolManager.AssignText(this);
			}
		}
	}

	public virtual bool HasText()
	{
		return gotText;
	}

	/// <summary>
	/// Only resets the flag; the label itself is not hidden or detached.
	/// </summary>
	public virtual void RemoveText2D()
	{
		gotText = false;
	}

	public virtual void SetManager(Menu3DManager _manager)
	{
		manager = _manager;
		if (imageBasePosition)
			imageBasePosition.SetManager(manager);
	}

	public virtual void SetRow(Menu3DRow _row)
	{
		row = _row;
		if (row && row.wall)
		{
			menu3DCamera = row.wall.menu3DCamera;
		}
		if (imageBasePosition)
			imageBasePosition.SetRow(_row);
	}

	/// <summary>
	/// Editor only: caches the segment indices and, if the project has no image yet, stores the
	/// texture already on the image plane's shared material into the data.
	/// </summary>
	public virtual void Awake()
	{
		if (!Application.isPlaying)
		{
			railSegmentIndex = GetRailSegmentIndex();
			curveSegmentIndex = GetCurveSegmentIndex();
			projectData = data as RenderPlayerMenuProjectData;
			if (imagePlane && imagePlane.sharedMaterial && projectData && !projectData.image)
			{
				projectData.image = imagePlane.sharedMaterial.mainTexture as Texture2D;
			}
		}
	}

	public virtual void Start()
	{
		if (Application.isPlaying)
		{
			// At runtime the bound collider stays disabled except briefly inside the fit step.
			if (text3DBound)
				text3DBound.enabled = false;
			allRenderers = GetRendererChildren(gameObject);
		}
		if (row && row.wall)
		{
			menu3DCamera = row.wall.menu3DCamera;
		}
	}

	/// <summary>
	/// Includes inactive children and this object's own renderers, in GetComponentsInChildren
	/// order.
	/// </summary>
	public virtual Renderer[] GetRendererChildren(GameObject go)
	{
		Renderer[] renderers = new Renderer[0];
		Component[] components = go.GetComponentsInChildren(typeof(Renderer), true);
		foreach (Component component in components)
		{
			renderers = renderers.Concat(new Renderer[]{ component as Renderer }).ToArray();
		}
		return renderers;
	}

	/// <summary>
	/// Both change checks can fire in the same frame, which runs UpdateScene twice. Queued label
	/// fitting runs every frame, so a failed fit is retried.
	/// </summary>
	public virtual void Update()
	{
		if (lastElement != element)
		{
			UpdateScene();
			lastElement = element;
		}
		if (lastMenuData != data)
		{
			UpdateScene();
			lastMenuData = data;
		}

		if (updateText3D == true)
		{
			UpdateText3D();
			updateText3D = false;
		}

		LateUpdateText3D();
	}

	/// <summary>
	/// When set, queues text3D for fitting on the next Update and is then cleared.
	/// </summary>
	public bool updateText3D;

	/// <summary>
	/// Pending labels; duplicates are allowed, and the whole queue stays until one pass succeeds.
	/// </summary>
	kText3D[] lateText3Ds = new kText3D[0];

	public virtual void UpdateText3D()
	{
		lateText3Ds = lateText3Ds.Concat(new kText3D[]{text3D}).ToArray();
	}

	public virtual void UpdateText3D(kText3D text3D)
	{
		lateText3Ds = lateText3Ds.Concat(new kText3D[]{text3D}).ToArray();
	}

	public virtual void UpdateText3D(kText3D[] text3Ds)
	{
		lateText3Ds = lateText3Ds.Concat(text3Ds).ToArray();
	}

	/// <summary>
	/// The queue is emptied only when every active label fitted. After one failure all labels are
	/// fitted again next frame, and those that already fit scale by a factor near 1.
	/// </summary>
	public virtual void LateUpdateText3D()
	{
		if (lateText3Ds.Length > 0)
		{
			if (DoUpdateText3D(lateText3Ds))
			{
				lateText3Ds = new kText3D[0];
			}
		}
	}

	/// <summary>
	/// Inactive labels are skipped and do not count as failures.
	/// </summary>
	public virtual bool DoUpdateText3D(kText3D[] text3Ds)
	{
		int n = 0;
		bool success = true;
		for (n = 0; n < text3Ds.Length; n++)
		{
			if (text3Ds[n].gameObject.activeSelf)
			{
				if (UpdateText3D(text3Ds[n], text3DBound) == false)
				{
					success = false;
					Debug.Log(gameObject.name + " - success = false; " + text3Ds[n].name);
				}
			}
		}
		return success;
	}

	/// <summary>
	/// The bound collider is moved onto the label and enabled so that its bounds are valid. Then
	/// the smallest per-axis ratio of bound size to label size is taken. Example: a 4×1×1 bound and
	/// an 8×1×0.5 label give 0.5, 1 and 2, so the label scales by 0.5 and fits on every axis. A
	/// ratio that is NaN, zero or infinite leaves the scale alone and returns false.
	/// </summary>
	public virtual bool UpdateText3D(kText3D text3D, Collider text3DBound)
	{
		bool success = false;

		if (text3D && text3D.GetComponent<Renderer>() && text3DBound)
		{
			text3DBound.transform.position = text3D.transform.position;
			text3DBound.transform.rotation = text3D.transform.rotation;
			text3DBound.enabled = true;

			float xRs = text3DBound.bounds.size.x / text3D.GetComponent<Renderer>().bounds.size.x;
			float yRs = text3DBound.bounds.size.y / text3D.GetComponent<Renderer>().bounds.size.y;
			float zRs = text3DBound.bounds.size.z / text3D.GetComponent<Renderer>().bounds.size.z;

			float value = Mathf.Min(new float[]{xRs, yRs, zRs});

			if (!float.IsNaN(value) && value > 0 && value != Mathf.Infinity)
			{
				text3D.transform.localScale = text3D.transform.localScale * value;
				success = true;
			}

			// Restored to disabled, matching Start.
			text3DBound.enabled = false;

			lastText = text3D.GetText();
		}

		return success;
	}

	/// <summary>
	/// Fitting is deferred to the next Update through the queue.
	/// </summary>
	public virtual void SetText(string text)
	{
		text3D.SetText(text);
		UpdateText3D();
	}

	/// <summary>
	/// Switches the renderers gathered in Start, the hit collider and the label; the hidden field
	/// is not changed.
	/// </summary>
	public virtual void Show()
	{
		SetRendererEnabled(allRenderers, true);
		if (hitPlane)
		{
			hitPlane.enabled = true;
		}
		if (text3D)
		{
			text3D.visible = true;
		}
	}

	public virtual void Hide()
	{
		SetRendererEnabled(allRenderers, false);
		if (hitPlane)
		{
			hitPlane.enabled = false;
		}
		if (text3D)
		{
			text3D.visible = false;
		}
	}

	public virtual void SetEnabled(bool _enabled)
	{
		enabled = _enabled;
	}

	public virtual void SetRendererEnabled(Renderer[] renderers, bool _enabled)
	{
		int n = 0;
		for (n = 0; n < renderers.Length; n++)
		{
			renderers[n].enabled = _enabled;
		}
	}

    public virtual void UpdateScene()
	{
		UpdateImagePlane();
	}

	/// <summary>
	/// Order of choice: element image, project image, the manager's image for the synthetic
	/// category's type, the texture already on the plane, then the manager's missing image. Play
	/// mode reads the renderer's own material and the editor reads the shared material, so
	/// edit-mode changes write into the material asset.
	/// </summary>
	public virtual void UpdateImagePlane()
	{
		if (!manager)
		{
			// Falls back to any Menu3DManager in the scene when none was assigned.
			manager = FindObjectOfType<Menu3DManager>();
		}
		if (element || data)
		{
			if (imagePlane)
			{
				Texture2D image = null;
				Texture2D currentImage = null;
				if (Application.isPlaying)
				{
					if(imagePlane.GetComponent<Renderer>().material)
					{
						currentImage = imagePlane.GetComponent<Renderer>().material.mainTexture as Texture2D;
					}
				}
				else
				{
					if(imagePlane.GetComponent<Renderer>().sharedMaterial)
					{
						currentImage = imagePlane.GetComponent<Renderer>().sharedMaterial.mainTexture as Texture2D;
					}
				}

				RenderPlayerMenuProjectData projectData = null;
				RenderPlayerMenuSyntheticCategoryData syntheticCategoryData = null;

				if (data)
				{
					projectData = data as RenderPlayerMenuProjectData;
					syntheticCategoryData = data as RenderPlayerMenuSyntheticCategoryData;
				}

				if (element && element.image)
				{
					image = element.image;
				}
				else if (projectData && projectData.image)
				{
					image = projectData.image;
				}
				else if (syntheticCategoryData && manager)
				{
					image = manager.GetCategoryData(syntheticCategoryData.type).image;
				}
				else if (currentImage)
				{
					image = currentImage;
				}
				else if (manager.data.settings.missingImage)
				{
					image = manager.data.settings.missingImage;
				}

				// Replaces the material with a fresh one built only from the shared shader, so the
				// other shared material properties are not carried over.
				if (createTextureInstance)
				{
					imagePlane.GetComponent<Renderer>().material = new Material(imagePlane.GetComponent<Renderer>().sharedMaterial.shader);
				}

				SetTexture(image);
			}
		}
	}

	/// <summary>
	/// In play mode, reading material gives this renderer its own material copy.
	/// </summary>
	public virtual Texture2D GetTexture()
	{
		if (imagePlane)
		{
			if (Application.isPlaying)
			{
				return imagePlane.GetComponent<Renderer>().material.mainTexture as Texture2D;
			}
			else
			{
				return imagePlane.GetComponent<Renderer>().sharedMaterial.mainTexture as Texture2D;
			}
		}
		return null;
	}

	public virtual void SetTexture(Texture2D image)
	{
		if (imagePlane)
		{
			if (Application.isPlaying)
			{
				imagePlane.GetComponent<Renderer>().material.mainTexture = image;
			}
			else
			{
				imagePlane.GetComponent<Renderer>().sharedMaterial.mainTexture = image;
			}
		}
	}

	public virtual float GetRailSegmentIndex()
	{
		if (railSegmentIndex != -1)
		{
			return railSegmentIndex;
		}
		else if (imageBasePosition)
		{
			return imageBasePosition.GetRailSegmentIndex();
		}
		return -1;
	}

	public virtual float GetCurveSegmentIndex()
	{
		if (curveSegmentIndex != -1)
		{
			return curveSegmentIndex;
		}
		else if (imageBasePosition)
		{
			return imageBasePosition.GetCurveSegmentIndex();
		}
		return -1;
	}

	/// <summary>
	/// Forwards to the position component only; the cached curveSegmentIndex here is not updated.
	/// </summary>
	public virtual void SetCurveSegmentIndex(float _curveSegmentIndex)
	{
		if (imageBasePosition)
		{
			imageBasePosition.SetCurveSegmentIndex(_curveSegmentIndex);
		}
	}

	public virtual void SetCurveSegmentIndex(float _curveSegmentIndex, float _transitionTime)
	{
		if (imageBasePosition)
		{
			imageBasePosition.SetCurveSegmentIndex(_curveSegmentIndex, _transitionTime);
		}
	}

	/// <summary>
	/// Takes over the component's current indices, so the argument must not be null.
	/// </summary>
	public virtual void SetImageBasePosition(Menu3DImageBasePosition _imageBasePosition)
	{
		imageBasePosition = _imageBasePosition;
		railSegmentIndex = imageBasePosition.GetRailSegmentIndex();
		curveSegmentIndex = imageBasePosition.GetCurveSegmentIndex();
	}

	public virtual void AttachFilterDisplay()
	{

	}

	public virtual void DeatchFilterDisplay()
	{

	}
}
