/*
 * Maps each project, by its id, to a link record that groups the project, every image preview
 * showing it and a cached copy of its image. Previews register through
 * AddProjectDataImagePreviewLink. UpdateImagePlane, called with a project or with a preview,
 * copies the project's image into the record and tells each registered preview to redraw.
 * GetPreloadedImage returns that cached image. Records are kept both in a Hashtable keyed by id
 * and in an array that serves as a fallback search.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

[System.Serializable]
public class Menu3DProjectDataImagePreviewLinkManager : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	/// <summary>
	/// Every new record is appended here as well as stored in the table, so
	/// GetProjectDataImagePreviewLinks can find a project by reference when its id has no table
	/// entry.
	/// </summary>
	Menu3DProjectDataImagePreviewLinkStruct[] projectDataImagePreviewLinks = new Menu3DProjectDataImagePreviewLinkStruct[0];
	/// <summary>
	/// A missing key reads as null, which is how every method here tests whether a project is
	/// known.
	/// </summary>
	Hashtable projectDataImagePreviewLinkTable = new Hashtable();

	public virtual void AddProjectDataImagePreviewLink(RenderPlayerMenuProjectData projectData, Menu3DImagePreview thisPreview)
	{
		int i = 0;
		Menu3DProjectDataImagePreviewLinkStruct projectDataImagePreviewLink;
		// projectData must be non-null because its id is read first. The first preview for an id
		// creates a record with a one-element preview array.
		if (projectDataImagePreviewLinkTable[projectData.id] == null)
		{
			projectDataImagePreviewLink = new Menu3DProjectDataImagePreviewLinkStruct(projectData, new Menu3DImagePreview[] { thisPreview });
			projectDataImagePreviewLinkTable[projectData.id] = projectDataImagePreviewLink;
			projectDataImagePreviewLinks = projectDataImagePreviewLinks.Concat(new Menu3DProjectDataImagePreviewLinkStruct[] { projectDataImagePreviewLink }).ToArray();
		}
		else
		{
			projectDataImagePreviewLink = projectDataImagePreviewLinkTable[projectData.id] as Menu3DProjectDataImagePreviewLinkStruct;
			// The record's project reference is replaced with the object passed most recently for
			// this id.
			projectDataImagePreviewLink.projectData = projectData;
			bool found = false;

			// Null slots in the existing array are filled with the new preview, and the array
			// grows by one only when no slot is null.
			for (i = 0; i < projectDataImagePreviewLink.previews.Length; i++)
			{
				if (projectDataImagePreviewLink.previews[i] == null)
				{
					projectDataImagePreviewLink.previews[i] = thisPreview;
					found = true;
				}
			}

			if (!found && projectDataImagePreviewLink.previews != null)
			{
				projectDataImagePreviewLink.previews = projectDataImagePreviewLink.previews.Concat(new Menu3DImagePreview[] { thisPreview }).ToArray();
			}
		}
	}

	/// <summary>
	/// Returns null when neither the table nor the array holds the project. A match found only in
	/// the array is cached in the table.
	/// </summary>
	public virtual Menu3DProjectDataImagePreviewLinkStruct GetProjectDataImagePreviewLinks(RenderPlayerMenuProjectData projectData)
	{
		int i = 0;

		if (projectDataImagePreviewLinkTable[projectData.id] == null)
		{
			for (i = 0; i < projectDataImagePreviewLinks.Length; i++)
			{
				if (projectDataImagePreviewLinks[i].projectData == projectData)
				{
					projectDataImagePreviewLinkTable[projectData.id] = projectDataImagePreviewLinks[i];
					return projectDataImagePreviewLinks[i];
				}
			}
		}
		else
		{
			return projectDataImagePreviewLinkTable[projectData.id] as Menu3DProjectDataImagePreviewLinkStruct;
		}
		return null;
	}

	public virtual void UpdateImagePlane(Menu3DImagePreview downloadLowImage)
	{
		if (downloadLowImage != null)
		{
			// The as cast turns non-project data into null, and the overload below then does
			// nothing.
			RenderPlayerMenuProjectData projectData = downloadLowImage.data as RenderPlayerMenuProjectData;

			UpdateImagePlane(projectData);
		}
	}

	public virtual void UpdateImagePlane(RenderPlayerMenuProjectData projectData)
	{
		int i = 0;

		if (projectData != null)
		{
			Menu3DProjectDataImagePreviewLinkStruct projectDataImagePreviewLink = GetProjectDataImagePreviewLinks(projectData);

			if (projectDataImagePreviewLink != null)
			{
				if (projectDataImagePreviewLink.projectData != null)
				{
					// GetPreloadedImage reads this cached image, so it stays null until this has
					// run for the project.
					projectDataImagePreviewLink.image = projectDataImagePreviewLink.projectData.image;
				}

				if (projectDataImagePreviewLink != null)
				{
					if (projectDataImagePreviewLink.previews != null)
					{
						for (i = 0; i < projectDataImagePreviewLink.previews.Length; i++)
						{
							// Empty or destroyed preview slots are skipped.
							if (projectDataImagePreviewLink.previews[i] != null)
							{
								projectDataImagePreviewLink.previews[i].UpdateImagePlane();
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Reads only the table, not the array fallback.
	/// </summary>
	public virtual Texture2D GetPreloadedImage(RenderPlayerMenuProjectData projectData)
	{
		if (projectDataImagePreviewLinkTable[projectData.id] != null)
		{
			return (projectDataImagePreviewLinkTable[projectData.id] as Menu3DProjectDataImagePreviewLinkStruct).image;
		}
		return null;
	}
}
