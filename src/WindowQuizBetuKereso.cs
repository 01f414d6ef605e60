/*
 * A letter-sound quiz window: clicking the picture plays the current question's letter sound, and
 * the footer shows progress and a Next or Evaluate button. Awake loads the task text from the
 * language XML, and LoadCurrentAudios builds a shuffled list of letter sounds that ContentImage
 * and PlaySound index by currentQuestion. PlayAudio swaps usedImage between the sound-on and
 * sound-off textures, and Update forwards each change to the hierarchy component cached by
 * SetGUIHierarchyWindow. A left-to-right Evaluate click sets restartInbound, and Update then
 * restarts either at once or, for game data 0, once the camera transition heads to menuGameCamera.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
[ExecuteInEditMode] 
public class WindowQuizBetuKereso : WindowQuiz
{
		public LogicDragAndDropAlphabet logicDragAndDropAlphabet;
		public LogicBetuKeresoAlphabet logicBetuKeresoAlphabet;
		public GameDataManagerAlphabet gameDataManager;

		/// <summary>
		/// Index of the child node in kData.language.dataXML whose leiras attribute becomes
		/// taskDescription.
		/// </summary>
		public int xmlChildIndex = 1;
	
        public String taskDescription = "";
	
        protected int imageBorder = 5;
	
        protected Rect desiredImageRect = new Rect(0, 0, 0, 0);
	
        public Texture2D image;
	
        public String soundName;
	
        public float gameTime;

        public bool playSounds;

        public GUIStyle imageStyle;
        public GUIStyle buttonStyle;
		public GUIStyle questionStyle;

        public Texture2D usedImage;

        public Texture2D soundImageOn;
        public Texture2D soundImageOff;

		/// <summary>
		/// Sounds of letters 0 to the selected index in letter order; its length is the question
		/// total shown when gameDataIndex is not 0.
		/// </summary>
		public GameObject[] characterSounds;

		/// <summary>
		/// Shuffled letter indices; entry n says which letter sound question n plays.
		/// </summary>
		public int[] randomCharacterSoundsIndex;

		/// <summary>
		/// Sounds in shuffled order, indexed by currentQuestion when the picture is clicked.
		/// </summary>
		public GameObject[] randomCharacterSounds;

		public kCameraControl menuGameCamera;

		public TransitionStruct currentTransition;

        float alpha = 1;
	
		XMLNode dataNode;

		/// <summary>
		/// Last image pushed to the hierarchy component, so Update sends only changes.
		/// </summary>
		Texture2D lastUsedImage;

		/// <summary>
		/// Set by an Evaluate click in the left-to-right footer; Update then runs DoRestartClick
		/// and clears it.
		/// </summary>
		bool restartInbound = false;

		protected GUIHierarchyWindowQuizBetuKereso guiHierarchyWindowQuizBetuKereso;
	
 		public WindowQuizBetuKereso()
        {
		}
		
		public override void Awake()
        {
			base.Awake();
			
			AwakeEditor();
		}
		
        // Use this for initialization
		public virtual void AwakeEditor() {
            // Starts with the sound-off texture; the first Update sees it differ from
            // lastUsedImage and pushes it.
            usedImage = soundImageOff;

            // Without loaded language XML the inspector value of taskDescription stays.
            if(kData.language.dataXML != null) {
				dataNode = kData.language.dataXML.children[xmlChildIndex];
				
				if(dataNode.HasAttribute("leiras"))
                {
					taskDescription = dataNode.attributes["leiras"];
				}
			}
		}
		
		public override void Update()
        {
			base.Update();

			if(restartInbound)
            {
				// For game data 0 the restart waits until the current transition targets
				// menuGameCamera with a smoothTime above 0.5; other data restart on the next
				// frame.
				if(gameDataManager.gameDataIndex == 0)
				{
					currentTransition = k.cameraManager.GetCurrentTransition();
					if(menuGameCamera != null && currentTransition != null && (currentTransition.toCamera == menuGameCamera) && currentTransition.smoothTime > 0.5f)
					{
						DoRestartClick();
						restartInbound = false;
					}
				}
				else
				{
					DoRestartClick();
					restartInbound = false;
				}
			}

			// OnLanguageChanged clears questionUpdated, so a language switch refreshes the
			// question here and the flag is set again below.
			if(!questionUpdated)
            {
				SetQuestion(taskDescription);
			}
			
			// Refreshes title and question while textsUpdated is false, and also sends the
			// question to the hierarchy component when one is cached.
			if(!textsUpdated)
            {
				GetWindowTitle();
				SetQuestion(taskDescription);

				Debug.Log("<color=white>" + gameObject.name + " SetQuestion(" + taskDescription + ");  </color>");

				if(guiHierarchyWindowQuizBetuKereso != null)
				{
					guiHierarchyWindowQuizBetuKereso.SetQuestion(taskDescription, true);
				}
				
				textsUpdated = true;
			}
			
			if(!questionUpdated)
            {
				questionUpdated = true;
			}

			// PlayAudio only swaps usedImage, and this reference comparison forwards each swap
			// once.
			if(usedImage != lastUsedImage)
            {
				guiHierarchyWindowQuizBetuKereso.SetImage(usedImage);
				lastUsedImage = usedImage;
			}
		}
	
		public virtual void SetSoundName(String _soundName)
        {
			soundName = _soundName;
		}
		
		public virtual void SetImage(Texture2D _image)
        {
			image = _image;
		}
		
		public virtual void SetTime(float _gameTime)
        {
			gameTime = _gameTime;
		}
	
		protected override void ContentQuiz(Rect rect, bool isRTL, Event eventReference)
        {
            questionStyle = GUI.skin.GetStyle("Quiz Game Question Label");

            // Runs first so imageStyle.fixedHeight matches the current image before the height is
            // summed; with no usedImage it keeps its earlier value.
            ContentImage(rect, isRTL, eventReference);
			
			int targetHeight = 0;
			
			// Quiz Question
			targetHeight += questionStyle.margin.top;
			// Measured at the full content width, the same width ContentImage gives the question
			// label.
			int labelHeight = Mathf.FloorToInt(questionStyle.CalcHeight(new GUIContent(question), rect.width));
			targetHeight += labelHeight + questionStyle.margin.bottom;

            targetHeight = Mathf.FloorToInt(imageStyle.fixedHeight + targetHeight);

            if (!heightUpdated)
            {
				// Example: margins 5 and 5, label 40 and image 96 give 146; with header 40, footer
				// 60 and padding 10 and 10 the window height is 40 + 60 + 10 + 10 + 146 + 4 = 270.
				// It is set only while heightUpdated is false.
				int targetHeightWithPixelPerfectBounds = Mathf.FloorToInt(headerStyle.fixedHeight + footerStyle.fixedHeight + contentStyle.padding.top + contentStyle.padding.bottom + targetHeight + (1 * 4));

				SetSize(width, targetHeightWithPixelPerfectBounds);

				heightUpdated = true;
			}
		}

		/// <summary>
		/// A coroutine, so it runs only through StartCoroutine. selectedIndex must be at least 0,
		/// since the first shuffled sound is played after a one second wait.
		/// </summary>
		public virtual IEnumerator LoadCurrentAudios(int selectedIndex)
		{
			int i = 0;
			var j = 0;

			characterSounds = new GameObject[]{};
			randomCharacterSoundsIndex = new int[]{};
			randomCharacterSounds = new GameObject[]{};
			
			// Inclusive bound: selectedIndex 2 gives three sounds and the indices 0, 1, 2.
			for (i = 0; i <= selectedIndex; i++) {
				characterSounds = characterSounds.Concat(new GameObject[] {logicBetuKeresoAlphabet.letterStruct[i].sound}).ToArray();
				randomCharacterSoundsIndex = randomCharacterSoundsIndex.Concat(new int[] {i}).ToArray();
			}
			
            // Example: if Randomize returns 2, 0, 1, the loop below yields the sounds of letters
            // 2, 0 and 1.
            randomCharacterSoundsIndex = logicDragAndDropAlphabet.Randomize(randomCharacterSoundsIndex);

			for (i = 0; i < randomCharacterSoundsIndex.Length; i++) {
				// Finds the sound whose position equals the shuffled index; break stops after the
				// single match.
				for (j = 0; j < characterSounds.Length; j++) {
					if ((randomCharacterSoundsIndex[i] == j)) {
						randomCharacterSounds = randomCharacterSounds.Concat(new GameObject[] {characterSounds[j]}).ToArray();

						break;
					}
				}
			}

			yield return new WaitForSeconds(1f);

			StartCoroutine(PlayAudio(randomCharacterSounds[0]));
		}

		public virtual void ContentImage(Rect rect, bool isRTL, Event eventReference)
        {
            if (usedImage) {
				imageStyle = GUI.skin.GetStyle("box");

                imageStyle.normal.background = usedImage;
                imageStyle.border = new RectOffset(0,0,0,0);
			    // Scales the picture to three quarters of its size times kGlobals.skinSize;
			    // ContentQuiz reads fixedHeight for the window height.
			    imageStyle.fixedHeight = usedImage.height * kGlobals.skinSize * 0.75f;
				imageStyle.fixedWidth = usedImage.width * kGlobals.skinSize * 0.75f;

				GUILayout.BeginVertical();
				GUILayout.FlexibleSpace();

				GUILayout.Label(question, questionStyle, GUILayout.Width(rect.width));

				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();

                GUILayoutOption[] style = new GUILayoutOption[] { GUILayout.Width(imageStyle.fixedWidth), GUILayout.Height(imageStyle.fixedHeight) };

                // The picture is drawn as a button; a click replays the sound for the current
                // question.
                if (GUILayout.Button("", imageStyle, style))
                {
                    StartCoroutine(PlayAudio(randomCharacterSounds[currentQuestion]));
                }

                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();

                GUILayout.EndVertical();
            }
		}

        public void PlaySound()
        {
            StartCoroutine(PlayAudio(randomCharacterSounds[currentQuestion]));
        }

        /// <summary>
        /// Shows the sound-on image if playback started, then after 1.1 seconds returns to
        /// sound-off only if the clip has ended, so a longer clip keeps the on image.
        /// </summary>
        public virtual IEnumerator PlayAudio(GameObject characterSound)
        {
            characterSound.GetComponent<AudioSource>().Play();

			if(characterSound.GetComponent<AudioSource>().isPlaying)
            {
                usedImage = soundImageOn;
            }

            yield return new WaitForSeconds(1.1f);

            if(!characterSound.GetComponent<AudioSource>().isPlaying)
            {
            usedImage = soundImageOff;

            }
        }
		
		protected override void Footer(Rect rect, bool isRTL, Event eventReference)
        {
            GUIStyle scoreLabel = GUI.skin.GetStyle("Quiz Game Score Label");
            GUIStyle stateButton = GUI.skin.GetStyle("Quiz State Button");
			
			GUILayout.BeginArea(rect);
			GUILayout.BeginHorizontal();

            // texts
            if (isRTL)
            {
                // Right-to-left order puts the button first and the score after it; here Evaluate
                // restarts at once, with no camera switch.
                if (GUILayout.Button(new GUIContent(GetButtonTexture(buttonState)), "Quiz State Button"))
				{
				    if(buttonState == QuizButtonState.Next)
                    {
                        DoNextClick();
                    }
                    else if(buttonState == QuizButtonState.Evaluate)
                    {
                        DoRestartClick();
			        }
                }
				
				GUILayout.Box("", "Quiz State Button Separator");
				
				GUILayout.BeginVertical();
				GUILayout.FlexibleSpace();
				
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();					
				// Each number is converted on its own and joined with the slash; the total here is
				// maxQuestion, not the counts used in the other branch.
				GUILayout.Label(kConverter.TextToRTL((currentQuestion + 1) + "") + "/" + kConverter.TextToRTL("" + maxQuestion), scoreLabel);
				GUILayout.Box("", "Quiz Game Score Icon All");
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
				
				GUILayout.FlexibleSpace();
				GUILayout.EndVertical();
			}
            else
            {
                GUILayout.BeginVertical();
                GUILayout.FlexibleSpace();
                
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                GUILayout.Box("", "Quiz Game Score Icon All");
                // Game data 0 counts against selectedCubeIndex + 1; other data against the number
                // of loaded sounds.
                if(gameDataManager.gameDataIndex == 0)
                {
                    GUILayout.Label((currentQuestion + 1) + "" + "/" + (logicDragAndDropAlphabet.selectedCubeIndex + 1), scoreLabel);
                }
                else
                {
                    GUILayout.Label((currentQuestion + 1) + "" + "/" + characterSounds.Length, scoreLabel);
                }
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                
                GUILayout.FlexibleSpace();
                GUILayout.EndVertical();
                
                GUILayout.Box("", "Quiz State Button Separator");
                
                if (GUILayout.Button(new GUIContent(GetButtonTexture(buttonState)), "Quiz State Button"))
                {
                    if(buttonState == QuizButtonState.Next)
									{
                        DoNextClick();
                    }
                    else if(buttonState == QuizButtonState.Evaluate)
                    {
					    // For game data 0 the camera returns to menuGameCamera first, and Update
					    // restarts once that transition matches.
					    if(gameDataManager.gameDataIndex == 0)
					    {
					    	logicBetuKeresoAlphabet.DoSwitchCamera(menuGameCamera.name);
					    }

						restartInbound = true;
                    }
                }
            }
            
			GUILayout.EndHorizontal();
			GUILayout.EndArea();
		}
		
		public override void OnLanguageChanged(object[] _params)
        {
			base.OnLanguageChanged(_params);
			
			UpdateQuestion();
			// Makes the next Update call SetQuestion with taskDescription again.
			questionUpdated = false;
		}
		
		public override void SetGUIHierarchyWindow(GUIHierarchyWindow _guiHierarchyWindow)
        {
			base.SetGUIHierarchyWindow(_guiHierarchyWindow);
			
			// Caches the specific component from the window's GameObject; Update uses it to push
			// the question text and the current image.
			guiHierarchyWindowQuizBetuKereso = _guiHierarchyWindow.gameObject.GetComponent<GUIHierarchyWindowQuizBetuKereso>();
		}
		
		public override Type GetGUIHierarchyWindowType()
        {
			// The hierarchy component type that SetGUIHierarchyWindow looks up on the window's
			// GameObject.
			return typeof(GUIHierarchyWindowQuizBetuKereso);
		}
}
