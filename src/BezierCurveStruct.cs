/*
 * Builds a piecewise cubic Bezier path from anchor points and samples it into a polyline with a
 * normal, and optionally an up vector, for each sample. Callers fill curvePoints through a
 * CalculateCurvePoints overload, which derives each anchor's two handles, and then call
 * GetSegmentPoints. That method samples every span, repairs samples lying at the origin,
 * optionally runs them through a PathCurveProjector, and optionally splices in samples from
 * another PathCurve. It ends by computing normals according to rotationType. segmentCount and loop
 * are stored by GetSegmentPoints and read again by the normal routines, so those routines rely on
 * an earlier sampling call.
 */
using UnityEngine;
using System;
using System.Linq;

[System.Serializable]
public class BezierCurveStruct
{ 
	/// <summary>
	/// Chooses which normal routine runs at the end of GetSegmentPoints.
	/// </summary>
	public BezierCurveStructRotationType rotationType;
	/// <summary>
	/// Used for both handles of any point whose weights are exactly Vector2.zero.
	/// </summary>
	public float defaultWeight = 0.5f;
	public BezierCurvePointStruct[] curvePoints = new BezierCurvePointStruct[0];
	/// <summary>
	/// Sampled output of GetSegmentPoints; rebuilt from scratch on each call.
	/// </summary>
	public Vector3[] curveSegmentPoints = new Vector3[0];
	/// <summary>
	/// Filled only by CalculateNormalsByAnchors; UpdateCurveSegmentNormals reads it only when its
	/// length equals the sample count.
	/// </summary>
	public Vector3[] curveSegmentUps = new Vector3[0];
	public Vector3[] curveSegmentNormals = new Vector3[0];
	/// <summary>
	/// Splice settings stored by SetSourcePathCurve and read only when GetSegmentPoints runs; the
	/// To indices are exclusive in the copy step.
	/// </summary>
	private PathCurve sourcePathCurve;
	private int overrideIndexFrom;
	private int overrideIndexTo;
	private int sourceIndexFrom;
	private int sourceIndexTo;
	private int sourceIndexGap;
	private Vector3[] newCurveSegmentPoints = new Vector3[0];
	private Vector3[] curveSegmentPointsDelta = new Vector3[0];
	private bool validOverride;
	/// <summary>
	/// Samples per span, 24 unless changed; every GetSegmentPoints call overwrites it and raises
	/// values below 1 to 1 once at least one span is sampled.
	/// </summary>
	private int segmentCount = 24;
	private float curveSegmentLengthSum;
	private bool loop;
	/// <summary>
	/// The fields from here on are scratch values for single calculations, kept as fields rather
	/// than locals; they carry no meaning between calls.
	/// </summary>
	private Vector2 usedWeights;
	private int nextIndex;
	private int prevIndex;
	private Vector3 midPointNext;
	private Vector3 midPointPrev;
	private float midDistance;
	private float nextDistance;
	private float prevDistance;
	private float controlDistanceNext;
	private float controlDistancePrev;
	private Vector3 midCenterPoint;
	private Vector3 nextDirection;
	private Vector3 prevDirection;
	private Quaternion controlPointRotation;
	private Vector3 currentPoint;
	private Vector3 lastPoint;
	private float thisLerp;
	private Vector3 point1;
	private Vector3 point2;
	private Vector3 point3;
	private Vector3 point4;
	private Vector3 midPoint1;
	private Vector3 midPoint2;
	private Vector3 midPoint3;
	private Vector3 centerPoint1;
	private Vector3 centerPoint2;
	private Vector3 segmentVector;
	private Vector3 facingDirection;
	private PathCurveProjector pathCurveProjector;

	/**
	 * @method newBezierCurveStruct()
	 * @description Constructor of BezierCurveStruct
	 */
	public BezierCurveStruct(){}

	/**
	 * @method SetSourcePathCurve()
	 * @description Setter of BezierCurveStruct
	 * @param PathCurve _sourcePathCurve
	 * @param int _overrideIndexFrom
	 * @param overrideIndexTo
	 * @param sourceIndexFrom
	 * @param sourceIndexTo
	 */
	public virtual void SetSourcePathCurve(PathCurve _sourcePathCurve, int _overrideIndexFrom, int _overrideIndexTo, int _sourceIndexFrom, int _sourceIndexTo)
	{ 
		// Only stores the settings; nothing is recomputed until GetSegmentPoints is called again.
		this.sourcePathCurve = _sourcePathCurve;
		this.overrideIndexFrom = _overrideIndexFrom;
		this.overrideIndexTo = _overrideIndexTo;
		this.sourceIndexFrom = _sourceIndexFrom;
		this.sourceIndexTo = _sourceIndexTo;
	}

	/**
	 * @method CalculateCurvePoints()
	 * @description calculates control points for curvePoints
	 */
	public virtual void CalculateCurvePoints()
	{ 
		CalculateControlPoints();
	}

	/**
	 * @method CalculateControlPoints()
	 * @description calculates control points of BezierCurveStruct
	 */
	public virtual void CalculateControlPoints()
	{ 
		CalculateControlPoints(curvePoints);
	}

	/**
	 * @method GetCurveSegmentLengthSum()
	 * @description sum of all segment's distance
	 * @returns float
	 */
	public virtual float GetCurveSegmentLengthSum()
	{
		// Sums the distances between consecutive samples, so an empty or one-sample path returns
		// 0; e.g. (0,0,0), (3,4,0), (3,4,12) gives 5 + 12 = 17.
		int forCounter = 0;
		curveSegmentLengthSum = 0f;
		
		forCounter = 0;
		while(forCounter < curveSegmentPoints.Length-1)
		{ 
			float segmentDistance = Vector3.Distance(curveSegmentPoints[forCounter], curveSegmentPoints[forCounter+1]);
			curveSegmentLengthSum += segmentDistance;
			forCounter++;
		}
		return curveSegmentLengthSum;
	}

	/**
	 * @method CalculateControlPoints()
	 * @description calculates control points between given curve points
	 * @param BezierCurvePointStruct[] curvePoints
	 */
	public virtual void CalculateControlPoints(BezierCurvePointStruct[] curvePoints)
	{
		int forCounter = 0;
		forCounter = 0;
		// Neighbours wrap at both ends, so the first and last points get handles computed as if
		// the path were closed; GetSegmentPoints replaces those end handles for open paths.
		while(forCounter < curvePoints.Length)
		{ 
			usedWeights = curvePoints[forCounter].weights;
			// A zero weight pair means none was set, so both handles fall back to defaultWeight.
			if(usedWeights == Vector2.zero)
			{ 
				usedWeights = new Vector2(defaultWeight, defaultWeight);
			}
			nextIndex = forCounter+1;
			prevIndex = forCounter-1;
			if(nextIndex >= curvePoints.Length)
			{ 
				nextIndex = 0;
			}
			if(prevIndex < 0)
			{ 
				prevIndex = (curvePoints.Length - 1);
			}
			// Handle length splits the distance between the two neighbour midpoints in proportion
			// to each neighbour's distance, scaled by the weight. E.g. anchor (0,0,0), next
			// (4,0,0), prev (-2,0,0), weights 0.5: midDistance 3, next = 4*3/6*0.5 = 1, prev =
			// 2*3/6*0.5 = 0.5.
			midPointNext = Vector3.Lerp(curvePoints[forCounter].anchorPosition, curvePoints[nextIndex].anchorPosition, 0.5f);
			midPointPrev = Vector3.Lerp(curvePoints[forCounter].anchorPosition, curvePoints[prevIndex].anchorPosition, 0.5f);
			midDistance = Vector3.Distance(midPointNext, midPointPrev);
			nextDistance = Vector3.Distance(curvePoints[forCounter].anchorPosition, curvePoints[nextIndex].anchorPosition);
			prevDistance = Vector3.Distance(curvePoints[forCounter].anchorPosition, curvePoints[prevIndex].anchorPosition);
			controlDistanceNext = (((nextDistance * midDistance) / (nextDistance+prevDistance)) * usedWeights.x);
			controlDistancePrev = (((prevDistance * midDistance) / (nextDistance+prevDistance)) * usedWeights.y);
			// Handles point along the line through the two neighbour midpoints; in the example
			// above that gives controlPoint2 (1,0,0) and controlPoint1 (-0.5,0,0).
			midCenterPoint = Vector3.Lerp(midPointNext, midPointPrev, 0.5f);
			nextDirection = midPointNext - midCenterPoint;
			prevDirection = midPointPrev - midCenterPoint;
			// The point's Euler rotation turns both handle offsets about the anchor; a zero
			// rotation leaves them on the midpoint line.
			controlPointRotation = Quaternion.Euler(curvePoints[forCounter].rotation);
			// controlPoint2 is the outgoing handle toward the next anchor and controlPoint1 the
			// incoming one from the previous anchor.
			curvePoints[forCounter].controlPoint2 = curvePoints[forCounter].anchorPosition + (controlPointRotation * (nextDirection.normalized * controlDistanceNext));
			curvePoints[forCounter].controlPoint1 = curvePoints[forCounter].anchorPosition + (controlPointRotation * (prevDirection.normalized * controlDistancePrev));
			forCounter++;
		}
	}

	/**
	 * @method CalculateCurvePoints()
	 * @description creates curve points and their control points for the given pathPoints
	 * @param Transform[] pathPoints
	 */
	public virtual void CalculateCurvePoints(Transform[] pathPoints)
	{ 
		// Every entry is Vector2.zero, so every point ends up using defaultWeight.
		CalculateCurvePoints(pathPoints, new Vector2[pathPoints.Length]);
	}

	/**
	 * @method CalculateCurvePoints()
	 * @description creates curve points and their control points for the given pathPoints
	 * @param Transform[] pathPoints
	 * @param Vector2[] weights
	 */
	public virtual void CalculateCurvePoints(Transform[] pathPoints, Vector2[] weights)
	{ 
		int forCounter = 0;
		Vector3[] pathPointPositions = new Vector3[0];
		forCounter = 0;
		while(forCounter < pathPoints.Length)
		{ 
			// Copies the world positions in the given order.
			pathPointPositions = pathPointPositions.Concat(new Vector3[]{pathPoints[forCounter].position}).ToArray();
			forCounter++;
		}
		CalculateCurvePoints(pathPointPositions, weights);
	}

	/**
	 * @method CalculateCurvePoints()
	 * @description creates curve points and their control points for the given pathPoints
	 * @param Vector3[] pathPointPositions
	 * @param Vector2[] weights
	 */
	public virtual void CalculateCurvePoints(Vector3[] pathPointPositions, Vector2[] weights)
	{ 
		int forCounter = 0;
		// Replaces the whole array, discarding earlier handles and rotation values.
		this.curvePoints = new BezierCurvePointStruct[pathPointPositions.Length];
		forCounter = 0;
		while(forCounter < pathPointPositions.Length)
		{ 
			this.curvePoints[forCounter] = new BezierCurvePointStruct();
			this.curvePoints[forCounter].anchorPosition = pathPointPositions[forCounter];
			// weights may be null or shorter than the positions; points without an entry keep zero
			// weights and so use defaultWeight.
			if(weights != null && forCounter < weights.Length)
			{ 
				this.curvePoints[forCounter].weights = weights[forCounter];
			}
			forCounter++;
		}
		CalculateControlPoints(this.curvePoints);
	}

	/**
	 * @method GetSegmentPoints()
	 * @description gets visible points of the bezier curve
	 */
	public virtual void GetSegmentPoints()
	{ 
		GetSegmentPoints(segmentCount);
	}

	/**
	 * @method GetSegmentPoints()
	 * @description gets visible points of the bezier curve
	 * @param int _segmentCount
	 */
	public virtual void GetSegmentPoints(int _segmentCount)
	{ 
		GetSegmentPoints(_segmentCount, false);
	}

	/**
	 * @method GetSegmentPoints()
	 * @description gets visible points of the bezier curve
	 * @param bool _loop
	 */
	public virtual void GetSegmentPoints(bool _loop)
	{ 
		GetSegmentPoints(segmentCount, _loop);
	}

	/**
	 * @method GetSegmentPoints()
	 * @description gets visible points of the bezier curve
	 * @param int _segmentCount
	 * @param bool _loop
	 */
	public virtual void GetSegmentPoints(int _segmentCount, bool _loop)
	{ 
		int forCounter = 0;
		// Stored for later use by the normal routines.
		segmentCount = _segmentCount;
		loop = _loop;
		this.nextIndex = 0;
		// Output starts empty, so samples never accumulate across calls.
		this.curveSegmentPoints = new Vector3[0];
		currentPoint = Vector3.zero;
		lastPoint = Vector3.zero;
		if(curvePoints.Length != 0)
		{ 
			forCounter = 0;
			while(forCounter < curvePoints.Length)
			{ 
				// An open path appends the last anchor exactly and stops, giving
				// (n-1)*segmentCount+1 samples; a loop adds a closing span, giving n*segmentCount.
				// E.g. 4 anchors at 24 give 73 open or 96 looped.
				this.nextIndex = forCounter+1;
				if(this.nextIndex >= curvePoints.Length)
				{ 
					if(loop == true)
					{ 
						this.nextIndex = 0;
					}
					else
					{ 
						this.curveSegmentPoints = this.curveSegmentPoints.Concat(new Vector3[]{curvePoints[forCounter].anchorPosition}).ToArray();
						break;
					}
				}

				if(segmentCount < 1)
				{ 
					segmentCount = 1;
				}
				for(int lCounter = 0; lCounter < segmentCount; lCounter++)
				{ 
					// t runs from 0 to (segmentCount-1)/segmentCount; t = 1 is left out because
					// the next span starts on that anchor.
					thisLerp = (((float)lCounter)+0)/segmentCount;
					point1 = curvePoints[forCounter].anchorPosition;
					point2 = curvePoints[forCounter].controlPoint2;
					point3 = curvePoints[this.nextIndex].controlPoint1;
					point4 = curvePoints[this.nextIndex].anchorPosition;

					// Open ends have wrapped handles that point toward the opposite end, so the
					// first span's outgoing handle and the last span's incoming handle are
					// replaced by midpoints; with two anchors both replacements apply to the one
					// span.
					if(loop == false)
					{ 
						if(forCounter == 0)
						{ 
							point2 = Vector3.Lerp(point1, point3, 0.5f);
						}

						if(forCounter == curvePoints.Length-2)
						{ 
							point3 = Vector3.Lerp(point2, point4, 0.5f);
						}
					}

					// De Casteljau evaluation of the cubic at thisLerp through three rounds of
					// linear interpolation.
					midPoint1 = Vector3.Lerp(point1, point2, thisLerp);
					midPoint2 = Vector3.Lerp(point2, point3, thisLerp);
					midPoint3 = Vector3.Lerp(point3, point4, thisLerp);
					centerPoint1 = Vector3.Lerp(midPoint1, midPoint2, thisLerp);
					centerPoint2 = Vector3.Lerp(midPoint2, midPoint3, thisLerp);
					currentPoint = Vector3.Lerp(centerPoint1, centerPoint2, thisLerp);

					this.curveSegmentPoints = this.curveSegmentPoints.Concat(new Vector3[]{currentPoint}).ToArray();
					lastPoint = currentPoint;
				}
				forCounter++;
			}
		}

		// Working backward from the third-last sample, any sample exactly at the origin is
		// extrapolated from its next two. E.g. [(0,0,0), (2,0,0), (3,0,0)] turns the first into
		// (1,0,0); a real sample on the origin is also replaced.
		forCounter = curveSegmentPoints.Length-3;
		while(forCounter >= 0)
		{ 
			if(curveSegmentPoints[forCounter] == Vector3.zero)
			{ 
				curveSegmentPoints[forCounter] = curveSegmentPoints[forCounter+1] + (curveSegmentPoints[forCounter+1] - curveSegmentPoints[forCounter+2]);
			}
			forCounter--;
		}

		// Unity's object test skips a null or destroyed projector; a disabled one is also skipped.
		if(pathCurveProjector && pathCurveProjector.enabled == true)
		{ 
			curveSegmentPoints = pathCurveProjector.ProjectPath(curveSegmentPoints);
		}

		if(this.sourcePathCurve != null)
		{ 
			validOverride = false;
			// A splice needs non-negative ranges in order and an override range no longer than the
			// source range; otherwise the override range is removed instead.
			if(this.overrideIndexFrom > -1 && this.overrideIndexTo >= this.overrideIndexFrom && this.sourceIndexFrom > -1 && this.sourceIndexTo >= this.sourceIndexFrom)
			{ 
				if((this.overrideIndexTo - this.overrideIndexFrom) <= (this.sourceIndexTo - this.sourceIndexFrom))
				{ 
					validOverride = true;
					// The extra source samples that will not fit in the override range.
					this.sourceIndexGap = (this.sourceIndexTo-this.sourceIndexFrom)-(this.overrideIndexTo-this.overrideIndexFrom); 
					// Starting at 0 copies the tail of the source range, otherwise its head;
					// indices must lie within both arrays or the copy throws.
					if(this.overrideIndexFrom == 0)
					{ 
						forCounter = 0;
						while(forCounter < (this.overrideIndexTo-this.overrideIndexFrom))
						{ 
							this.curveSegmentPoints[this.overrideIndexFrom+forCounter] = sourcePathCurve.data.curveSegmentPoints[this.sourceIndexGap+this.sourceIndexFrom+forCounter];
							forCounter++;
						}
					}
					else
					{ 
						forCounter = 0;
						while(forCounter < (this.overrideIndexTo-this.overrideIndexFrom))
						{ 
							this.curveSegmentPoints[this.overrideIndexFrom+forCounter] = sourcePathCurve.data.curveSegmentPoints[this.sourceIndexFrom+forCounter];
							forCounter++;
						}
					}

					// The extra source samples are always put in front of the whole array,
					// whatever overrideIndexFrom is. E.g. override 0..10, source 30..50: source
					// 40..49 fill indices 0..9 and source 30..39 go in front.
					if(this.sourceIndexGap > 0)
					{ 
						this.newCurveSegmentPoints = new Vector3[0];
						this.curveSegmentPointsDelta = new Vector3[0];
						forCounter = 0;
						while(forCounter < this.curveSegmentPoints.Length)
						{ 
							this.newCurveSegmentPoints = this.newCurveSegmentPoints.Concat(new Vector3[]{this.curveSegmentPoints[forCounter]}).ToArray();
							forCounter++;
						}
						if(this.overrideIndexFrom == 0)
						{ 
							forCounter = 0;
							while(forCounter < this.sourceIndexGap)
							{ 
								this.curveSegmentPointsDelta = this.curveSegmentPointsDelta.Concat(new Vector3[]{sourcePathCurve.data.curveSegmentPoints[this.sourceIndexFrom+forCounter]}).ToArray();
								forCounter++;
							}
							this.curveSegmentPoints = this.curveSegmentPointsDelta.Concat(this.newCurveSegmentPoints).ToArray();
						}
						else
						{ 
							forCounter = 0;
							while(forCounter < this.sourceIndexGap)
							{ 
								// With a nonzero start the extras are the source samples after the
								// copied ones. E.g. override 5..10, source 30..50: 30..34 fill
								// 5..9 and 35..49 go in front.
								this.curveSegmentPointsDelta = this.curveSegmentPointsDelta.Concat(new Vector3[]{sourcePathCurve.data.curveSegmentPoints[this.sourceIndexFrom+(this.overrideIndexTo-this.overrideIndexFrom)+forCounter]}).ToArray();
								forCounter++;
							}
							this.curveSegmentPoints = this.curveSegmentPointsDelta.Concat(this.newCurveSegmentPoints).ToArray();
						}
					}
				}
			}
			// An invalid splice removes samples instead: indices below overrideIndexTo when the
			// start is 0, otherwise those after overrideIndexFrom up to and including
			// overrideIndexTo, so 3..6 drops 4, 5 and 6.
			if(!validOverride)
			{ 
				this.newCurveSegmentPoints = new Vector3[0];
				forCounter = 0;
				while(forCounter < curveSegmentPoints.Length)
				{ 
					if(this.overrideIndexFrom == 0)
					{ 
						if(forCounter < this.overrideIndexFrom || forCounter >= this.overrideIndexTo)
						{ 
							this.newCurveSegmentPoints = this.newCurveSegmentPoints.Concat(new Vector3[]{curveSegmentPoints[forCounter]}).ToArray();
						}
					}
					else
					{ 
						if(forCounter <= this.overrideIndexFrom || forCounter > this.overrideIndexTo)
						{ 
							this.newCurveSegmentPoints = this.newCurveSegmentPoints.Concat(new Vector3[]{curveSegmentPoints[forCounter]}).ToArray();
						}
					}
					forCounter++;
				}
				curveSegmentPoints = this.newCurveSegmentPoints;
			}
		}

		// If rotationType matches none of the three branches, normals and ups keep their earlier
		// contents.
		if(rotationType == BezierCurveStructRotationType.RotateAnchors)
		{ 
			// RotateAnchors reads curveSegmentNormals, so normals must be computed first.
			CalculateNormals();
			RotateAnchors();
		}
		else if(rotationType == BezierCurveStructRotationType.RotateNormals)
		{ 
			CalculateNormalsByAnchors();
		}
		else if(rotationType == BezierCurveStructRotationType.None)
		{ 
			CalculateNormals();
		}
	}

	/**
	 * @method CalculateNormalsByAnchors()
	 * @description calculates curve points normals by anchors of BezierCurveStruct
	 */
	public virtual void CalculateNormalsByAnchors()
	{ 
		int forCounter = 0;
		int innerForCounter = 0;
		int forCounterLimit = 0;
		float lengthSum = 0f;

		this.curveSegmentNormals = new Vector3[0];
		this.curveSegmentUps = new Vector3[0];

		// A loop has a closing span back to the first anchor; an open path has one span fewer.
		if(this.loop)
		{ 
			forCounterLimit = this.curvePoints.Length;
		}
		else
		{ 
			forCounterLimit = this.curvePoints.Length-1;
		}
		forCounter = 0;
		while(forCounter < forCounterLimit)
		{ 
			int lAnchorIndex = forCounter;
			int lAnchorIndexNext = forCounter+1;
			if(lAnchorIndexNext >= this.curvePoints.Length)
			{ 
				lAnchorIndexNext = 0;
			}
			// Span i's samples are taken to start at i*segmentCount, the layout sampling produces
			// before any splice.
			int lAnchorIndexStart = forCounter*this.segmentCount;
			int lAnchorIndexEnd = lAnchorIndexStart+this.segmentCount;
			float[] segmentDistances = new float[0];
			innerForCounter = lAnchorIndexStart;
			while(innerForCounter < lAnchorIndexEnd)
			{ 
				int lpAIndex = innerForCounter; 
				int lpAIndexNext = innerForCounter+1; 
				// The last sample's step wraps to the first sample.
				if(lpAIndexNext >= this.curveSegmentPoints.Length)
				{ 
					lpAIndexNext = 0;
				}
				Vector3 lpA = this.curveSegmentPoints[lpAIndex];
				Vector3 lpB = this.curveSegmentPoints[lpAIndexNext];
				float segmentDistance = Vector3.Distance(lpA, lpB);
				segmentDistances = segmentDistances.Concat(new float[]{segmentDistance}).ToArray();
				// lengthSum is not reset per span, so each fraction is measured against all spans
				// so far. E.g. two spans of 24 unit steps: the first span's fraction reaches 1,
				// the second's only 24/48 = 0.5.
				lengthSum += segmentDistance;
				innerForCounter++;
			}
			int segmentDistanceIndex = 0;
			float segmentDistanceSum = 0f;
			float segmentDistanceSumPerc = 0f;
			innerForCounter = lAnchorIndexStart;
			while(innerForCounter < lAnchorIndexEnd)
			{ 
				Quaternion lAnchorRotation; 
				Vector3 lAnchorNormal; 
				segmentDistanceSum += segmentDistances[segmentDistanceIndex];
				segmentDistanceSumPerc = segmentDistanceSum / lengthSum;
				// Blends the two anchor transforms' rotations by that fraction; the normal is the
				// blended back direction and the up its up direction.
				lAnchorRotation = Quaternion.Lerp(this.curvePoints[lAnchorIndex].anchor.rotation, this.curvePoints[lAnchorIndexNext].anchor.rotation, segmentDistanceSumPerc);
				lAnchorNormal = (lAnchorRotation * Vector3.forward) * -1f;
				Vector3 lAnchorUp;
				lAnchorUp = lAnchorRotation * Vector3.up;
				this.curveSegmentNormals = this.curveSegmentNormals.Concat(new Vector3[]{lAnchorNormal}).ToArray();
				this.curveSegmentUps = this.curveSegmentUps.Concat(new Vector3[]{lAnchorUp}).ToArray();
				segmentDistanceIndex++;
				innerForCounter++;
			}
			forCounter++;
		}
		// Repeats the last normal and up until both arrays match the sample count, such as the
		// final anchor sample of an open path.
		forCounter = this.curveSegmentNormals.Length;
		while(forCounter < this.curveSegmentPoints.Length)
		{ 
			this.curveSegmentNormals = this.curveSegmentNormals.Concat(new Vector3[]{this.curveSegmentNormals[this.curveSegmentNormals.Length-1]}).ToArray();
			this.curveSegmentUps = this.curveSegmentUps.Concat(new Vector3[]{this.curveSegmentUps[this.curveSegmentUps.Length-1]}).ToArray();
			forCounter++;
		}
		// Because ups now match the sample count, the update uses them instead of deriving up from
		// the geometry.
		UpdateCurveSegmentNormals();
	}

	/**
	 * @method CalculateNormals()
	 * @description calculates curve points normals of BezierCurveStruct
	 */
	public virtual void CalculateNormals()
	{ 
		// Clearing ups makes UpdateCurveSegmentNormals derive up from the sample geometry.
		this.curveSegmentUps = new Vector3[0];
		UpdateCurveSegmentNormals();
	}
	
	/**
	 * @method UpdateCurveSegmentNormals()
	 * @description updates curve points normals of BezierCurveStruct
	 */
	public virtual void UpdateCurveSegmentNormals()
	{ 
		int forCounter = 0;
		this.curveSegmentNormals = new Vector3[0];
		segmentVector = Vector3.zero;
		facingDirection = Vector3.zero;
		Vector3 up = Vector3.up;
		// Starts at 1 because each normal comes from the step from the previous sample, giving one
		// normal fewer than samples before the tail is added.
		forCounter = 1;
		while(forCounter < this.curveSegmentPoints.Length)
		{ 
			// The last sample reuses the up from the previous iteration.
			if(forCounter < this.curveSegmentPoints.Length-1)
			{ 
				// Looks segmentCount samples back and ahead, wrapping for loops and clamping to
				// the ends otherwise.
				int lprevLookPointIndex = forCounter - this.segmentCount;
				int lnextLookPointIndex = forCounter + this.segmentCount;
				if(lprevLookPointIndex < 0)
				{ 
					if(this.loop)
					{ 
						lprevLookPointIndex += this.curveSegmentPoints.Length;
					}
					else
					{ 
						lprevLookPointIndex = 0;
					}
				}
				if(lnextLookPointIndex >= this.curveSegmentPoints.Length)
				{ 
					if(this.loop)
					{ 
						lnextLookPointIndex -= this.curveSegmentPoints.Length;
					}
					else
					{ 
						lnextLookPointIndex = this.curveSegmentPoints.Length-1;
					}
				}
				if(this.curveSegmentUps.Length == this.curveSegmentPoints.Length)
				{ 
					up = this.curveSegmentUps[forCounter];
				}
				else
				{ 
					// Derives up from a cross product, then flips it if its negation lies closer
					// to world up.
					Vector3 fromPrevToNext = (this.curveSegmentPoints[lprevLookPointIndex] - this.curveSegmentPoints[lnextLookPointIndex]);
					up = Vector3.Cross(fromPrevToNext, fromPrevToNext-this.curveSegmentPoints[forCounter]).normalized;
					if(Vector3.Distance(up, Vector3.up) > Vector3.Distance(-up, Vector3.up))
					{ 
						up *= -1f;
					}
				}
			}
			this.segmentVector = this.curveSegmentPoints[forCounter] - this.curveSegmentPoints[forCounter-1];
			if(this.segmentVector != Vector3.zero)
			{ 
				// The sideways direction is the cross of the step and up; it is not normalized.
				this.facingDirection = Vector3.Cross(this.segmentVector, up); // calculate behind
				this.curveSegmentNormals = this.curveSegmentNormals.Concat(new Vector3[]{this.facingDirection}).ToArray();
			}
			else
			{ 
				// A zero step from duplicate samples gets a zero normal, which the backward pass
				// below extrapolates from the next two normals.
				this.curveSegmentNormals = this.curveSegmentNormals.Concat(new Vector3[]{Vector3.zero}).ToArray();
			}
			forCounter++;
		}
		forCounter = this.curveSegmentNormals.Length-3;
		while(forCounter >= 0)
		{ 
			if(this.curveSegmentNormals[forCounter] == Vector3.zero)
			{ 
				this.curveSegmentNormals[forCounter] = this.curveSegmentNormals[forCounter+1] + (this.curveSegmentNormals[forCounter+1] - this.curveSegmentNormals[forCounter+2]);
			}
			forCounter--;
		}

		// Adds a closing normal for loops and repeats the last one for open paths, so normals
		// match the sample count.
		if(this.loop)
		{ 
			this.segmentVector = this.curveSegmentPoints[0] - this.curveSegmentPoints[this.curveSegmentNormals.Length-1];
			this.facingDirection = Vector3.Cross(this.segmentVector, up); // calculate behind
			this.curveSegmentNormals = this.curveSegmentNormals.Concat(new Vector3[]{this.facingDirection}).ToArray();
		}
		else
		{ 
			if(this.curveSegmentNormals.Length != 0)
			{ 
				this.curveSegmentNormals = this.curveSegmentNormals.Concat(new Vector3[]{this.curveSegmentNormals[this.curveSegmentNormals.Length-1]}).ToArray();
			}
		}
	}
	
	/**
	 * @method RotateAnchors()
	 * @description rotates anchors by curve point normals
	 */
	public virtual void RotateAnchors()
	{ 
		int forCounter = 0;
		float vectorDistance = 0;
		forCounter = 0;
		while(forCounter < curvePoints.Length)
		{ 
			// Looks up the sample nearest the anchor transform's position, not anchorPosition.
			int closestIndex = GetClosestNormalIndex(curvePoints[forCounter].anchor.position);
			if(closestIndex > -1)
			{ 
				Vector3 normalVector = curveSegmentNormals[closestIndex];

				int startForwardPositionIndex = closestIndex;
				int endForwardPositionIndex = closestIndex+1;
				// Past the last sample, a loop wraps to the first sample and an open path uses the
				// final step.
				if(endForwardPositionIndex > curveSegmentPoints.Length-1)
				{ 
					if(loop)
					{ 
						endForwardPositionIndex = 0;
					}
					else
					{ 
						startForwardPositionIndex = curveSegmentPoints.Length-2;
						endForwardPositionIndex = curveSegmentPoints.Length-1;
					}
				}

				vectorDistance = Vector3.Distance(curveSegmentPoints[endForwardPositionIndex], curveSegmentPoints[startForwardPositionIndex]);
				Vector3 forwardVector = curveSegmentPoints[endForwardPositionIndex] - curveSegmentPoints[startForwardPositionIndex];

				// Flips the normal when it points away from the anchor's forward direction, so the
				// anchor does not turn around.
				if(Vector3.Angle(normalVector, curvePoints[forCounter].anchor.forward) > 90f)
				{ 
					normalVector *= -1f;
				}

				// Up is the cross of the path direction and the normal, flipped toward world up.
				Vector3 upVector = Vector3.Cross(forwardVector, normalVector);
				if(Vector3.Angle(upVector, Vector3.up) > 90f)
				{ 
					upVector *= -1f;
				}
			 
				if(normalVector != upVector)
				{ 
					// The anchor faces along the normal with the derived up.
					Quaternion endRotation = Quaternion.LookRotation(normalVector, upVector);
					curvePoints[forCounter].anchor.rotation = endRotation;
				}
				
			}
			// The debug line appears only in the editor; when no sample was found, its length is
			// the value from the previous anchor.
			Debug.DrawLine(curvePoints[forCounter].anchor.position, curvePoints[forCounter].anchor.position + (curvePoints[forCounter].anchor.forward * vectorDistance * 2f), Color.blue);
			forCounter++;
		}
	}

	/**
	 * @method GetClosestNormalIndex()
	 * @description gives the index of the closest curve segment point for a given position
	 * @param Vector3 segmentPosition
	 * @returns int
	 */
	public virtual int GetClosestNormalIndex(Vector3 segmentPosition)
	{ 
		int forCounter = 0;
		// Linear scan: an exact match returns at once, ties keep the earlier index, and an empty
		// path returns -1.
		float tempDistance = float.PositiveInfinity;
		int closestIndex = -1;
		forCounter = 0;
		while(forCounter < curveSegmentPoints.Length)
		{ 
			float pointDistance = Vector3.Distance(segmentPosition, curveSegmentPoints[forCounter]);
			if(pointDistance == 0f)
			{ 
				return forCounter;
			}
			else if(pointDistance < tempDistance)
			{ 
				tempDistance = pointDistance;
				closestIndex = forCounter;
			}
			forCounter++;
		}
		if(closestIndex > -1)
		{ 
			return closestIndex;
		}
		return -1;
	}

	
	/**
	 * @method SetPathCurveProjector()
	 * @description sets the pathCurveProjector of this BezierCurveStruct
	 * @param PathCurveProjector _pathCurveProjector
	 */
	public virtual void SetPathCurveProjector(PathCurveProjector _pathCurveProjector)
	{ 
		// Takes effect on the next GetSegmentPoints call.
		this.pathCurveProjector = _pathCurveProjector;
	}
}
