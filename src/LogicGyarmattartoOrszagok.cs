/*
 * Lets the user hover and click countries whose colliders are listed in the quiz XML, highlighting
 * them and showing info. LoadXML waits for the base class's current node, then maps each XML child
 * to a collider by its nolang_obj attribute name, building parallel arrays of colliders, renderers
 * and original alphas. Each frame Update raycasts under the mouse to find the hovered entry, opens
 * or switches the info window on click, and updates highlight alphas. Switching to a different
 * entry while the window is open hides the window first and shows the new content once it is
 * disabled.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class LogicGyarmattartoOrszagok : LogicQuiz
{
	public Collider[] clicks = new Collider[0];
	public float lowAlpha = 0.8f;
	public float highAlpha = 1f;
	public WindowInfo windowInfo;
	public XMLDataConverter xmlDataConverter;
	public GameObject colliderParent;

	/// <summary>
	/// The click, renderer and alpha arrays are parallel: one index describes one clickable entry.
	/// </summary>
	protected Component[] allColliders = new Component[0];
	protected Renderer[] clickRenderers = new Renderer[0];
	protected float[] clickRendererAlphas = new float[0];
	/// <summary>
	/// infoId is the entry under the mouse, selectedId the last clicked, and lastInfoId the hover
	/// value already drawn.
	/// </summary>
	protected int infoId = -1;
	protected int lastInfoId = -1;
	protected int selectedId = -1;
	protected bool hideAndShow;
	protected CommonClickHandler commonClickHandler;
	private Color tempColor;

	public override void DoEnterLogic(bool needReset)
	{
		base.DoEnterLogic(needReset);
		StartCoroutine(LoadXML());
	}

	public override void DoExitLogic(bool needReset)
	{
		base.DoExitLogic(needReset);
	}

	public override void DoContinueLogic()
	{
		base.DoContinueLogic();
	}

	public override void DoGetCurrentQuestion()
	{
		base.DoGetCurrentQuestion();
	}

	public override void DoStartCurrentQuestion()
	{
		base.DoStartCurrentQuestion();
	}

	public override void Awake()
	{
		base.Awake();

		commonClickHandler = new CommonClickHandler(10f, 0.025f);

		if (colliderParent)
		{
			// Passing true includes inactive children in the search.
			allColliders = colliderParent.GetComponentsInChildren(typeof(Collider), true);
		}
	}

	public override void Start()
	{
		base.Start();
	}

	public virtual IEnumerator LoadXML()
	{
		int i = 0;

		// Polls every half second until the base quiz logic supplies currentNode.
		while (currentNode == null)
		{
			yield return new WaitForSeconds(0.5f);
			Debug.Log("!currentNode");
		}

		// Restores the previous entries' original alphas before the lists are rebuilt, so a
		// highlight is not saved as an original value.
		for (i = 0; i < clickRenderers.Length; i++)
		{
			if (clickRenderers[i])
			{
				tempColor = clickRenderers[i].material.color;
				tempColor.a = clickRendererAlphas[i];
				clickRenderers[i].material.color = tempColor;
			}
		}

		clicks = new Collider[0];
		clickRenderers = new Renderer[0];
		clickRendererAlphas = new float[0];
		// Children without a matching collider are skipped, so they get no entry in the arrays.
		for (i = 0; i < allNodes.children.Length; i++)
		{
			string nolang_obj = null;
			if (allNodes.children[i].HasAttribute("nolang_obj"))
			{
				nolang_obj = allNodes.children[i].attributes["nolang_obj"];
			}
			Collider coll = GetCollider(nolang_obj);
			if (coll)
			{
				clicks = clicks.Concat(new Collider[] { coll }).ToArray();
				clickRenderers = clickRenderers.Concat(new Renderer[] { coll.gameObject.GetComponent<Renderer>() }).ToArray();
				// The renderer's alpha at load time becomes the value restored when the entry is
				// not highlighted.
				clickRendererAlphas = clickRendererAlphas.Concat(new float[] { coll.gameObject.GetComponent<Renderer>().material.color.a }).ToArray();
			}
		}
	}

	public virtual Collider GetCollider(string objName)
	{
		foreach (Collider coll in allColliders)
		{
			// The first collider with a matching name wins.
			if (coll.name == objName) { return coll; }
		}
		return null;
	}

	public override void Update()
	{
		int i = 0;
		base.Update();

		commonClickHandler.Update();

		kCameraControl cameraControl = k.cameraManager.GetCurrentCamera();
		RaycastHit[] hits = null;
		// Raycasts every frame, not only on clicks, so hovering can highlight.
		hits = Physics.RaycastAll(cameraControl.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), Mathf.Infinity, cameraControl.GetComponent<Camera>().cullingMask);
		float minDistance = Mathf.Infinity;
		int minId = -1;
		for (i = 0; i < hits.Length; i++)
		{
			RaycastHit hit = hits[i];
			if (hit.collider)
			{
				if (hit.distance < minDistance)
				{
					minDistance = hit.distance;
					minId = i;
				}
			}
		}

		if (minId > -1)
		{
			infoId = GetInfoId(hits[minId].collider);
		}
		else
		{
			infoId = -1;
		}

		if (infoId > -1 && commonClickHandler.leftButton.click)
		{
			SwitchContent();
		}

		// Second half of a switch: once the hidden window has become disabled, the pending entry's
		// content is shown.
		if (infoId > -1 && windowInfo && hideAndShow && !windowInfo.enabled)
		{
			SwitchContent();
			hideAndShow = false;
		}

		// A click fixes the selection; otherwise the alphas are redrawn only when the hovered
		// entry changes.
		if (commonClickHandler.leftButton.click && infoId > -1)
		{
			selectedId = infoId;
			UpdateAlpha();
		}

		else if (lastInfoId != infoId)
		{
			UpdateAlpha();
			lastInfoId = infoId;
		}

		commonClickHandler.Reset();
	}

	public virtual void UpdateAlpha()
	{
		int i = 0;
		for (i = 0; i < clickRenderers.Length; i++)
		{
			if (clickRenderers[i])
			{
				tempColor = clickRenderers[i].material.color;
				// A selection outranks hover: with entry 2 selected and 4 hovered, only entry 2
				// gets highAlpha.
				if (selectedId > -1)
                {
					if (i == selectedId) { tempColor.a = highAlpha; }
					else { tempColor.a = clickRendererAlphas[i]; }
				}
				else
				{
					if (i == infoId) { tempColor.a = highAlpha; }
					else { tempColor.a = clickRendererAlphas[i]; }
				}
				clickRenderers[i].material.color = tempColor;
			}
		}
	}

	public virtual void resetSelectedId()
    {
		selectedId = -1;
		UpdateAlpha();
	}

	public virtual void SwitchContent()
	{
		if (xmlDataConverter && windowInfo)
		{
			if (!windowInfo.enabled)
			{
				// Fills the converter with the current XML child and entry index, then builds the
				// content before showing the window.
				xmlDataConverter.xmlChildIndex = xmlChildIndex;
				xmlDataConverter.contentIndex = infoId;
				xmlDataConverter.create = true;
				xmlDataConverter.Update();
				windowInfo.Show();
			}
			else
			{
				// Clicking the entry already shown leaves the window open.
				if (xmlDataConverter.contentIndex != infoId)
				{
					windowInfo.Hide();
					hideAndShow = true;
				}
			}
		}
	}

	/// <summary>
	/// Maps a collider to its index in clicks, or -1 for anything not loaded from the XML.
	/// </summary>
	public virtual int GetInfoId(Collider c)
	{
		int i = 0;
		for (i = 0; i < clicks.Length; i++)
		{
			if (clicks[i] == c)
			{
				return i;
			}
		}
		return -1;
	}

	public override void ResetLogic()
	{
		base.ResetLogic();
	}

	public override void ResetData()
	{
		base.ResetData();
	}

	public override void ResetWindows()
	{
		base.ResetWindows();
	}
}
