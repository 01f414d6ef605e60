/*
 * In the editor and at runtime, each frame fills in a missing pivot from the first child named
 * "pivot". If shapes is empty, it is filled from child SomaShapeData components, and order is then
 * padded with zeros to the shape count. GetShape maps an index through an order array. The gizmo
 * is a wire cube of constructSize whose base sits at the pivot.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
[ExecuteInEditMode]
public class SomaConstructData: MonoBehaviour {
	public float constructSize = 1;
	public Color color = Color.white;
	public SomaShapeData[] shapes = new SomaShapeData[0];
	public GameObject pivot = null;
	public int[] order = new int[0];

	[HideInInspector]
	public string additionalProperties = null;

	public virtual SomaShapeData GetShape (int index, int[] usedOrder) {
		// An order is used only when its length equals the shape count. With order {2,0,1}, index
		// 0 returns shapes[2]; otherwise the index picks the shape directly.
		if (usedOrder.Length == shapes.Length) {
			return shapes[usedOrder[index]];
		}
		return shapes[index];
	}

	public virtual SomaShapeData GetShape (int index) {
		return GetShape(index, order);
	}

	public virtual void Start () {
	}

	public virtual void Update () {
		UpdateReferences();
	}

	public virtual void OnDrawGizmos () {
		Gizmos.color = color;
		if (pivot != null) {
			Gizmos.DrawWireCube(pivot.transform.position + Vector3.up * (constructSize * 0.5f), Vector3.one * constructSize);
		}
	}

	public virtual void UpdateReferences () {
		Transform[] gameObjectTransforms = null;
		if (pivot == null) {
			gameObjectTransforms = gameObject.GetComponentsInChildren<Transform>();
			foreach (var gameObjectTransform in gameObjectTransforms) {
				if (gameObjectTransform.name == "pivot") {
					pivot = gameObjectTransform.gameObject;
					break;
				}
			}
		}
		if (shapes.Length == 0) {
			SomaShapeData[] somaShapesDatas = gameObject.GetComponentsInChildren<SomaShapeData>();
			foreach (var shape in somaShapesDatas) {
				shapes = shapes.Concat(new SomaShapeData[] { shape }).ToArray();
			}
		}
		while (order.Length < shapes.Length) {
			order = order.Concat(new int[] { 0 }).ToArray();
		}
	}
}
