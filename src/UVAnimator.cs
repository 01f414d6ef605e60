/*
 * Plays a sprite-sheet animation by stepping the main texture's scale and offset through an xTile
 * by yTile grid, one cell every cycleTime divided by the cell count. Cells count from 1, left to
 * right, then row by row. After cycleCount passes it holds the last cell unless infiniteLoops is
 * set, and it can destroy its object.
 */
using UnityEngine;

[System.Serializable]
public class UVAnimator : MonoBehaviour {
	[System.Serializable]
	public class UVAnimationTile{
		public float xTile=1f;
		public float yTile=1f;
	}
	public UVAnimationTile uvTile;
	public float cycleTime = 1f;
	public int cycleCount = 1;
	public bool infiniteLoops = false;
	public bool autoDestruct = false;

	private Vector2 frame = new Vector2(1f,1f);
	private float tempTime = 0f;
	private int count = 1;
	private bool stopped = false;

	public virtual void Update () {
		if (uvTile.xTile > 0f && uvTile.yTile > 0f && !stopped){

		int frames = (int)(uvTile.xTile * uvTile.yTile);

			if (Time.time > tempTime + cycleTime/frames){
			tempTime = Time.time;
			
			frame = new Vector2(frame.x+1f, frame.y);
			if (frame.x > uvTile.xTile){
				frame = new Vector2(1f, frame.y+1f);
				if (frame.y > uvTile.yTile){
					frame = new Vector2(frame.x, 1f);
					count++;
					if (count > cycleCount && infiniteLoops == false){
						stopped = true;
						frame.x = uvTile.xTile;
						frame.y = uvTile.yTile;
						if (autoDestruct == true){
							GameObject.Destroy(this.gameObject);
						}
					}
					}
				}
			}
			GetComponent<Renderer>().material.mainTextureScale = new Vector2(1f/uvTile.xTile, 1f/uvTile.yTile);
			// Rows run top-down: a 4 by 2 sheet at cell (3, 1) gets scale (0.25, 0.5) and offset
			// (0.5, 0.5).
			GetComponent<Renderer>().material.mainTextureOffset = new Vector2(1f/uvTile.xTile * (frame.x-1f), 1f-(1f/uvTile.yTile*frame.y));
			
		}
	}
}
