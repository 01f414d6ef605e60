/*
 * Extends the drag-and-drop bounds with a lower limit for random rotation. Each item's parent gets
 * a tilt between this minimum and the inherited upper bounds, sometimes negated, before its bounds
 * and transform are refreshed.
 */
using UnityEngine;

[System.Serializable]
public class DragAndDropBoundsAlphabet : DragAndDropBounds{

	public Vector3 randomRotationBoundsMinimum;
	public DragAndDropBoundsAlphabet () : base()
    {
		randomRotationBoundsMinimum = new Vector3 (10f, 10f, 10f);
	}
	
	public override void Awake ()
    {
		base.Awake ();
	}
	
	public override void Update ()
    {
		base.Update ();
	}
		
	public override void RotateItems()
    {
		int i = 0;
		
		for (i = 0; i < items.Length; i++)
        {
			
			Vector3 v3 = new Vector3 (Random.Range (randomRotationBoundsMinimum.x, randomRotationBounds.x),
									  Random.Range (randomRotationBoundsMinimum.y, randomRotationBounds.y),
									  Random.Range (randomRotationBoundsMinimum.z, randomRotationBounds.z));
			// The int overload of Random.Range excludes its upper value, so the sign flips half
			// the time; for example, (12,15,11) becomes (-12,-15,-11).
			if(Random.Range(0,2) == 0){
				v3 *= -1.0f;
			}

			if(items[i] != null){
				items[i].transform.parent.rotation = Quaternion.Euler(items[i].transform.parent.eulerAngles + v3);
				items[i].GetMeshBounds (itemBoundsBorder);
				items[i].SetRandomTransform ();
			}
			
		}
	}
}
