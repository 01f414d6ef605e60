/*
 * Lays out copies of reference objects in centred grids, one grid per hierarchy entry, and can
 * curve them in depth. In play mode, Awake clones each reference object itemCount times under the
 * same parent and hides the original. Update then places and scales every clone each frame and
 * stores each grid's corner offset in baseVector.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine.Serialization;

[Serializable]
public class HierarchyDataKozepkoriEgyhaz
{
	public GameObject anchor;
	public GameObject referenceObject;
	public float scale = 1;
	public int itemCount = 1;
	public int rowCount = 1;
	public GameObject[] objects = new GameObject[0];
}

[Serializable]
[ExecuteInEditMode]
public class HierarchyManagerKozepkoriEgyhaz : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	
	// Additional propeties
	public HierarchyDataKozepkoriEgyhaz[] hierarchy = new HierarchyDataKozepkoriEgyhaz[0];
	public float itemSpace = 0.8f;
	public float itemSpaceGap = 0.2f;

	public bool setupHierarchy;
	/// <summary>
	/// Indexed like hierarchy, so it needs at least as many entries.
	/// </summary>
	[FormerlySerializedAs("base")] public Vector2[] baseVector = new Vector2[0];

	public GameObject bendTarget;
	public float bendBase = 0;
	private Vector3 tempVector;
	
	public virtual void Awake()
	{
		int i = 0;
		int j = 0;

		// With ExecuteInEditMode, this guard keeps edit mode from creating clones.
		if (Application.isPlaying)
		{
			while (i < hierarchy.Length)
			{
				if (hierarchy[i].referenceObject)
				{
					j = 0;
					while (j < hierarchy[i].itemCount)
					{
						GameObject tempItem = Instantiate(hierarchy[i].referenceObject);
						tempItem.name = hierarchy[i].referenceObject.name + j;
						tempItem.transform.parent = hierarchy[i].referenceObject.transform.parent;
						tempItem.transform.localPosition = Vector3.zero;
						// Entries already in objects stay in place; the clones are added after
						// them.
						hierarchy[i].objects = hierarchy[i].objects.Concat(new GameObject[] {tempItem}).ToArray();

						j++;
					}

					hierarchy[i].referenceObject.SetActive(false);
				}
				
				i++;

			}
		}
	}
	
	public virtual void Update()
	{
		if (Application.isPlaying)
		{
			int i = 0;
			while(i < hierarchy.Length) {
				
				// Items per row along x. With itemCount 6 and rowCount 2, itemsInColumn is 3,
				// offset is (0.8+0.2)*1 = 1, horizontal is -1 and vertical is -0.5. Item 4 then
				// goes to x = -1 + 1*(4%3) = 0 and y = -0.5 + 1*floor(4/3) = 0.5.
				float itemsInColumn = ((hierarchy[i].itemCount + 0f) / hierarchy[i].rowCount);
				float offset = ((itemSpace + itemSpaceGap) * hierarchy[i].scale);
				float horizontal = (offset * itemsInColumn * -0.5f) + (offset * 0.5f);
				float vertical = (offset * hierarchy[i].rowCount * -0.5f) + (offset * 0.5f);
				
				baseVector[i].x = horizontal;
				baseVector[i].y = vertical;

				int j = 0;
				while (j < hierarchy[i].objects.Length) {
					
					tempVector = hierarchy[i].objects[j].transform.localPosition;
					tempVector.x = horizontal + offset * (j % itemsInColumn);
					tempVector.y = vertical + (offset * Mathf.Floor(j / itemsInColumn));
					hierarchy[i].objects[j].transform.localPosition = tempVector;
					
					// Bend
					if (bendTarget) {
						
						// bendBase is the divisor. With bendBase 2, x = 0 gives an angle near
						// -π/2, so z is about minus the target's z. x = 2 gives about 0, and x = 4
						// gives +π/2.
						float bend = (hierarchy[i].objects[j].transform.localPosition.x - bendBase + 0.001f) / bendBase * Mathf.PI * 0.5f;
						bend = Mathf.Clamp(bend, -Mathf.PI, Mathf.PI);
						
						tempVector = hierarchy[i].objects[j].transform.localPosition;
						tempVector.z = Mathf.Sin(bend) * bendTarget.transform.localPosition.z;
						hierarchy[i].objects[j].transform.localPosition = tempVector;
					}

					hierarchy[i].objects[j].transform.localScale = Vector3.one * hierarchy[i].scale;

					j++;
				}

				i++;
			}
		}
	}
}
