using System.Linq;
using UnityEngine;

/// <summary>
/// Shows the object groups (GroupRenderSwitcherData components below this object) that belong to
/// the cameras being rendered and hides the rest. A group belongs to a camera when the camera is in
/// its cameras list; AnimationGroupRenderChange passes the names of the cameras of the current
/// phase.
/// </summary>
[System.Serializable]
[ExecuteInEditMode]
public class GroupRenderSwitcher : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public GroupRenderSwitcherData[] groups = new GroupRenderSwitcherData[0];

	public virtual void Awake()
	{
		if (groups.Length == 0)
		{
			groups = GetComponentsInChildren<GroupRenderSwitcherData>(true);
		}
	}

	/// <summary>
	/// Marks each group visible when one of its cameras is named in cameraNames. With
	/// switchObjects the renderers of the groups' objects follow (an object in a visible and a
	/// hidden group stays visible); with switchTexts the groups' text objects are activated or
	/// deactivated.
	/// </summary>
	public virtual void SwitchRenderer(string[] cameraNames, bool switchObjects, bool switchTexts)
	{
		foreach (GroupRenderSwitcherData group in groups)
		{
			group.objectGroupVisible = false;
			foreach (Camera groupCamera in group.cameras)
			{
				if (groupCamera && cameraNames.Contains(groupCamera.name))
				{
					group.objectGroupVisible = true;
				}
			}
		}

		// hidden groups first, so that a shared object ends up visible
		foreach (bool visiblePass in new bool[] { false, true })
		{
			foreach (GroupRenderSwitcherData group in groups)
			{
				if (group.objectGroupVisible != visiblePass)
				{
					continue;
				}
				if (switchObjects)
				{
					foreach (GameObject groupObject in group.objects)
					{
						if (groupObject)
						{
							foreach (Renderer groupRenderer in groupObject.GetComponentsInChildren<Renderer>(true))
							{
								groupRenderer.enabled = visiblePass;
							}
						}
					}
				}
				if (switchTexts)
				{
					foreach (GameObject text in group.texts)
					{
						if (text)
						{
							text.SetActive(visiblePass);
						}
					}
				}
			}
		}
	}
}
