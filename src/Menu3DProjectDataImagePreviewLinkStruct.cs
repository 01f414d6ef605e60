/*
 * Holds one project, the image previews displaying it and its cached texture, stored as a single
 * lookup entry.
 */
using UnityEngine;

[System.Serializable]
public class Menu3DProjectDataImagePreviewLinkStruct
{
	public RenderPlayerMenuProjectData projectData;
	public Menu3DImagePreview[] previews = new Menu3DImagePreview[0];
	public Texture2D image;

	public Menu3DProjectDataImagePreviewLinkStruct(RenderPlayerMenuProjectData projectData, Menu3DImagePreview[] previews)
	{
		this.projectData = projectData;
		this.previews = previews;
	}
}
