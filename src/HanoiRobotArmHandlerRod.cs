/*
 * DoUpdate, given a handler, stacks the rod's disks upward from half a disk height and then
 * measures how far the grabber may close. Two scanner transforms cast opposing rays across the
 * rod, stepping down one disk height per pass for up to 16 passes, until a pass gets a hit.
 * Measured offsets replace the public grabberOffsetMin values only once they have stayed unchanged
 * for more than half a second.
 */
using System;
using UnityEngine;

[Serializable]
public class HanoiRobotArmHandlerRod : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	
	public Transform rod = null;
	
	public AnimationClip clip = null;
	
	public HanoiRobotArmHandlerDisk[] disks = new HanoiRobotArmHandlerDisk[0];
	
	public Transform scannerLeft = null;
	
	public Transform scannerRight = null;

	/// <summary>
	/// Published results; written only after the cooldown passes its threshold.
	/// </summary>
	public float grabberOffsetMinLeft = 0.23f;
	
	public float grabberOffsetMinRight = 0.23f;

	private float lastGrabberOffsetMinLeft = 0.23f;
	
	private float lastGrabberOffsetMinRight = 0.23f;

	private float currentGrabberOffsetMinLeft = 0.23f;
	
	private float currentGrabberOffsetMinRight = 0.23f;
	
	private float grabberCooldownTimer = 0.0f;

	private float grabberCooldownTimerThreshold = 0.5f;

	private float diskPosition = 0;
	
	private bool gotHit = false;
	
	private int depthCounter = 0;
	
	private int depthCounterMax = 16;
	
	private Vector3 depthOffset = Vector3.zero;
	
	private Ray ray;
	
	private RaycastHit hit;

	public virtual void DoUpdate(HanoiRobotArmHandler handler)
	{
		int i = 0;
		
		if(enabled)
		{
			// Disk centres start at half a disk height and rise one full height each: height 0.1
			// gives 0.05, 0.15, 0.25.
			diskPosition = handler.diskHeight * 0.5f;
			
			if(rod != null)
			{
				for(i = 0; i < disks.Length; ++i)
				{
					if(disks[i] != null)
					{
						if(disks[i].transform.parent != rod)
						{
							disks[i].transform.parent = rod;
						}
						disks[i].transform.localPosition = Vector3.up * diskPosition;
						disks[i].transform.localEulerAngles = new Vector3(90, 0, 0);
						diskPosition += handler.diskHeight;
					}
				}
			}

			if(scannerLeft != null && scannerRight != null)
			{
				gotHit = false;
				depthCounter = 0;
					
				depthOffset = Vector3.zero;
				
				while(!gotHit && depthCounter < depthCounterMax)
				{
					// Pass 0 scans at scanner height; pass 3 scans three disk heights lower.
					depthOffset = (Vector3.up * -1) * depthCounter * handler.diskHeight;
					
					if(scannerRight != null && scannerLeft != null)
					{
						Debug.DrawLine(scannerRight.position, scannerLeft.position, Color.white); 
						
						ray.origin = scannerRight.position + depthOffset;
						ray.direction = scannerLeft.position - scannerRight.position;
						
						// Ray length is the scanner gap, so only colliders between the scanners
						// count, on any layer.
						if(Physics.Raycast(ray, out hit, Vector3.Distance(scannerLeft.position, scannerRight.position), Physics.AllLayers)) 
						{
							Debug.DrawRay(ray.origin, ray.direction * hit.distance, Color.blue);
							
							// A nearer hit leaves a larger offset, since the hit distance is
							// subtracted from the grabber's scan offset.
							currentGrabberOffsetMinRight = handler.grabberControl.grabberRightScanOffset - hit.distance;
							
							if(lastGrabberOffsetMinRight != currentGrabberOffsetMinRight)
							{
								grabberCooldownTimer = 0;
							}
							
							lastGrabberOffsetMinRight = currentGrabberOffsetMinRight;
							
							gotHit = true;
						}
						
						ray.origin = scannerLeft.position + depthOffset;
						ray.direction = scannerRight.position - scannerLeft.position;
						
						if(Physics.Raycast(ray, out hit, Vector3.Distance(scannerLeft.position, scannerRight.position), Physics.AllLayers)) 
						{
							Debug.DrawRay(ray.origin, ray.direction * hit.distance, Color.red);
							
							currentGrabberOffsetMinLeft = handler.grabberControl.grabberLeftScanOffset - hit.distance;
							
							if(lastGrabberOffsetMinLeft != currentGrabberOffsetMinLeft)
							{
								grabberCooldownTimer = 0;
							}
							
							lastGrabberOffsetMinLeft = currentGrabberOffsetMinLeft;

							gotHit = true;
						}
					}
					depthCounter += 1;
				}
			}
			
			// The timer runs even when nothing is scanned; any new measurement resets it to zero
			// above.
			grabberCooldownTimer += Time.deltaTime;
			
			if(grabberCooldownTimer > grabberCooldownTimerThreshold)
			{
				grabberOffsetMinLeft = currentGrabberOffsetMinLeft;
				grabberOffsetMinRight = currentGrabberOffsetMinRight;
			}
		}
	}
}
