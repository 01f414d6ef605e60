/*
 * Runs a balance-scale puzzle in which one weight is given a Heavy or Light type and all others
 * stay Normal, and the player finds it by comparing groups on the two pans. Each active frame,
 * Update casts the mouse ray, works out which weight, drop position, start collider or hit plane
 * is under the cursor, and turns clicks and drags into selecting, moving and dropping weights
 * through SetSelection and DropSelectedObject. Dropping onto a position registers the weight there
 * and recomputes canMeasure; dropping on the done position grades the answer. DoMeasure sums both
 * pans, tilts the scale and counts each measurement, and DoRight compares that count with
 * perfectMeasureCount. Entering or continuing resets weights and positions, and Setup assigns the
 * odd weight one second later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class LogicScale : Logic {
	public LogicScaleGameType gameType = LogicScaleGameType.Simple;
	/// <summary>
	/// Clicking any of these colliders starts a measurement; Awake hides their renderers, so they
	/// act as invisible click areas.
	/// </summary>
	public Collider[] scaleStartClicks = new Collider[0];
	public Animation scaleAnim;
	public AnimationClip scaleMoveCenter;
	public AnimationClip scaleMoveLeft;
	public AnimationClip scaleMoveRight;
	public Animation stanchionAnim;
	public AnimationClip stanchionAnimClip;
	public AnimationClip stanchionAnimReset;
	public GameObject scaleIcon;
	public System.Action onDoMeasures;
	public float weightPushSpeed = 0.1f;
	public float weightSize = 0.0862f;
	public float minimumMoveDistance = 0.01f;
	public float moveHistorySampleInterval = 0.2f;
	public float moveHistorySampleTime = 0.0f;
	/// <summary>
	/// A drag whose nearest hit is one of these colliders does not move the selected weight that
	/// frame.
	/// </summary>
	public CapsuleCollider[] evadeColliders = new CapsuleCollider[0];
	public float evadeSpeed = 1.0f;
    public string question = "";
	/// <summary>
	/// DoMeasure and CheckMeasure read the left and right pans; dropping a weight on
	/// placingPositionDone submits it as the answer through CheckAnswer.
	/// </summary>
	public ScalePositionHandler placingPositionLeft;
	public ScalePositionHandler placingPositionRight;
	public ScalePositionHandler placingPositionDone;
	/// <summary>
	/// True only when both pans hold the same nonzero number of weights, as set by CheckMeasure; it
	/// gates DoMeasure and the scale icon.
	/// </summary>
	public bool canMeasure = false;
	/// <summary>
	/// Set by a click on a start collider and consumed at the end of the same Update, which starts
	/// one DoMeasure coroutine.
	/// </summary>
	public bool doMeasure = false;
	/// <summary>
	/// Only this object's layer is used: a hit on that layer becomes the drag target when no other
	/// weight is under the cursor.
	/// </summary>
	public GameObject hitplane;
    public WindowQuiz windowQuiz;
	public WindowEvaluate windowEvaluate;
	public float weightMoveSpeed = 10.0f;				// how quickly the weight moves toward it's target
	public float weightColorLerpSpeed = 10.0f;
	public ScaleWeightHandler[] weights = new ScaleWeightHandler[0];
	public ScalePositionHandler[] positions = new ScalePositionHandler[0];

	public ScaleWeightHandler selectedObject;

	/// <summary>
	/// Select blocks the drop-on-click-plane branch for the same click; Drag makes Update move the
	/// weight each frame and drop it when the button is released.
	/// </summary>
	public LogicScaleDragStage dragStage = LogicScaleDragStage.None;

	public CommonClickHandler commonClickHandler;

	public bool clickedOnObjectHandler = false;
	public bool draggedOnObjectHandler = false;
	/// <summary>
	/// Weight under the cursor when the button went down; it is kept until DropSelectedObject
	/// clears it, so later presses don't replace it.
	/// </summary>
	public ScaleWeightHandler objectHandler;
	/// <summary>
	/// Weight under the cursor on any frame the button is not down, and null when the nearest hit
	/// is not a weight.
	/// </summary>
	public ScaleWeightHandler objectHandlerButtonUp;
	/// <summary>
	/// Measurement count that earns Flawless; GetQuestion sets it to 3 or to the value from the
	/// XML.
	/// </summary>
	public int perfectMeasureCount = 0;

	public override void Awake() {
		int i = 0;

		base.Awake();

		this.commonClickHandler = new CommonClickHandler(10.0f, 0.025f);

		// Collects every active ScaleWeightHandler and ScalePositionHandler in the loaded scenes,
		// not just children of this object.
		this.weights = FindObjectsOfType<ScaleWeightHandler>();
		this.positions = FindObjectsOfType<ScalePositionHandler>();

		i = 0;
		for(i = 0; i < this.scaleStartClicks.Length; i++) {
			this.scaleStartClicks[i].GetComponent<Renderer>().enabled = false;
		}
	}

	public override void Start () {
		base.Start ();
	}

	public virtual ScalePositionHandler GetPositionInfo(ScaleWeightHandler weight) {
		return this.GetPositionInfo(weight, Vector3.zero);
	}

	/// <summary>
	/// Casts a ray straight down from point and returns the first unoccupied position whose
	/// collider it hits, in the order RaycastAll returns hits; null when none is hit or all hit
	/// ones are occupied.
	/// </summary>
	public virtual ScalePositionHandler GetPositionInfo(ScaleWeightHandler weight, Vector3 point) {
		int i = 0;
		int j = 0;

		RaycastHit[] _hits = null;

		// Vector3.zero means no point was given, so a real point at the world origin is also
		// replaced by the weight's position.
		if(point == Vector3.zero)
			point = weight.transform.position;

		_hits = Physics.RaycastAll(point, -Vector3.up);

		for(i = 0; i < _hits.Length; i++) {
			if(_hits[i].collider) {
				for(j = 0; j < this.positions.Length; j++) {
					if(_hits[i].collider == this.positions[j].GetComponent<Collider>() && !this.positions[j].IsOccupied())
						return this.positions[j];
				}
			}
		}

		return null;
	}

	public override void Update() {
		int i = 0;
		int j = 0;

		Vector3 _dragPoint = Vector3.zero;

		base.Update();

		kCameraControl _cam = k.cameraManager.GetCurrentCamera();

		if(this.isActive) {
			Ray ray = _cam.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
			RaycastHit[] hits;

			// The click handler is updated before its button flags are read below and reset once
			// at the end of the frame.
			this.commonClickHandler.Update();

			hits = Physics.RaycastAll(ray);

			// nearest tracks the closest hit of any kind, while the other indexes keep the last
			// matching hit in array order, which need not be the closest.
			float d = Mathf.Infinity;
			int nearest = -1;
			int nearestPosition = -1;
			int nearestClickStart = -1;
			int nearestClickEvade = -1;
			
			for(i = 0; i < hits.Length; i++) {
				if(hits[i].collider) {

					if(hits[i].collider.gameObject.layer == this.hitplane.layer)
						nearestClickEvade = i;

					for(j = 0; j < this.positions.Length; j++) {
						if(this.positions[j].clickPlane && this.positions[j].clickPlane == hits[i].collider)
							nearestPosition = i;
 					}

					for(j = 0; j < this.scaleStartClicks.Length; j++) {
						if(this.scaleStartClicks[j] == hits[i].collider)
							nearestClickStart = i;
					}

				    if (hits[i].distance < d) {
				        d = hits[i].distance;
				        nearest = i;
				    }
				}
			}

			if(nearest > -1) {
				if(nearestClickEvade > -1)
					Debug.DrawLine(hits[nearest].point, hits[nearestClickEvade].point + Vector3.up, Color.blue);
				else
					if(nearest > -1)
						Debug.DrawLine(hits[nearest].point, hits[nearest].point + Vector3.up, Color.yellow);
				
				GameObject _selectedObject = hits[nearest].collider.gameObject;

				// objectHandler is captured only on button-down frames while it is empty; on other
				// frames the weight under the cursor is tracked separately.
				if(this.commonClickHandler.leftButton.buttonDown) {
					if(!this.objectHandler)
						this.objectHandler = _selectedObject.GetComponent<ScaleWeightHandler>();
				}
				else {
					this.objectHandlerButtonUp = _selectedObject.GetComponent<ScaleWeightHandler>();
				}
				
				// When the press began on the weight the cursor now rests on, the drag branch
				// below selects and drags it.
				if(this.objectHandler && this.objectHandlerButtonUp && this.objectHandlerButtonUp == this.objectHandler) {
					this.clickedOnObjectHandler = true;
					this.draggedOnObjectHandler = true;
				}

				if(this.commonClickHandler.leftButton.click) {
					if(nearestClickStart > -1)
						this.doMeasure = true;

					// Clicking the selected weight again drops it through DropSelectedObject;
					// clicking any other weight switches the selection to it.
					if(this.objectHandlerButtonUp) {
						if(this.selectedObject) {
							if(this.selectedObject == this.objectHandlerButtonUp) {
								this.dragStage = LogicScaleDragStage.Deselect;
								this.DropSelectedObject();
							}
							else {
								this.dragStage = LogicScaleDragStage.Select;
								this.SetSelection(this.objectHandlerButtonUp, true);
							}
						}
						else {
							this.dragStage = LogicScaleDragStage.Select;
							this.SetSelection(this.objectHandlerButtonUp, true);
						}
					}

					// A click on a position's click plane with a weight already selected drops it
					// at the clicked point, unless this same click just selected a weight.
					if(this.dragStage != LogicScaleDragStage.Select && nearestPosition > -1 && this.selectedObject) {
						this.DropSelectedObject(null, hits[nearestPosition].point);
					}
				}
				else
				if(this.commonClickHandler.leftButton.drag) {
					if(this.clickedOnObjectHandler && this.draggedOnObjectHandler) {
						this.SetSelection(this.objectHandler, true);

						this.dragStage = LogicScaleDragStage.Drag;
					}

					// Hovering another weight raises the drag point by the selected weight's
					// half-height; for example a hit at y 0.4 with extents.y 0.05 gives y 0.45.
					// Otherwise the point on the hit plane is used.
					if(this.selectedObject && hits[nearest].collider != this.selectedObject.GetComponent<Collider>() && _selectedObject.GetComponent<ScaleWeightHandler>()) {
						_dragPoint = hits[nearest].point + Vector3.up * this.selectedObject.GetComponent<Renderer>().bounds.extents.y;
					}
					else
					if(nearestClickEvade > -1) {
						_dragPoint = hits[nearestClickEvade].point;
					}

					// Dragging over an evade collider leaves the weight where it was for this
					// frame.
					if(this.dragStage == LogicScaleDragStage.Drag && !IsEvadeCollider(hits[nearest].collider))
						this.selectedObject.Move(_dragPoint);
				}
			}

			// With neither drag nor click this frame, a weight still in Drag stage is dropped
			// where it is and the stage returns to None.
			if(!this.commonClickHandler.leftButton.drag && !this.commonClickHandler.leftButton.click) {
				if(this.selectedObject && this.dragStage == LogicScaleDragStage.Drag)
					this.DropSelectedObject();

				this.dragStage = LogicScaleDragStage.None;
			}

			// The camera stays frozen while a weight is dragged; once it is frozen and the drag
			// ends, UpdateDesiredVariables is called before it is unfrozen.
			if(this.selectedObject && this.dragStage == LogicScaleDragStage.Drag) {
				_cam.freezed = true;
			}
			else {
				if(_cam.freezed) {
					_cam.UpdateDesiredVariables();
					_cam.freezed = false;
				}
			}

			kCameraOrbit _camOrbit = _cam.GetComponent<kCameraOrbit>();

			if(_camOrbit) {
				Vector3 _updatedPosition = _camOrbit.GetUpdatedPosition();
				Quaternion _updatedRotation = _camOrbit.GetUpdatedRotation();

				Debug.DrawLine(_updatedPosition, _updatedPosition + _updatedRotation * Vector3.forward, Color.yellow);
			}

			this.commonClickHandler.Reset();

			// The coroutine runs up to its first wait at once; clearing the flag means one click
			// starts one measurement.
			if(this.doMeasure) {
				this.StartCoroutine(this.DoMeasure());
				this.doMeasure = false;
			}

			if(this.scaleIcon && this.scaleIcon.GetComponent<Renderer>())
				this.scaleIcon.GetComponent<Renderer>().enabled = canMeasure;
		}
	}

	public virtual bool IsEvadeCollider(Collider coll) {
		int i = 0;

		for(i = 0; i < this.evadeColliders.Length; i++) {
			if(this.evadeColliders[i] == coll)
				return true;
		}

		return false;
	}

	public override void DoWhatNext () {
        this.ResetWindows();
	}

	/// <summary>
	/// Does nothing unless canMeasure is true. Each measurement adds one to the score before the
	/// pans are read, so the score counts measurements taken.
	/// </summary>
	public virtual IEnumerator DoMeasure() {
		int i = 0;

		if(this.canMeasure) {
			this.logicControl.scores.current++;
			this.windowQuiz.SetScores(0, 0, this.logicControl.scores.current, 0);

			if(this.stanchionAnim) {
				this.stanchionAnim.clip = this.stanchionAnimClip;
				this.stanchionAnim.Play();
			}

			yield return new WaitForSeconds(0.3f);

			if(this.placingPositionLeft && this.placingPositionRight) {
				float _weightLeft = 0.0f;

				// Normal counts 1, Light 0.5 and Heavy 1.5; for example Normal plus Heavy on the
				// left is 2.5 against 2.0 for two Normal on the right, so the left clip plays, and
				// equal sums play the center clip.
				for(i = 0; i < this.placingPositionLeft.placedWeights.Length; i++) {
					if(this.placingPositionLeft.placedWeights[i].weightType == LogicScaleWeightType.Normal)
						_weightLeft += 1.0f;

					if(this.placingPositionLeft.placedWeights[i].weightType == LogicScaleWeightType.Light)
						_weightLeft += 0.5f;

					if(this.placingPositionLeft.placedWeights[i].weightType == LogicScaleWeightType.Heavy)
						_weightLeft += 1.5f;

				}

				float _weightRight = 0.0f;
				
				for(i = 0; i < this.placingPositionRight.placedWeights.Length; i++) {
					if(this.placingPositionRight.placedWeights[i].weightType == LogicScaleWeightType.Normal)
						_weightRight += 1.0f;
					
					if(this.placingPositionRight.placedWeights[i].weightType == LogicScaleWeightType.Light)
						_weightRight += 0.5f;
					
					if(this.placingPositionRight.placedWeights[i].weightType == LogicScaleWeightType.Heavy)
						_weightRight += 1.5f;
					
				}

				if(this.scaleAnim) {
					if(_weightLeft > _weightRight) {
						if(this.scaleMoveLeft) {
							this.scaleAnim.clip = this.scaleMoveLeft;
							this.scaleAnim.Play();
						}
					}
					else
					if(_weightLeft < _weightRight) {
						if(this.scaleMoveRight) {
							this.scaleAnim.clip = this.scaleMoveRight;
							this.scaleAnim.Play();
						}
					}
					else {
						if(this.scaleMoveCenter) {
							this.scaleAnim.clip = this.scaleMoveCenter;
							this.scaleAnim.Play();
						}
					}
				}
			}

			// After two seconds both animations go back to their reset and center clips, whatever
			// the tilt was.
			yield return new WaitForSeconds(2);

			this.stanchionAnim.clip = this.stanchionAnimReset;
			this.stanchionAnim.Play();
			this.scaleAnim.clip = this.scaleMoveCenter;
			this.scaleAnim.Play();
		}
	}

	public virtual void DropSelectedObject() {
		DropSelectedObject(null);
	}

	public virtual void DropSelectedObject(ScalePositionHandler positionUnder) {
		DropSelectedObject(positionUnder, Vector3.zero);
	}

	/// <summary>
	/// Drops the selected weight on positionUnder, or on the free position found below dropPoint or
	/// below the weight; without a position the weight goes back to its reset position. Either way
	/// the selection and press state are cleared.
	/// </summary>
	public virtual void DropSelectedObject(ScalePositionHandler positionUnder, Vector3 dropPoint) {
		int i = 0;

		Vector3 _desiredPoint = Vector3.zero;
		Vector3 _rayPoint = Vector3.zero;

		RaycastHit[] _hits = null;

		if(!positionUnder && this.selectedObject)
			positionUnder = GetPositionInfo(this.selectedObject, dropPoint);

		if(positionUnder) {

			// With a support plane, the landing point is where a downward ray meets that plane; if
			// the ray misses it, no move is issued but the weight is still added to the position.
			if(positionUnder.supportPlane) {

				if(dropPoint != Vector3.zero)
					_rayPoint = dropPoint;
				else
					_rayPoint = this.selectedObject.transform.position;

				_hits = Physics.RaycastAll(_rayPoint, -Vector3.up);

				for(i = 0; i < _hits.Length; i++) {
					if(_hits[i].collider && _hits[i].collider == positionUnder.supportPlane) {
						_desiredPoint = new Vector3(_hits[i].point.x, this.selectedObject.transform.position.y, _hits[i].point.z);

						// Path example: dropPoint (1,0.5,2), weight height 0.8 and plane hit
						// (1.02,0,2.01) give (1,0.5,2), then (1.02,0.8,2.01), then (1.02,0,2.01);
						// without a dropPoint the path starts at the second point.
						Vector3[] _points = new Vector3[0];

						if(dropPoint != Vector3.zero)
							_points = _points.Concat(new Vector3[] { dropPoint }).ToArray();

						_points = _points.Concat(new Vector3[] { _desiredPoint }).ToArray();
						_points = _points.Concat(new Vector3[] { _hits[i].point }).ToArray();

						this.selectedObject.Move(_points);

						break;
					}
				}

			}
			else {
				// Without a support plane the weight moves to the position's transform, going
				// first through dropPoint or through a point above the position at the weight's
				// current height.
				_desiredPoint = new Vector3(positionUnder.transform.position.x, this.selectedObject.transform.position.y, positionUnder.transform.position.z);
				
				if(dropPoint != Vector3.zero)
					this.selectedObject.Move(new Vector3[] { dropPoint, positionUnder.transform.position });
				else
					this.selectedObject.Move(new Vector3[] { _desiredPoint, positionUnder.transform.position });
			}

			// After the weight is registered, placing it on the done position grades it, and
			// canMeasure decides whether the quiz button shows Next or Waiting.
			positionUnder.AddWeight(this.selectedObject);

			if(positionUnder == this.placingPositionDone)
				this.CheckAnswer(this.selectedObject);

			this.CheckMeasure();

			if(this.canMeasure)
				this.windowQuiz.SetButtonState(QuizButtonState.Next);
			else
				this.windowQuiz.SetButtonState(QuizButtonState.Waiting);
		}
		else {
			if(this.selectedObject)
				this.selectedObject.ResetPosition();
		}

		// Clearing objectHandler and the flags lets the next button-down capture a new weight.
		this.SetSelection(this.selectedObject, false);

		this.objectHandler = null;
		this.clickedOnObjectHandler = false;
		this.draggedOnObjectHandler = false;
	}

	/// <summary>
	/// Any weight that is not Normal counts as right, so both Heavy and Light answers pass.
	/// </summary>
	public virtual void CheckAnswer(ScaleWeightHandler weight) {
		if(weight.weightType != LogicScaleWeightType.Normal)
			this.DoRight();
		else
			this.DoWrong();

        this.windowEvaluate.Show();
	}

	/// <summary>
	/// Counts non-null entries in each pan; 2 and 2 gives canMeasure true, while 3 and 2 or 0 and 0
	/// gives false.
	/// </summary>
	public virtual void CheckMeasure() {
		int i = 0;

		int _left = 0;
		int _right = 0;

		if(this.placingPositionLeft) {
			for(i = 0; i < this.placingPositionLeft.placedWeights.Length; i++) {
				if(this.placingPositionLeft.placedWeights[i])
					_left ++;
			}
		}

		if(this.placingPositionRight) {
			for(i = 0; i < this.placingPositionRight.placedWeights.Length; i++) {
				if(this.placingPositionRight.placedWeights[i])
					_right ++;
			}
		}

		this.canMeasure = (_left == _right) && _left > 0;
	}

	/// <summary>
	/// The given weight gets _selection and all others get false, so at most one is highlighted; a
	/// null weight changes nothing. Selecting also copies the move and color speeds onto the
	/// weight.
	/// </summary>
	public virtual void SetSelection(ScaleWeightHandler weight, bool _selection) {
		int i = 0;

		if(weight) {
			for(i = 0; i < this.weights.Length; i++) {
				if(this.weights[i] == weight)
					this.weights[i].SetSelection(_selection);
				else
					this.weights[i].SetSelection(false);
			}
			
			if(_selection) {
				this.selectedObject = weight;
				
				weight.moveSpeed = this.weightMoveSpeed;
				weight.colorLerpSpeed = this.weightColorLerpSpeed;
			}
			else {
				this.selectedObject = null;
			}
		}
	}

	/// <summary>
	/// Resets the score, the quiz button and perfectMeasureCount, then reads the task text for
	/// gameType from the XML node at xmlChildIndex; question stays ??? when no child matches.
	/// </summary>
	public virtual void GetQuestion() {
		int i = 0;

		this.logicControl.scores.current = 0;
		this.windowQuiz.ResetScores();
		this.windowQuiz.SetButtonState(QuizButtonState.Waiting);
		this.perfectMeasureCount = 3;

		this.question = "???";

		XMLNode _node = kData.language.dataXML.children[this.xmlChildIndex];

		if(_node != null) {
			for(i = 0; i < _node.children.Length; i++) {
				if(_node.children[i] != null && _node.children[i].HasAttribute("nolang_feladat_id")) {

					// Each task child with nolang_measure_count overwrites perfectMeasureCount
					// until the match is reached, so a value from an earlier child carries over to
					// a match that has none.
					if(_node.children[i].HasAttribute("nolang_measure_count"))
						this.perfectMeasureCount = System.Convert.ToInt32(_node.children[i].attributes["nolang_measure_count"]);

					// The attribute is compared with the enum name of gameType, such as Simple or
					// LightOnly.
					if(_node.children[i].attributes["nolang_feladat_id"] == this.gameType.ToString()) {
						this.question = _node.children[i].attributes["feladat"];
						
						break;
					}
				}
			}
		}
	}

	public override void ResetLogic () {
        base.ResetLogic();
	}

	public override void ResetData () {
		base.ResetData ();

	}

	public override void ResetWindows ()
	{
		base.ResetWindows();

		this.ResetWindowQuiz();
	}

	public virtual void ResetWindowQuiz()
	{
        if (this.windowQuiz)
        {
            this.windowQuiz.SetQuestion("");
            this.windowQuiz.Hide();
        }
	}
	
	/// <summary>
	/// windowEvaluate must hold a WindowEvaluateScale or the cast throws; DoRight and DoWrong make
	/// the same cast.
	/// </summary>
	public virtual void ResetWindowEvaulate()
	{
		if(this.windowEvaluate) {
            ((WindowEvaluateScale)this.windowEvaluate).SetResult(LogicScaleGameResult.None);
			this.windowEvaluate.Hide();
		}
	}

	public override void DoEnterLogic(bool needReset) {
		base.DoEnterLogic (needReset);

		this.ResetWeights();
		this.ResetPositions();

		// Setup waits a second, so GetQuestion, ShowQuestion and CheckMeasure run first, with
		// positions still as ResetPositions left them.
		this.StartCoroutine(this.Setup());

		this.GetQuestion();
		this.ShowQuestion();
		this.CheckMeasure();
	}

	public override void DoContinueLogic() {
		base.DoContinueLogic();
		
		this.ResetWeights();
		this.ResetPositions();

		this.StartCoroutine(this.Setup());

		this.GetQuestion();
		this.ShowQuestion();
		this.CheckMeasure();
	}

	public virtual IEnumerator Setup() {
		yield return new WaitForSeconds(1.0f);

		// Weights get their types before positions pick up the weights resting on them.
		this.SetupWeights();
		this.SetupPositions();
	}

	public virtual void ShowQuestion() {
        if (this.windowQuiz)
        {
            this.windowQuiz.SetQuestion(this.question);
            this.windowQuiz.Show();
        }
    }

	public virtual void ResetWeights() {
		int i = 0;

		for(i = 0; i < this.weights.Length; i++) {
			this.weights[i].moveHistory = new Vector3[0];
			this.weights[i].Reset();
		}
	}

	public virtual void SetupWeights() {
		int i = 0;

		for(i = 0; i < this.weights.Length; i++) {
			if(this.weights[i]) {
				this.weights[i].weightType = LogicScaleWeightType.Normal;
				this.weights[i].logic = this;
			}
		}

		// Random.Range with ints excludes the upper bound, so _find is an index from 0 to
		// Length-1, and that one weight becomes the odd one.
		int _find = Random.Range(0, this.weights.Length);

		_find = Mathf.Clamp(_find, 0, this.weights.Length-1);

		// Simple makes it Heavy, LightOnly makes it Light, and any other game type picks Heavy or
		// Light with even odds.
		if(this.gameType == LogicScaleGameType.Simple)
			this.weights[_find].weightType = LogicScaleWeightType.Heavy;
		else
		if(this.gameType == LogicScaleGameType.LightOnly)
			this.weights[_find].weightType = LogicScaleWeightType.Light;
		else {
			float _weightType = Random.Range(0.0f, 1.0f);
			
			if(_weightType >= 0.5f)
				this.weights[_find].weightType = LogicScaleWeightType.Heavy;
			else
				this.weights[_find].weightType = LogicScaleWeightType.Light;
		}
	}

	public virtual void SetupPositions() {
		int i = 0;
		int j = 0;

		for(i = 0; i < this.positions.Length; i++) {
			this.positions[i].SetLogic(this);

			for(j = 0; j < this.weights.Length; j++) {
				// A weight within 0.05 units of a position counts as resting on it; the break adds
				// at most one weight per position.
				if(Vector3.Distance(this.weights[j].transform.position, this.positions[i].transform.position) < 0.05f) {
					this.positions[i].AddWeight(this.weights[j]);

					break;
				}
			}
		}
	}

	public virtual void ResetPositions() {
		int i = 0;
		
		for(i = 0; i < this.positions.Length; i++) {
			this.positions[i].Reset();
		}

		this.placingPositionDone.Reset();
		this.placingPositionLeft.Reset();
		this.placingPositionRight.Reset();
	}

	public override void DoExitLogic(bool needReset) {
		isActive = false;

		if(needReset) {
			this.ResetLogic();
		}
	}

	public override void DoGetCurrentQuestion () {
		base.DoGetCurrentQuestion ();
	}

	public override void DoStartCurrentQuestion () {
		base.DoStartCurrentQuestion ();

		if (allNodes != null && currentNode != null) {
			DoShowQuestion();
		}
	}
	
	public override void DoRight ()
	{
		base.DoRight();

        if (this.isActive)
        {
			// Example with perfectMeasureCount 3: score 2 gives Lucky, 3 gives Flawless, 4 or more
			// gives Good.
			if(this.logicControl.scores.current < this.perfectMeasureCount)
				((WindowEvaluateScale)this.windowEvaluate).SetResult(LogicScaleGameResult.Lucky);
			else
			if(this.logicControl.scores.current == this.perfectMeasureCount)
				((WindowEvaluateScale)this.windowEvaluate).SetResult(LogicScaleGameResult.Flawless);
			else
				((WindowEvaluateScale)this.windowEvaluate).SetResult(LogicScaleGameResult.Good);
        }

	}

	public override void DoWrong ()
	{
		base.DoWrong();

        if (this.isActive)
        {
            ((WindowEvaluateScale)this.windowEvaluate).SetResult(LogicScaleGameResult.Wrong);
        }
	}

	public virtual void ObjectClick(GameObject objectReference) {
        if (this.isActive == true)
        {
            print("click: " + objectReference.name);
        }
        else
        {
            Debug.LogWarning("ObjectClick() called on inactive logic");
            return;
        }
    }

    public virtual void DoShowQuestion() {

        DoShowQuestion(0);

    }

    public virtual void DoShowQuestion(int shuffle) {

        this.ShowQuestion();

    }

	public virtual void OnScaleQuizNextClicked() {
		// DoMeasure still does nothing here when canMeasure is false.
		this.StartCoroutine(this.DoMeasure());
	}

    public override void OnLanguageChanged()
    {
        base.OnLanguageChanged();

        if (this.isActive && this.windowQuiz && this.windowQuiz.enabled)
        {
            // GetQuestion also resets the score and quiz button, so a language change during play
            // restarts the measurement count.
            this.GetQuestion();
            this.DoShowQuestion();
        }
    }
}
