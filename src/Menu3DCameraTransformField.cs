/*
 * Registers a wall's camera and this field's transforms with the scene's CameraMovementManager so
 * camera moves can be matched between a wall and the main wall. Start does this once both walls
 * are set, then refreshes the wall's closest category image.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class Menu3DCameraTransformField : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public Transform pivot;
	public Transform reference;
	public Transform original;
	public Menu3DCategory category;
	public RenderPlayerMenuSyntheticCategoryData syntheticCategory;
	public Menu3DWall wall;
	public Menu3DWall mainWall;

	public virtual void Start()
	{
		if (wall && mainWall)
		{
			AddFieldMatchData(wall, mainWall);
			wall.UpdateClosestCategoryImage();
		}
	}

	public virtual void SetWall(Menu3DWall wall)
	{
		this.wall = wall;
	}

	/// <summary>
	/// Pairs reference with the wall field's camera and original with mainWall's camera. It appends
	/// one camera entry per pair plus one match entry holding both transforms; each call appends
	/// and nothing is replaced.
	/// </summary>
	public virtual void AddFieldMatchData(Menu3DWall subWall, Menu3DWall mainWall)
	{
		int i = 0;
		Transform[] transforms = new Transform[]{reference, original};
		kCameraControl[] cameras;
		CameraMovementManager cameraMovementManager;
		CameraMovementManagerFieldMatchStruct cameraMovementManagerFieldData;

		kCameraControl[] cameraControlsForFieldMatching = new Menu3DCamera[]{wall.menu3DCamera, mainWall.menu3DCamera};
		cameras = cameraControlsForFieldMatching;
		cameraMovementManager = FindObjectOfType<CameraMovementManager>();
		cameraMovementManagerFieldData = new CameraMovementManagerFieldMatchStruct();

		// The bound is the shorter list, two of each here.
		for (i = 0; i < transforms.Length && i < cameras.Length; i++)
		{
			cameraMovementManagerFieldData.matchingFieldTransforms = cameraMovementManagerFieldData.matchingFieldTransforms.Concat(new Transform[]{transforms[i]}).ToArray();
			CameraMovementManagerFieldCameraStruct cameraMovementManagerFieldCameraData = new CameraMovementManagerFieldCameraStruct();
			cameraMovementManagerFieldCameraData.fieldTransform = transforms[i];
			cameraMovementManagerFieldCameraData.cameras = new kCameraControl[]{cameras[i]};
			cameraMovementManager.fieldCameraData = cameraMovementManager.fieldCameraData.Concat(new CameraMovementManagerFieldCameraStruct[]{cameraMovementManagerFieldCameraData}).ToArray();
		}
		cameraMovementManager.fieldMatchData = cameraMovementManager.fieldMatchData.Concat(new CameraMovementManagerFieldMatchStruct[]{cameraMovementManagerFieldData}).ToArray();
	}
}
