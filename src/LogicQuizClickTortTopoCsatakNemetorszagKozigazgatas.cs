/*
 * Extends a click quiz with a set of extra colliders that are switched off while the quiz logic is
 * entered and back on when it exits. In play mode, Awake builds a list for each click object of
 * its own GameObject and every child renderer's GameObject, with their original colors. Update
 * then raycasts from the current camera under the mouse and picks the nearest hit. It tints
 * hovered click colliders, sends clicks to info or game handling, reopens the info window shortly
 * after it closes, and flashes listed objects. Outside play mode, Update runs one-shot tasks set
 * from the inspector.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class LogicQuizClickTortTopoCsatakNemetorszagKozigazgatas : LogicQuizClickTortTopoCsatak {

	/// <summary>
	/// Disabled by DoEnterLogic and re-enabled by DoExitLogic.
	/// </summary>
	public Collider[] excludedColliders = new Collider[0];

	private Color tempColor;
	/// <summary>
	/// The info window's enabled state from the previous frame, used to catch the frame it closes.
	/// </summary>
	private bool windowInfoEnabled;
	/// <summary>
	/// Seconds left before closed info content is shown again.
	/// </summary>
	private float windowInfoDisabledTimer;

	public override void Awake() {
		int i = 0;
		cameraLinkManager = FindObjectOfType(typeof(CameraLinkManager)) as CameraLinkManager;
		if (Application.isPlaying) {
			commonClickHandler = new CommonClickHandler(10f, 0.025f);
			for (i = 0; i < clickObjects.Length; i++) {
				clickObjects[i].index = i;
				if (clickObjects[i] != null && clickObjects[i].gameObject) {
					// The root object's renderer goes first. GetComponentsInChildren also returns
					// renderers on the root itself. Both arrays grow in the same order, so
					// objects[j] pairs with originalObjectColors[j].
					clickObjects[i].objects = new GameObject[0];
					clickObjects[i].objects = clickObjects[i].objects.Concat(new GameObject[] { clickObjects[i].gameObject}).ToArray();
					clickObjects[i].originalObjectColors = new LogicQuizClickObjectColorData[0];
					clickObjects[i].originalObjectColors = clickObjects[i].originalObjectColors.Concat(new LogicQuizClickObjectColorData[] { new LogicQuizClickObjectColorData(clickObjects[i].gameObject.GetComponent<Renderer>())}).ToArray();
					Renderer[] renderers = clickObjects[i].gameObject.GetComponentsInChildren<Renderer>();
					for (int j = 0; j < renderers.Length; j++) {
						Renderer renderer = renderers[j];
						clickObjects[i].objects = clickObjects[i].objects.Concat(new GameObject[] { renderer.gameObject}).ToArray();
						clickObjects[i].originalObjectColors = clickObjects[i].originalObjectColors.Concat(new LogicQuizClickObjectColorData[] { new LogicQuizClickObjectColorData(renderer)}).ToArray();
					}
				}
			}
			// Play starts with click colliders off and click meshes hidden.
			SetCollidersEnabled(false);
			HideClickMeshes();
		} else {
			UpdateReferences();
		}
	}

	public override void DoEnterLogic(bool needReset) {
		base.DoEnterLogic(needReset);
		SetExcludedCollidersEnabled(false);
	}

	public virtual void SetExcludedCollidersEnabled(bool state) {
		int i = 0;
		for (i = 0; i < excludedColliders.Length; i++) {
			excludedColliders[i].enabled = state;
		}
	}

	public override void DoExitLogic(bool needReset) {
		base.DoExitLogic(needReset);
		SetExcludedCollidersEnabled(true);
	}

	/// <summary>
	/// Uses the first parameter as a GameObject and shows content for the first click object built
	/// on it. With no match, infoId stays unchanged.
	/// </summary>
	public virtual void SwitchContent(object[] _params) {
		int i = 0;
		GameObject gameobj = null;
		if (_params.Length > 0) {
			gameobj = _params[0] as GameObject;
		}
		for (i = 0; i < this.clickObjects.Length; i++) {
			if(this.clickObjects[i].gameObject == gameobj) {
				this.infoId = i;
				this.SwitchContent(true);
				return;
			}
		}
	}

	public override void Update() {
		int i = 0;
		int j = 0;
		int k = 0;
		if(!this.dataLoaded && kData.language.dataXML != null)
			{
				this.dataLoaded = true;
			}
		// Runs the next step once an answer is rated and no feedback is pending.
		if (!feedback && answerRating != QuizRating.Pending) {
			DoWhatNext();
		}
		if (Application.isPlaying && commonClickHandler != null) {
			if (isActive) {
				kCameraControl cameraControl = global::k.cameraManager.GetCurrentCamera();
				RaycastHit[] hits = null;
				// RaycastAll respects the camera's culling mask but returns hits unsorted, so the
				// loop keeps the nearest one. For hits at distances 5 and 3, hitIndex points to
				// the one at 3.
				hits = Physics.RaycastAll(cameraControl.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), Mathf.Infinity, cameraControl.GetComponent<Camera>().cullingMask);
				float distance = Mathf.Infinity;
				int hitIndex = -1;
				for (i = 0; i < hits.Length; i++) {
					RaycastHit hit = hits[i];
					if (hit.collider && hit.distance < distance) {
						distance = hit.distance;
						hitIndex = i;
					}
				}
				// Only when highlighting is on: the hovered click collider gets
				// highlightColliderAlpha and all others get defaultColliderAlpha.
				if (highlightColliderAlpha > 0) {
					foreach (LogicQuizClickObjectData clickObject in this.clickObjects) {
						tempColor = clickObject.click.gameObject.GetComponent<Renderer>().material.color;
						if ((hitIndex > -1) && hits[hitIndex].collider && hits[hitIndex].collider != null && hits[hitIndex].collider == clickObject.click) {
							tempColor.a = highlightColliderAlpha;
						} else {
							tempColor.a = defaultColliderAlpha;
						}
						clickObject.click.gameObject.GetComponent<Renderer>().material.color = tempColor;
					}
				}
				commonClickHandler.Update();
				// Clicks count only while the camera is not flying and the quiz is clickable.
				if (commonClickHandler.leftButton.click) {
					if (cameraControl && !cameraControl.IsFlying()) {
						if(this.clickable){
							// Info mode: a click on empty space sets infoId to -1 before the
							// content is switched.
							if (type == LogicQuizClickTortTopoCsatakGameType.Info) {
								if (hitIndex > -1) {
									this.infoId = GetInfoId(hits[hitIndex].collider);
								} else {
									this.infoId = -1;
								}
								this.SwitchContent(true);
							} else {
								if (type == LogicQuizClickTortTopoCsatakGameType.Game) {
									if (hitIndex > -1) {
										// Game mode needs a hit on a known click object and at
										// least one right answer. A wrong answer also moves to the
										// camera of the first right object after
										// cameraSwitchDelay.
										if (rightClickObjects.Length > 0) {
											int clickObjectIndex = GetClickObjectIndexByCollider(hits[hitIndex].collider);
											if (clickObjectIndex > -1) {
												LogicQuizClickObjectData clickObject = this.clickObjects[clickObjectIndex];
												if (IsClickObjectInArray(clickObject, rightClickObjects)) {
													DoRight(rightClickObjects);
												} else {
													DoWrong(rightClickObjects, clickObject);
													if (rightClickObjects[0] != null) {
														if (rightClickObjects[0].camera) {
															StartCoroutine(DoSwitchCamera(rightClickObjects[0].camera.name, cameraSwitchDelay));
														}
													}
												}
												// After any answered click, the question text is
												// refreshed and the colliders are turned off.
												windowQuiz.SetQuestion((verticalSpace ? "\n" : "") + GetQuestion(allNodes, currentNode, true) + (verticalSpace ? "\n" : ""));
												SetCollidersEnabled(false);
											}
										}
									}
								}
							}
						}
					}
				}
				// Cleared every frame so a click cannot carry into the next frame.
				commonClickHandler.Reset();

				if (windowInfo && hideAndShow && infoId > -1) {
					// On the frame the window closes, a 0.5 s timer starts. The content is
					// reopened once it has run down, and hideAndShow is then cleared.
					if (!windowInfo.enabled && windowInfoEnabled) {
						windowInfoDisabledTimer = 0.5f;
					}
					windowInfoEnabled = windowInfo.enabled;
					if (!windowInfo.enabled) {
						if (windowInfoDisabledTimer <= 0) {
							this.SwitchContent(type == LogicQuizClickTortTopoCsatakGameType.Info);
							hideAndShow = false;
						}
						windowInfoDisabledTimer -= Time.deltaTime;
					}
				}
				SetSolutionCamera();
			}
			for (i = 0; i < flashingIndexes.Length; i++) {
				// t swings between 0.1 and 0.9, so colors never fully reach the flash color or the
				// original. At Time.time 1.0, PingPong gives 0.6, so t is 0.7 and the color is
				// closer to the original.
				float t = Mathf.PingPong(Time.time, 0.8f) + 0.1f;
					for (j = 0; j < clickObjects[flashingIndexes[i]].objects.Length; j++) {
						for (k = 0; k < clickObjects[flashingIndexes[i]].objects[j].GetComponent<Renderer>().materials.Length; k++) {
							// Colors are only written when the stored color count matches the
							// renderer's current material count.
							if ((clickObjects[flashingIndexes[i]].originalObjectColors[j].materialColor.Length == clickObjects[flashingIndexes[i]].objects[j].GetComponent<Renderer>().materials.Length)) {
								clickObjects[flashingIndexes[i]].objects[j].GetComponent<Renderer>().materials[k].color = Color.Lerp(clickObjects[flashingIndexes[i]].flashObjectColor, clickObjects[flashingIndexes[i]].originalObjectColors[j].materialColor[k], t);
							}
						}
					}
			}
		} else {
			// Inspector flags work as one-shot triggers and are cleared after running.
			if (edit.createReferences) {
				CreateReferences();
				edit.createReferences = false;
			}

			if (setAllColor) {
				SetAllColor();
				setAllColor = false;
			}
			// Each entry's label is its material name followed by the names of its renderers.
			foreach (LogicQuizClickTortTopoCsatakColorData colorData in this.colorData) {
				if (colorData.material) {
					colorData.name = colorData.material.name;
				}
				foreach (Renderer r in colorData.renderers) {
					colorData.name = colorData.name + " " + r.name;
				}
			}
		}
		// Once the language XML is loaded, click objects are built from child xmlChildIndex. This
		// is retried every frame while none exist.
		if(Application.isPlaying && kData.language.dataXML != null && kData.language.dataXML.children[xmlChildIndex] != null && clickObjects.Length == 0) {
			allNodes = kData.language.dataXML.children[xmlChildIndex];
			GetClickObjects();
		}
	}
}
