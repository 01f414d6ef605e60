/*
 * Runs a click-on-the-object quiz: in play mode Awake pairs each configured click object with the
 * renderers under its mesh and stores their material colors. DoShowQuestion reads the current
 * node's click attributes to build the correct answers, either as a flat set or as an ordered
 * queue of steps. Update ray-casts each left click from the current camera, maps the nearest hit
 * collider back to a click object and judges it; judged objects are tinted and added to
 * flashingIndexes, which Update then pulses every frame. ResetObjects restores the stored colors,
 * re-enables colliders and clears the flashing list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;
using System;

[Serializable]
[ExecuteInEditMode]
public class LogicQuizClickImageGyerekszoba : LogicQuiz {
	
	/// <summary>
	/// Node attribute whose value lists click collider names, split on the first character of
	/// clickAttributeNameDelimiter. When it is absent, numbered variants (name + "1", name + "2",
	/// ...) define a queue of steps.
	/// </summary>
	public string clickAttributeName = "nolang_click";
	public string clickAttributeNameDelimiter = ";";
	/// <summary>
	/// Base name of the title attribute that GetQuestion appends when includeClickTitle is true;
	/// queue steps add their 1-based step number to it.
	/// </summary>
	public string clickTitleAttributeName = "nev";
	/// <summary>
	/// Seconds to wait before switching to the first correct object's camera after a wrong answer
	/// in non-queue mode.
	/// </summary>
	public float cameraSwitchDelay = 1.0f;

	public Texture2D baseImage;

	/// <summary>
	/// Tint for correct objects; the flashing loop in Update blends from this color toward each
	/// material's original color.
	/// </summary>
	public Color rightColor = new Color(50f/255f, 180f/255f, 50f/255f, 1f);
	public Color wrongColor = new Color(180f/255f, 50f/255f, 50f/255f, 1f);

	public LogicQuizClickObjectDataGyerekszoba[] clickObjects = new LogicQuizClickObjectDataGyerekszoba[0];
	public LogicQuizClickEditGyerekszoba edit = new LogicQuizClickEditGyerekszoba();

	private string questionAttributeName = "kerdes";

	/// <summary>
	/// Correct answers for the current question, rebuilt in DoShowQuestion. In queue mode it holds
	/// one synthetic entry with queue set, whose queueIndexes give the clickObjects indexes for
	/// each step.
	/// </summary>
	private LogicQuizClickObjectDataGyerekszoba[] rightClickObjects = new LogicQuizClickObjectDataGyerekszoba[0];

	/// <summary>
	/// Indexes into clickObjects that are currently pulsing; FlashObject appends to it, so an index
	/// can appear twice, and ResetObjects empties it.
	/// </summary>
	private int[] flashingIndexes = new int[0];

	private CommonClickHandler commonClickHandler;
	/// <summary>
	/// Set in non-queue DoShowQuestion to the last matching clickObjects entry; after an answer its
	/// image becomes the second texture shown.
	/// </summary>
	private int currentIndex;

	public static string version = "1.0.1";
	
	#region MonoBehaviours
	// Use this for initialization
	public override void Awake() {
		// ExecuteInEditMode makes Awake run in the editor too, so all runtime setup is limited to
		// play mode.
		if(Application.isPlaying) {
			base.Awake();

			commonClickHandler = new CommonClickHandler(10f, 0.025f);

			for(int c = 0; c < clickObjects.Length; c++) {
				// https://answers.unity.com/questions/1023796/rendersetcolormaterialpropertyblock-destroying-com.html

				clickObjects[c].index = c;
				if(clickObjects[c] != null && (bool)clickObjects[c].gameObject) {
					clickObjects[c].objects = new GameObject[0];
					clickObjects[c].originalObjectColors = new LogicQuizClickObjectColorDataGyerekszoba[0];

					// Takes renderers on the object and all of its children; objects[i] and
					// originalObjectColors[i] are filled together and stay parallel, which
					// ResetObjects and the flashing loop rely on.
					Component[] renderers = clickObjects[c].gameObject.GetComponentsInChildren<Renderer>();

					foreach(Renderer renderer in renderers) {
						clickObjects[c].objects = clickObjects[c].objects.Concat(new GameObject[] { renderer.gameObject }).ToArray();
						clickObjects[c].originalObjectColors = clickObjects[c].originalObjectColors.Concat(new LogicQuizClickObjectColorDataGyerekszoba[] { new LogicQuizClickObjectColorDataGyerekszoba(renderer) }).ToArray();
					}
				}
			}

			// Colliders stay off until ResetObjects enables them when the logic is entered,
			// continued or reset.
			SetCollidersEnabled(false);

			HideClickMeshes();
		}
	}

	public virtual void HideClickMeshes() {
		for(int c = 0; c < clickObjects.Length; c++) {
			// Hides the click collider's own renderer only when it sits on a separate object from
			// the mesh, so the visible mesh itself is never hidden.
			if(clickObjects[c] != null && (bool)clickObjects[c].gameObject && (bool)clickObjects[c].click &&
				clickObjects[c].gameObject != clickObjects[c].click.gameObject &&
				(bool)clickObjects[c].click.GetComponent<Renderer>()) {
				
				clickObjects[c].click.GetComponent<Renderer>().enabled = false;
			}
		}
	}

	/// <summary>
	/// Edit-time pairing: each direct child of meshParent is matched to the direct child of
	/// clickParent named clickPrefix + mesh name that has a Collider, e.g. prefix "click_" and mesh
	/// "Ball" match "click_Ball". Meshes without a match are left out, and the previous
	/// clickObjects list is discarded first.
	/// </summary>
	public virtual void CreateReferences() {
		clickObjects = new LogicQuizClickObjectDataGyerekszoba[0];

		GameObject[] meshes = new GameObject[0];
		GameObject[] clicks = new GameObject[0];

		if(edit.meshParent) {
			Component[] transforms;

			transforms = edit.meshParent.GetComponentsInChildren<Transform>();

			foreach(Transform child in transforms) {
				// GetComponentsInChildren returns the parent and every descendant; this test keeps
				// only direct children.
				if(edit.meshParent.transform != child && child.parent == edit.meshParent.transform) {
					meshes = meshes.Concat(new GameObject[] { child.gameObject }).ToArray();
				}
			}
		}

		if(edit.clickParent) {
			Component[] transforms;

			transforms = edit.clickParent.GetComponentsInChildren<Transform>();

			foreach(Transform child in transforms) {
				if(edit.clickParent.transform != child && child.parent == edit.clickParent.transform) {
					clicks = clicks.Concat(new GameObject[] { child.gameObject }).ToArray();
				}
			}
		}

		int meshIndex = 0;
		int clickIndex = 0;
		if(edit.meshParent && edit.clickParent) {
			for(meshIndex = 0; meshIndex < meshes.Length; meshIndex++) {
				for(clickIndex = 0; clickIndex < clicks.Length; clickIndex++) {
					if((edit.clickPrefix + meshes[meshIndex].name == clicks[clickIndex].name) && 
						clicks[clickIndex].GetComponent<Collider>()) {
						
						LogicQuizClickObjectDataGyerekszoba clickObject = new LogicQuizClickObjectDataGyerekszoba();
						clickObject.gameObject = meshes[meshIndex];
						clickObject.click = clicks[clickIndex].GetComponent<Collider>();
						clickObjects = clickObjects.Concat(new LogicQuizClickObjectDataGyerekszoba[] { clickObject }).ToArray();
						// The first matching click object wins; later ones with the same name are
						// ignored.
						break;
					}
				}
			}
		}
	}
	#endregion
	#region Overrides
	/// <summary>
	/// Entering and continuing both restore colors and colliders and return to the main camera.
	/// </summary>
	public override void DoEnterLogic (bool needReset){
		base.DoEnterLogic(needReset);

		ResetObjects();
		ResetCamera();
	} // DoEnterLogic
	
	public override void DoContinueLogic (){
		base.DoContinueLogic();

		ResetObjects();
		ResetCamera();
	} // DoContinueLogic
	
	public override void DoGetCurrentQuestion (){
		base.DoGetCurrentQuestion();
	} // DoGetCurrentQuestion
	
	public override void DoStartCurrentQuestion (){
		base.DoStartCurrentQuestion();
	} // DoStartCurrentQuestion
	#endregion
	#region Custom
	/// <summary>
	/// Does nothing when no mainCamera is assigned.
	/// </summary>
	public virtual void ResetCamera() {
		if(mainCamera) {
			DoSwitchCamera(mainCamera.name);
		}
	}

	public virtual void SetCollidersEnabled(bool _enabled) {
		for(int c = 0; c < clickObjects.Length; c++) {
			if(clickObjects[c].click) {
				clickObjects[c].click.enabled = _enabled;
			}
		}
	}
	#endregion
	#region Update
	/**
	 * Update function
	 * */
	public override void Update () {
			if(Application.isPlaying) {
			base.Update();
			
			if(isActive) {
				commonClickHandler.Update();
				
				// Click
				if(commonClickHandler.leftButton.click) {
					kCameraControl currentCamera = k.cameraManager.GetCurrentCamera();
					RaycastHit[] hits = null;

					// The ray runs from the mouse position through the current camera and only
					// hits layers in that camera's culling mask; RaycastAll does not sort its
					// hits, so the loop below finds the closest one.
					hits = Physics.RaycastAll(currentCamera.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), Mathf.Infinity, currentCamera.GetComponent<Camera>().cullingMask);

					float hitDistance = Mathf.Infinity;
					int hitIndex = -1;

					// iterate through all hit objects
					for(int m = 0; m < hits.Length; m++) {
						RaycastHit hit = hits[m];
						// if hit object has a collider and is closer than the closest hit object
						if(hit.collider && hit.distance < hitDistance) {
							hitDistance = hit.distance;
							hitIndex = m;
						}
					}
					
					// Clicks are ignored when nothing was hit or no correct answers have been set
					// up for the question.
					if(hitIndex > -1 && rightClickObjects.Length > 0) {
						// Check what have been clicked
						int clickIndex = GetClickObjectIndexByCollider(hits[hitIndex].collider);
						// If we have indeed clicked on an object, not something else that is also part of the level
						if(clickIndex > -1) {
							Texture2D[] textures = new Texture2D[0];

							LogicQuizClickObjectDataGyerekszoba clickObject = clickObjects[clickIndex];

							// hitIndex could be greater than rightClickObjects if rightClickObject is queue, 
							// that's why we check the length of rightClickObjects and check queue or not
							if(rightClickObjects.Length == 1 && rightClickObjects[0].queue) {
								LogicQuizClickObjectDataGyerekszoba queueObj = rightClickObjects[0];

								int hitQueueIndex = 0;
								// Steps are walked in order, and the first one whose list is still
								// non-empty is the current step, because completed steps are
								// emptied. Any object in that step completes it. E.g. with steps
								// [2,5] then [7]: clicking 5 flashes 2 and 5, disables their
								// colliders and clears step 0; the next click is judged against
								// [7], the last step, so it calls DoRight.
								for(int i = 0; i < queueObj.queueIndexes.Length; i++) {
									if(queueObj.queueIndexes[i].list.Length > 0) {
										hitQueueIndex = i;

										LogicQuizClickObjectDataGyerekszoba[] correctObjects = new LogicQuizClickObjectDataGyerekszoba[0];
										for(int j = 0; j < queueObj.queueIndexes[hitQueueIndex].list.Length; j++) {
											correctObjects = correctObjects.Concat(new LogicQuizClickObjectDataGyerekszoba[] { 
												clickObjects[queueObj.queueIndexes[hitQueueIndex].list[j]] }).ToArray();
										}
										
										if(IsClickObjectInArray(clickObject, correctObjects)) {
											if(i == queueObj.queueIndexes.Length - 1) {
												for(int j = 0; j < correctObjects.Length; j++) {
													FlashObject(correctObjects[j], rightColor, GetClickObjectIndexByCollider(correctObjects[j].click));
												}
												
												base.DoRight();
												SetCollidersEnabled(false);
												break;
											} else {
												for(int j = 0; j < correctObjects.Length; j++) {
													FlashObject(correctObjects[j], rightColor, GetClickObjectIndexByCollider(correctObjects[j].click));
													correctObjects[j].click.enabled = false;
												}
												
												// empty it so it's not checked later again
												queueObj.queueIndexes[hitQueueIndex].list = new int[0];
												break;
											}
										} else {
											// A wrong click flashes the current step's correct
											// objects green and the clicked one red, then ends the
											// question.
											for(int j = 0; j < correctObjects.Length; j++) {
												FlashObject(correctObjects[j], rightColor, GetClickObjectIndexByCollider(correctObjects[j].click));
											}
											FlashObject(clickObject, wrongColor, clickIndex);
											
											base.DoWrong();
											SetCollidersEnabled(false);
											break;
										}
									}
								}
								
								// Builds the 1-based numbers of every step up to the current one,
								// e.g. hitQueueIndex 1 gives [1,2]; GetQuestion reads them only
								// when includeClickTitle is true.
								int[] queueIndexes = new int[0];
								for(int i = 0; i <= hitQueueIndex; i++) {
									queueIndexes = queueIndexes.Concat(new int[] { i + 1 }).ToArray();
								}
								
								windowQuiz.SetQuestion("\n" + GetQuestion(allNodes, currentNode, false, queueIndexes) + "\n");

								textures = textures.Concat(new Texture2D[] { baseImage }).ToArray();
								textures = textures.Concat(new Texture2D[] { clickObjects[currentIndex].image }).ToArray();
								(windowQuiz.GetComponent<WindowQuizClickImage>() as WindowQuizClickImage).SetImage(textures);
							} else {
								// Non-queue mode: clicking any one of the correct objects counts
								// as right, and every correct object flashes either way.
								if(IsClickObjectInArray(clickObject, rightClickObjects)) {
									DoRight(rightClickObjects);
								} else {
									DoWrong(rightClickObjects, clickObject);
									if(rightClickObjects[0] != null && (bool)rightClickObjects[0].camera) {
										StartCoroutine(DoSwitchCamera(rightClickObjects[0].camera.name, cameraSwitchDelay));
									}
								}

								windowQuiz.SetQuestion("\n" + GetQuestion(allNodes, currentNode, false) + "\n");

								textures = textures.Concat(new Texture2D[] { baseImage }).ToArray();
								textures = textures.Concat(new Texture2D[] { clickObjects[currentIndex].image }).ToArray();
								(windowQuiz.GetComponent<WindowQuizClickImage>() as WindowQuizClickImage).SetImage(textures);

								// Only one answer is accepted per question until ResetObjects
								// re-enables the colliders.
								SetCollidersEnabled(false);
							}
						}
					}
				}
				commonClickHandler.Reset();
				
				// Flashing
				for(int i = 0; i < flashingIndexes.Length; i++) {
					// PingPong over 0.8 plus 0.1 keeps lerp between 0.1 and 0.9, so the color
					// never fully reaches the flash or the original color; one full cycle takes
					// 1.6 seconds.
					float lerp = Mathf.PingPong(Time.time, 0.8f) + 0.1f;
					for(int j = 0; j < clickObjects[flashingIndexes[i]].objects.Length; j++) {
						for(int k = 0; k < clickObjects[flashingIndexes[i]].objects[j].GetComponent<Renderer>().materials.Length; k++) {
							// Recolors only when the stored color count matches the renderer's
							// material count; otherwise that renderer is left as it is.
							if(clickObjects[flashingIndexes[i]].originalObjectColors[j].materialColor.Length == 
								clickObjects[flashingIndexes[i]].objects[j].GetComponent<Renderer>().materials.Length) {
								clickObjects[flashingIndexes[i]].objects[j].GetComponent<Renderer>().materials[k].color = Color.Lerp(
									clickObjects[flashingIndexes[i]].flashObjectColor, 
									clickObjects[flashingIndexes[i]].originalObjectColors[j].materialColor[k], 
									lerp);
							}
						}
					}
				}
			}
		} else if(edit.createReferences) {
			// In edit mode createReferences works as a one-shot trigger and is cleared after the
			// rebuild.
			CreateReferences();
			edit.createReferences = false;
		}
		
	} // Update

	/// <summary>
	/// Compares by reference, not by contents.
	/// </summary>
	public virtual bool IsClickObjectInArray(LogicQuizClickObjectDataGyerekszoba clickObject, LogicQuizClickObjectDataGyerekszoba[] array) {
		for(int i = 0; i < array.Length; i++) {
			if(array[i] == clickObject) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns -1 when no click object owns the collider, e.g. when level geometry was hit.
	/// </summary>
	public virtual int GetClickObjectIndexByCollider(Collider collider) {
		for(int c = 0; c < clickObjects.Length; c++) {
			if(clickObjects[c].click == collider) {
				return c;
			}
		}

		return -1;
	}

	public virtual bool IsStringInArray(string s, string[] array) {
		for(int i = 0; i < array.Length; i++) {
			if(array[i] == s) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Array overloads judge against a set of objects; the int overloads below take clickObjects
	/// indexes directly.
	/// </summary>
	public virtual void DoRight(LogicQuizClickObjectDataGyerekszoba[] rightClickObjects) {
		base.DoRight();
		
		FlashRight(rightClickObjects);
	}
	
	public virtual void FlashRight(LogicQuizClickObjectDataGyerekszoba[] rightClickObjects) {
		for(int i = 0; i < rightClickObjects.Length; i++) {
			// Entries without a collider are skipped, since their index could not be looked up.
			if(rightClickObjects[i].click) {
				FlashObject(rightClickObjects[i], rightColor, GetClickObjectIndexByCollider(rightClickObjects[i].click));
			}
		}
	}
	
	public virtual void DoWrong(LogicQuizClickObjectDataGyerekszoba[] rightClickObjects, LogicQuizClickObjectDataGyerekszoba wrongClickObject) {
		base.DoWrong();

		FlashRight(rightClickObjects);
		
		if(wrongClickObject.click) {
			FlashObject(wrongClickObject, wrongColor, GetClickObjectIndexByCollider(wrongClickObject.click));
		}
	}

	public virtual void DoRight(int clickObjectRight) {
		base.DoRight();
		
		FlashObject(clickObjects[clickObjectRight], rightColor, clickObjectRight);
	}

	public virtual void DoWrong(int clickObjectRight, int clickObjectWrong) {
		base.DoWrong();

		FlashObject(clickObjects[clickObjectRight], rightColor, clickObjectRight);
		FlashObject(clickObjects[clickObjectWrong], wrongColor, clickObjectWrong);
	}

	public virtual void ResetObjects() {
		for(int c = 0; c < clickObjects.Length; c++) {
			// https://answers.unity.com/questions/1023796/rendersetcolormaterialpropertyblock-destroying-com.html
			if(clickObjects[c] != null && (bool)clickObjects[c].gameObject) {
				for(int o = 0; o < clickObjects[c].objects.Length; o++) {
					// Restores the colors captured in Awake; objects and originalObjectColors
					// share their indexes.
					SetMaterialColor(clickObjects[c].objects[o].GetComponent<Renderer>(), clickObjects[c].originalObjectColors[o]);
				}
			}
		}

		SetCollidersEnabled(true);

		flashingIndexes = new int[0];
	}

	public virtual void SetMaterialColor(Renderer renderer, LogicQuizClickObjectColorDataGyerekszoba colorData) {
		// Stops at the shorter of the material list and the stored color list.
		for(int i = 0; i < renderer.materials.Length && i < colorData.materialColor.Length; i++) {
			renderer.materials[i].color = colorData.materialColor[i];
		}
	}

	public virtual void FlashObject(LogicQuizClickObjectDataGyerekszoba clickObject, Color color, int clickObjectIndex) {
		for(int i = 0; i < clickObject.objects.Length; i++) {
			// Renderer.material gives an instanced copy and only the first material is set here;
			// the flashing loop in Update tints all of the renderer's materials.
			clickObject.objects[i].GetComponent<Renderer>().material.color = color;
		}
		
		clickObject.flashObjectColor = color;
		flashingIndexes = flashingIndexes.Concat(new int[] { clickObjectIndex }).ToArray();
	}
	
	/////////////////////////////////////////////////////////
	// Custom Functions
	/////////////////////////////////////////////////////////
	public virtual string GetQuestion(XMLNode allNodes, XMLNode currentNode) {
		return GetQuestion(allNodes, currentNode, false);
	}
	
	public virtual string GetQuestion(XMLNode allNodes, XMLNode currentNode, bool includeClickTitle) {
		return GetQuestion(allNodes, currentNode, includeClickTitle, new int[0]);
	}
	
	/// <summary>
	/// Joins the question attribute of allNodes and then of currentNode. With includeClickTitle,
	/// titles follow a blank line; e.g. queueIndexes [1,2] reads the title name + "1" and + "2",
	/// with a newline between them, and the block is added only if at least one title exists.
	/// </summary>
	public virtual string GetQuestion(XMLNode allNodes, XMLNode currentNode, bool includeClickTitle, int[] queueIndexes) {
		string q = "";
		
		if(allNodes.HasAttribute(questionAttributeName)) {
			q += allNodes.attributes[questionAttributeName];
		}
		
		if(currentNode.HasAttribute(questionAttributeName)) {
			q += currentNode.attributes[questionAttributeName];
		}
		
		if(includeClickTitle) {
			bool found = false;
			string title = "\n\n";
			
			if(queueIndexes.Length > 0) {
				for(int i = 0; i < queueIndexes.Length; i++) {
					if(currentNode.HasAttribute(clickTitleAttributeName + queueIndexes[i].ToString())) {
						found = true;
						title += currentNode.attributes[clickTitleAttributeName + queueIndexes[i].ToString()];
					}
					
					if(i < queueIndexes.Length - 1) {
						title += "\n";
					}
				}
			} else {
				if(currentNode.HasAttribute(clickTitleAttributeName)) {
					found = true;
					title += currentNode.attributes[clickTitleAttributeName];
				}
			}
			
			if(found) {
				q += title;
			}
		}
		
		return q;
	}

	/**
	 * Show question
	 * */
	public override IEnumerator DoShowQuestion (int shuffle){
		// Polls every half second until a current node is set, logging on each wait.
		while(currentNode == null) {
			yield return new WaitForSeconds(0.5f);
			Debug.Log("!currentNode");
		}
			
		if(windowQuiz && gotNodes && currentNode != null) {
			rightClickObjects = new LogicQuizClickObjectDataGyerekszoba[0];

			Texture2D texture = null;

			// Not queue
			if(currentNode.HasAttribute(clickAttributeName)) {
				// Only the first character of the delimiter string is used for splitting.
				string[] objectNames = currentNode.attributes[clickAttributeName].Split(new char[] { clickAttributeNameDelimiter[0] });
				for(int c = 0; c < clickObjects.Length; c++) {
					if(clickObjects[c] != null && clickObjects[c].click && IsStringInArray(clickObjects[c].click.name, objectNames)) {
						rightClickObjects = rightClickObjects.Concat(new LogicQuizClickObjectDataGyerekszoba[] { clickObjects[c] }).ToArray();

						// When several objects match, texture and currentIndex come from the last
						// one.
						texture = clickObjects[c].image;
						currentIndex = c;
					}
				}
			} 
			// Queue
			else {
				LogicQuizClickObjectDataGyerekszoba clickObjectQueue = new LogicQuizClickObjectDataGyerekszoba();
				clickObjectQueue.queue = true;

				// Steps must be numbered from 1 without gaps; the first missing number ends the
				// list, and at most 99 steps are read.
				for(int i = 1; i < 100; i++) {
					if(currentNode.HasAttribute(clickAttributeName + i)) {
						string[] objectNames = currentNode.attributes[clickAttributeName + i].Split(new char[] { clickAttributeNameDelimiter[0] });
						// A step is added even if none of its names match, leaving an empty list
						// that Update treats as already done.
						clickObjectQueue.queueIndexes = clickObjectQueue.queueIndexes.Concat(new LogicQuizClickObjectQueueIndexDataGyerekszoba[] { new LogicQuizClickObjectQueueIndexDataGyerekszoba() }).ToArray();
						for(int j = 0; j < clickObjects.Length; j++) {
							if(clickObjects[j].click && IsStringInArray(clickObjects[j].click.name, objectNames)) {
								clickObjectQueue.queueIndexes[clickObjectQueue.queueIndexes.Length - 1].list = clickObjectQueue.queueIndexes[clickObjectQueue.queueIndexes.Length - 1].list.Concat(new int[] { j }).ToArray();
							}
						}
					} else {
						break;
					}
				}

				rightClickObjects = rightClickObjects.Concat(new LogicQuizClickObjectDataGyerekszoba[] { clickObjectQueue }).ToArray();
			}

			windowQuiz.SetQuestion("\n" + GetQuestion(allNodes, currentNode) + "\n");
			(windowQuiz.GetComponent<WindowQuizClickImage>() as WindowQuizClickImage).SetImage(new Texture2D[] { baseImage, texture });
	
			DoShowScore();
			
			// Shows the window only when it is hidden or fading out.
			if(!windowQuiz.enabled || windowQuiz.GetFadingState() == GUIFadingState.FadingOut)
			windowQuiz.Show();
		}
		
		if (feedback){
			feedback.PrepareFeedback();
		}
	} // DoShowQuestion
	
	/////////////////////////////////////////////////////////
	// OnClicks
	/////////////////////////////////////////////////////////
	public virtual void ObjectClick(object[] _params) {
		// Takes the target from the first element of the parameter array.
		GameObject objectReference = _params[0] as GameObject;
		ObjectClick(objectReference);
	}
	
	/// <summary>
	/// Only logs the click; answers are judged by the raycast in Update.
	/// </summary>
	public override void ObjectClick(GameObject objectReference){
		if(isActive){
			print("click: " + objectReference.name);
		}else{
			Debug.LogWarning("ObjectClick() called on inactive logic");
		}
	} // ObjectClick
	
	public override void ResetLogic (){
		base.ResetLogic();
		
		// Resetting the logic also restores object colors and colliders and stops flashing.
		ResetObjects();
	} // ResetLogic
	
	public override void ResetData (){
		base.ResetData();
	} // ResetData
	
	public override void ResetWindows (){
		base.ResetWindows();
	} // ResetWindows
	
	public override void ResetWindowQuiz (){
		base.ResetWindowQuiz();
	} // ResetWindowQuiz
	#endregion
}
