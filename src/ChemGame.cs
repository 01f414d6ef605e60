/*
 * Runs a paint-by-type game over a 3D molecule. gameData groups atom objects by type; the player
 * picks a type from an on-screen menu and clicks atoms, and an atom is revealed only when the
 * picked type's colour equals its own type's colour. Update is the hub: it runs whole-model _Fill
 * fades, handles one-shot control flags and animates the last clicked atom, then calls
 * RefreshMenu, UpdateCameras and, while playing, UpdateClickHandler for raycasting, hover
 * highlighting and a 3D cursor. StartGame and StopGame both go through ResetGame, which rebuilds
 * the tables that map clicked collider names back to atoms. When every atom is revealed, DoEndGame
 * scores the atoms that were revealed without a wrong click. In edit mode Update instead rebuilds
 * gameData from the scene hierarchy for each type whose update flag is set.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// ExecuteInEditMode makes Awake, Update and OnGUI run in the editor too, which is what drives the
/// hierarchy rebuild branch of Update; the Application.isPlaying checks keep play-only work out of
/// the editor.
/// </summary>
[Serializable]
[ExecuteInEditMode]
public class ChemGame : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;
    /// <summary>
    /// Set true only by StartGame and false by StopGame and DoEndGame; it gates clicks, hover work,
    /// cursor visibility and the end-of-game check.
    /// </summary>
    [HideInInspector]
    public bool isPlaying;

    /// <summary>
    /// One-shot request flags read in Update; each flag is cleared after its action runs.
    /// </summary>
    public ChemGameControlClass controls;
    /// <summary>
    /// One entry per atom type; the array index is the type ID stored in each atom and in
    /// selectedTypeID, and each entry's color is the colour its atoms must be painted with.
    /// </summary>
    public AtomTypeContainerClass[] gameData;
    /// <summary>
    /// When true, an atom's label renderer is enabled once the atom is revealed and its blink
    /// finishes, or sooner if another atom is clicked first.
    /// </summary>
    public bool showTextInGame;
    /// <summary>
    /// If left unassigned, UpdateCameras fills it from the camera manager.
    /// </summary>
    public kCameraControl gameCamera;
    
    /// <summary>
    /// Read only by the edit-mode rebuild in Update; only its direct children count as atoms.
    /// </summary>
    public GameObject atomsParent;
    /// <summary>
    /// Read only by the edit-mode rebuild; its direct children are matched to atoms by distance.
    /// </summary>
    public GameObject textsParent;

    public GameObject cursorObj;
    BoxCollider hitPlane;
    
    /// <summary>
    /// Distance from the hit point toward the camera at which the cursor is placed; Awake
    /// overwrites it from the hit plane's local z when a hit plane exists.
    /// </summary>
    public float cursorDistance = 0.025f;

    public ChemGameClickMenuClass menuHandler = new ChemGameClickMenuClass();
    /// <summary>
    /// Both speeds scale elapsed seconds before the blink curve is sampled, so a blink lasts about
    /// 1/speed seconds: about 0.33 s for a wrong click and 1 s for a right one with these defaults.
    /// </summary>
    public float blinkSpeedWrong = 3;
    public float blinkSpeedRight = 1;
    public AnimationCurve blinkCurveRight;
    public AnimationCurve blinkCurveWrong;

    /// <summary>
    /// Both tables map a GameObject name to its AtomContainerClass, for atoms and for rods. Click
    /// and hover look up the hit collider's object name here, so names must be unique across all
    /// types.
    /// </summary>
    public Hashtable nameTable = new Hashtable();
    public Hashtable rodNameTable = new Hashtable();

    /// <summary>
    /// Screen rectangle of the menu, rebuilt by RefreshMenu and tested against Input.mousePosition.
    /// A mouse inside it freezes the camera and suppresses hover highlighting.
    /// </summary>
    Rect windowRect = new Rect(0, 0, 0, 0);
    Vector2 lastMousePosition = Vector2.zero;
    
    /// <summary>
    /// Set by ResetGame to the total number of atoms. revealedCount counts matching clicks, and
    /// equality of the two while playing ends the game.
    /// </summary>
    public int atomCount;
    public int revealedCount;
    
    /// <summary>
    /// Index of the language XML child whose hibas, helyes and vege attributes supply the three
    /// evaluation texts.
    /// </summary>
    public int XMLChildNum;
    
    /// <summary>
    /// Enables the hover part of UpdateClickHandler: cursor tracking and tinting, plus the fill
    /// preview of the atom under the mouse.
    /// </summary>
    public bool onMouseBlink = true;
    /// <summary>
    /// Pixel amount used to offset the evaluation text and the menu icons, scaled by
    /// kGlobals.skinSize or by the icon size.
    /// </summary>
    int shadowSize = 6;
    
    /// <summary>
    /// Index into gameData of the type the player paints with; ResetGame sets it back to 0, and
    /// RefreshMenu bolds and enlarges the menu item whose atomContainerTypeID equals it.
    /// </summary>
    [HideInInspector]
    public int selectedTypeID;
    
    /// <summary>
    /// Atom of the most recent click while its blink runs; Update releases it when the blink
    /// completes, and a new click finalizes it early.
    /// </summary>
    AtomContainerClass animatedAtom;
    /// <summary>
    /// Time.time of that click, the zero point of the blink curve.
    /// </summary>
    float blinkStart;
    
    bool lastButtonDown;
    /// <summary>
    /// ChemGameEvaluate found in the scene during Awake; it may be null, and every use checks it
    /// first.
    /// </summary>
    ChemGameEvaluate windowErtekeles;
    /// <summary>
    /// Evaluation texts reloaded from the language data every frame: ShowAnswer shows sHelyes after
    /// a matching click, sHibas after a wrong one, and sVege once the game has ended.
    /// </summary>
    string sHibas;
    string sHelyes;
    string sVege;

    Vector3 lastCameraPosition;
    
    /// <summary>
    /// Pixels added on every side of windowRect; 0 leaves it equal to the menu bounds.
    /// </summary>
    int windowRectBorder = 0;
    
    /// <summary>
    /// Supplies the leftButton.click flag that UpdateClickHandler reacts to; its Reset is called at
    /// the end of each handled frame.
    /// </summary>
    CommonClickHandler commonClickHandler;
    GameObject clickedObject;

    public virtual void Awake()
    {
        var i = 0;
        nameTable.Clear();
        // The window object, hit-plane setup, StopGame and rod colliders are set up only in play
        // mode, because ExecuteInEditMode also calls Awake in the editor.
        if (Application.isPlaying)
        {
            windowChemGame = new GameObject("windowChemGame").AddComponent<WindowChemGame>();
            windowChemGame.transform.SetParent(transform);
            windowChemGame.windowType = WindowType.HeaderAndFooter;
            windowChemGame.iconType = WindowIconType.ChemGame;
            windowChemGame.titleAlign = WindowTitleAlign.Center;
            windowChemGame.closable = false;
            windowChemGame.width = 130;
            windowChemGame.chemGame = this;
            
            // The first BoxCollider under cursorObj serves as the cursor's hit plane.
            if (cursorObj != null && hitPlane == null)
                hitPlane = cursorObj.GetComponentInChildren<BoxCollider>();
                
            if (hitPlane != null)
            {
                // Rotation is zeroed so the plane faces along the cursor's own z axis, and the
                // collider centre is pushed forward by half the plane's z scale.
                hitPlane.transform.localEulerAngles = Vector3.zero;
                hitPlane.center = Vector3.forward * hitPlane.transform.localScale.z * 0.5f;
                // Example: a plane at local z -0.02 under a cursor with z scale 2 gives
                // cursorDistance 0.04.
                cursorDistance = hitPlane.transform.localPosition.z * cursorObj.transform.localScale.z * -1;
                // A plane at local z 0 would give distance 0, so it is moved to forward * -0.1 and
                // the distance is computed again from the new position.
                if (cursorDistance == 0) hitPlane.transform.localPosition = hitPlane.transform.forward * -0.1f;
                cursorDistance = hitPlane.transform.localPosition.z * cursorObj.transform.localScale.z * -1;
            }
            
            
            // Zero tells OnGUI to capture the current header and footer heights again as the
            // unscaled originals.
            menuHandler.originalHeaderHeight = 0;
            menuHandler.originalFooterHeight = 0;

            // StopGame resets the tables and starts the fade-in, so the fully coloured model shows
            // before play begins.
            StopGame();
            windowErtekeles = FindObjectOfType<ChemGameEvaluate>();
            selectedTypeID = 0;

            i = 0;
            // Every mesh renderer under each rod gets a MeshCollider so the click raycast can hit
            // rods as well as atoms; rod hits are resolved through rodNameTable.
            for (i = 0; i < gameData.Length; i++)
            {
                for (var j = 0; j < gameData[i].atoms.Length; j++)
                {
                    if (gameData[i].atoms[j].rodObj)
                    {
                        gameData[i].atoms[j].SetRodRenderers(gameData[i].atoms[j].rodObj.GetComponentsInChildren<MeshRenderer>());
                        foreach (var rodRenderer in gameData[i].atoms[j].GetRodRenderers())
                        {
                            rodRenderer.gameObject.AddComponent<MeshCollider>();
                        }
                    }
                }
            }            
        }
        
        // Created in both modes, because UpdateClickHandler needs it whenever a game runs.
        commonClickHandler = new CommonClickHandler(10f, 0.025f);

        // Lists every renderer under cursorObj. The renderers named cursorObjBrushName and
        // cursorObjColorName are also kept separately so OnGUI can texture them; if several share
        // a name, the last one found wins.
        cursorRenderers = new Renderer[0];
        if (cursorObj)
        {
            foreach (var rendererObj in cursorObj.GetComponentsInChildren<Renderer>())
            {
                cursorRenderers = cursorRenderers.Concat(new[] { rendererObj }).ToArray();
            }
            for (i = 0; i < cursorRenderers.Length; i++)
            {
                if (cursorRenderers[i].name == cursorObjBrushName)
                {
                    cursorObjBrush = cursorRenderers[i];
                }
                if (cursorRenderers[i].name == cursorObjColorName)
                {
                    cursorObjColor = cursorRenderers[i];
                }
            }
        }
    }
    
    /// <summary>
    /// Writes one alpha into every cursor renderer's material colour and keeps its RGB; renderers
    /// without a material are skipped.
    /// </summary>
    public virtual void SetCursorAlpha(float alpha)
    {
        var i = 0;

        for (i = 0; i < cursorRenderers.Length; i++)
        {
            if (cursorRenderers[i].material)
            {
                tempColor = cursorRenderers[i].material.color;
                tempColor.a = alpha;
                cursorRenderers[i].material.color = tempColor;
            }
        }
    }

    public virtual void DoEndGame()
    {
        // Clearing isPlaying first stops further clicks and makes ShowAnswer take its game-over
        // branch, which does not read animatedAtom.
        isPlaying = false;

        var score = 0;
        // Only atoms that are revealed and never took a wrong click score; a miss keeps correct
        // false even after a later reveal. Example: 10 atoms, 3 missed once before being found
        // gives score 7, and SetScores receives 7, 3, 0, 10. Unrevealed atoms at an early end also
        // fall into atomCount - score.
        for (var i = 0; i < gameData.Length; i++)
        {
            for (var j = 0; j < gameData[i].atoms.Length; j++)
            {
                if (gameData[i].atoms[j].correct && gameData[i].atoms[j].revealed)
                {
                    score += 1;
                }
            }
        }

        if (windowErtekeles)
        {
            windowErtekeles.SetScores(score, atomCount - score, 0, atomCount);
            windowErtekeles.Show();
        }

        ShowAnswer();
    }

    public virtual void ResetGame()
    {
        // Hides the cursor and the evaluation icon; menuHandler.evaluate must be assigned and
        // carry GUITexture and GUIText components.
        SetCursorAlpha(0);
        menuHandler.evaluate.GetComponent<GUITexture>().enabled = false;
        menuHandler.evaluate.GetComponent<GUIText>().enabled = false;

        nameTable.Clear();
        rodNameTable.Clear();
        // _Fill values are left alone here; the fades started by StartGame and StopGame drive them
        // in Update.
        atomCount = 0;
        
        for (var i = 0; i < gameData.Length; i++)
        {
            for (var j = 0; j < gameData[i].atoms.Length; j++)
            {
                // Hashtable.Add throws on a duplicate key, so two atoms, or two rods, with the
                // same object name anywhere in gameData stop the reset partway.
                nameTable.Add(gameData[i].atoms[j].atomObj.name, gameData[i].atoms[j]);
                if (gameData[i].atoms[j].rodObj)
                {
                    rodNameTable.Add(gameData[i].atoms[j].rodObj.name, gameData[i].atoms[j]);
                }
                gameData[i].atoms[j].revealed = false;
                gameData[i].atoms[j].correct = true;
                gameData[i].atoms[j].atomObj.GetComponent<Renderer>().material.color = gameData[i].color;
                // revealed was just set false, so this hides every label.
                gameData[i].atoms[j].textObj.GetComponent<Renderer>().enabled = gameData[i].atoms[j].revealed;
                atomCount++;
            }
        }
        
        revealedCount = 0;
        selectedTypeID = 0;

        if (windowErtekeles) windowErtekeles.Hide();
        if (windowChemGame) windowChemGame.ResetGame();
    }

    /// <summary>
    /// Sets fadeInAll so Update restores the base colours and raises every fill to 1, showing the
    /// whole model coloured, then hides the menu, its icons and the game window.
    /// </summary>
    public virtual void StopGame()
    {
        fadeInAll = true;
        isPlaying = false;
        ResetGame();
        menuHandler.visible = false;
        if (windowChemGame != null) windowChemGame.enabled = false;
        
        for (var i = 0; i < menuHandler.items.Length; i++)
        {
            menuHandler.items[i].GetComponent<IconHandler>().visible = false;
        }
    }

    public virtual void StartGame()
    {
        // fadeOutAll makes Update drop every fill toward 0 so the model starts blank; Update's
        // fade-out block also clears any pending fadeInAll. Clicks are ignored until the fade
        // ends.
        fadeOutAll = true;
        isPlaying = true;
        ResetGame();
        menuHandler.visible = true;
        if (windowChemGame != null) windowChemGame.enabled = true;
        
        for (var i = 0; i < menuHandler.items.Length; i++)
        {
            menuHandler.items[i].GetComponent<IconHandler>().visible = true;
        }
        // ready stays true from the first start on and enables the skin work in OnGUI.
        ready = true;
    }

    /// <summary>
    /// Shows the evaluation icon in the menu footer, with the right or wrong texture and colour for
    /// the last click, or the end text when not playing, then starts a GUITextBlink if one is
    /// attached.
    /// </summary>
    public virtual void ShowAnswer()
    {
        if (menuHandler.evaluate)
        {
            var thisTexture = menuHandler.evaluate.GetComponent<GUITexture>();
            var thisText = menuHandler.evaluate.GetComponent<GUIText>();
            
            tempVec3 = menuHandler.evaluate.transform.localPosition;
            tempVec3.z = 0.1f;
            menuHandler.evaluate.transform.localPosition = tempVec3;

            thisTexture.enabled = true;
            thisText.enabled = false;
            // The text offset is the centre of the evaluate inset, moved left and up by half the
            // scaled shadow. Example: inset x 10, y 5, width 40, height 40, shadowSize 6 and
            // skinSize 1 give (10 + 20 - 3, 5 + 20 + 3) = (27, 28).
            thisText.pixelOffset = new Vector2(menuHandler.evaluate.pixelInset.x + menuHandler.evaluate.pixelInset.width / 2f - shadowSize * kGlobals.skinSize * 0.5f, menuHandler.evaluate.pixelInset.y + thisTexture.pixelInset.height / 2f + shadowSize * kGlobals.skinSize * 0.5f);

            if (isPlaying)
            {
                tempColor = thisText.material.color;

                // animatedAtom is the atom of the click that led here, so revealed tells whether
                // that click matched.
                if (animatedAtom.revealed)
                {
                    windowChemGame.ShowRight();
                    thisTexture.texture = textureEvaluateCorrect;
                    thisText.text = sHelyes;
                    // Only RGB is copied, so the text material keeps its current alpha.
                    tempColor.r = menuHandler.rightColor.r;
                    tempColor.g = menuHandler.rightColor.g;
                    tempColor.b = menuHandler.rightColor.b;
                } else
                {
                    windowChemGame.ShowWrong();
                    thisTexture.texture = textureEvaluateWrong;
                    thisText.text = sHibas;
                    tempColor.r = menuHandler.wrongColor.r;
                    tempColor.g = menuHandler.wrongColor.g;
                    tempColor.b = menuHandler.wrongColor.b;
                }

                thisText.material.color = tempColor;
            }
            else
            {
                thisText.text = sVege;
                // The end text is drawn in white with the alpha of the menu font colour.
                thisText.material.color = new Color(1.0f, 1.0f, 1.0f, menuHandler.fontColor.a);
            }

            if (menuHandler.evaluate.gameObject.GetComponent<GUITextBlink>())
            {
                menuHandler.evaluate.gameObject.GetComponent<GUITextBlink>().SetWindowChemGame(windowChemGame);
                menuHandler.evaluate.gameObject.GetComponent<GUITextBlink>().Blink();
            }
        }
    }

    /// <summary>
    /// Casts a ray from the mouse each frame, picks which hit to use, applies a click to an atom,
    /// moves and tints the 3D cursor, and drives the hover fill highlight. Update calls it only
    /// while playing, after RefreshMenu, so menuHandlerVisible and windowRect are current.
    /// </summary>
    public virtual void UpdateClickHandler()
    {
        int i = 0;
        int j = 0;
        int r = 0;
        bool foundRod = false;
        RaycastHit hit = new RaycastHit();
        RaycastHit[] hitInfo;
        AtomContainerClass thisAtom = null;

        commonClickHandler.Update();

        commonClickHandler.leftButton.buttonDown = Input.GetButton("Fire1");

        // The ray comes from the camera manager's current camera, while the distances and cursor
        // orientation below use gameCamera.
        var currentCamera = k.cameraManager.GetCurrentCamera().GetComponent<Camera>();

        if (currentCamera)
        {
            // RaycastAll returns all hits without a guaranteed order, so the loop below picks the
            // nearest hit by hand.
            hitInfo = Physics.RaycastAll(currentCamera.ScreenPointToRay(Input.mousePosition), Mathf.Infinity);
            var foundAtom = false;
            int cursorIndex = -1;
            int nearestIndex = -1;
            if (hitInfo.Length > 0)
            {
                var nearestDistance = Mathf.Infinity;
                // Hits on direct children of cursorObj, such as its own hit plane, are set aside.
                // Of the rest, the one whose renderer bounds centre is closest to gameCamera wins,
                // so every other hit collider needs a Renderer on the same object.
                for (j = 0; j < hitInfo.Length; j++)
                {
                    hit = hitInfo[j];
                    var transform = hit.collider.gameObject.transform;
                    if (transform.parent == cursorObj.transform)
                    {
                        cursorIndex = j;
                    }
                    else
                    {
                        var distance = Vector3.Distance(hit.collider.gameObject.GetComponent<Renderer>().bounds.center, gameCamera.transform.position);
                        if (nearestDistance > distance)
                        {
                            nearestDistance = distance;
                            nearestIndex = j;
                        }
                    }
                }

                // The cursor hit is used only when nothing else was hit; foundAtom is still true
                // then, but the name lookups below find no atom for it.
                if (nearestIndex == -1)
                {
                    if (cursorIndex > -1)
                    {
                        hit = hitInfo[cursorIndex];
                    }
                }
                else
                {
                    hit = hitInfo[nearestIndex];
                }

                foundAtom = true;
            }

            // A click counts only when no whole-model fade is running.
            if (foundAtom && commonClickHandler.leftButton.click && !fadeOutAll && !fadeInAll)
            {
                clickedObject = hit.collider.gameObject;

                // Hashtable returns null for a missing key, so a name that is neither an atom nor
                // a rod leaves thisAtom null and the click does nothing; clicks on revealed atoms
                // are ignored too.
                thisAtom = nameTable[hit.collider.gameObject.name] as AtomContainerClass;
                if (thisAtom == null)
                {
                    thisAtom = rodNameTable[hit.collider.gameObject.name] as AtomContainerClass;
                }

                if (thisAtom != null && !thisAtom.revealed)
                {
                    tempRodRenderers = thisAtom.GetRodRenderers();
                    
                    if (tempRodRenderers != null)
                    {
                        for (i = 0; i < tempRodRenderers.Length; i++)
                        {
                            tempRodRenderers[i].material.color = gameData[selectedTypeID].color;
                        }
                    }
                    
                    // The atom and its rods take the selected colour whether or not it is right,
                    // so a wrong click stays visible in the wrong colour.
                    thisAtom.atomObj.GetComponent<Renderer>().material.color = gameData[selectedTypeID].color;

                    // The match compares colours, not type IDs, so two types with identical
                    // colours accept each other. A miss sets correct false for good, which keeps
                    // the atom out of the score even if it is revealed later.
                    if (gameData[thisAtom.typeID].color == gameData[selectedTypeID].color)
                    {
                        revealedCount++;
                        thisAtom.revealed = true;
                    }
                    else
                    {
                        thisAtom.correct = false;
                    }

                    // A blink still running is cut short: a revealed atom jumps to full fill and
                    // shows its label, while an unrevealed one keeps whatever fill it had.
                    if (animatedAtom != null)
                    {
                        if (animatedAtom.atomObj && animatedAtom.textObj && animatedAtom.revealed)
                        {
                            animatedAtom.atomObj.GetComponent<Renderer>().material.SetFloat("_Fill", 1);
                            tempRodRenderers = animatedAtom.GetRodRenderers();
                            
                            if (tempRodRenderers != null)
                            {
                                for (i = 0; i < tempRodRenderers.Length; i++)
                                {
                                    tempRodRenderers[i].material.SetFloat("_Fill", 1);
                                }
                            }
                            
                            if (showTextInGame)
                            {
                                animatedAtom.textObj.GetComponent<Renderer>().enabled = true;
                            }
                        }
                    }
                    // The new atom starts its blink at half fill; Update then drives its fill from
                    // the right or wrong curve, counted from blinkStart.
                    animatedAtom = thisAtom;
                    blinkStart = Time.time;
                    animatedAtom.atomObj.GetComponent<Renderer>().material.SetFloat("_Fill", 0.5f);
                    tempRodRenderers = animatedAtom.GetRodRenderers();
                    
                    if (tempRodRenderers != null)
                    {
                        for (i = 0; i < tempRodRenderers.Length; i++)
                        {
                            tempRodRenderers[i].material.SetFloat("_Fill", 0.5f);
                        }
                    }
                    ShowAnswer();
                }
            }

            if (onMouseBlink && isPlaying)
            {
                // Blink atoms on mouse rollover
                if (foundAtom)
                {
                    // foundRod is true when the name was found in nameTable, meaning an atom, and
                    // false otherwise; it only decides what the cursor turns away from.
                    thisAtom = nameTable[hit.collider.gameObject.name] as AtomContainerClass;
                    if (thisAtom == null)
                    {
                        thisAtom = rodNameTable[hit.collider.gameObject.name] as AtomContainerClass;
                        foundRod = false;
                    }
                    else
                    {
                        foundRod = true;
                    }

                    if (cursorObj)
                    {
                        foreach (var rendererObj in cursorObj.GetComponentsInChildren<Renderer>())
                        {
                            // Only cursor renderers with local z above 0.5 take the selected
                            // type's colour and emission; their alpha drops to 0 while the menu is
                            // hidden.
                            if (rendererObj.transform.localPosition.z > 0.5f)
                            {
                                tempColor = rendererObj.material.color;
                                tempColor.r = gameData[selectedTypeID].color.r;
                                tempColor.g = gameData[selectedTypeID].color.g;
                                tempColor.b = gameData[selectedTypeID].color.b;
                                tempColor.a = tempColor.a * (menuHandlerVisible ? 1 : 0);

                                rendererObj.material.color = tempColor;
                                rendererObj.material.SetColor("_Emission", gameData[selectedTypeID].color);
                            }

                            // While a non-cursor object is under the mouse, every cursor
                            // renderer's alpha moves toward 1 from the first child renderer's
                            // alpha with t = deltaTime * 10, about 17% of the gap per frame at 60
                            // fps.
                            if (nearestIndex > -1)
                            {
                                tempColor = rendererObj.material.color;
                                tempColor.a = Mathf.Lerp(cursorObj.GetComponentInChildren<Renderer>().material.color.a, 1, Time.deltaTime * 10);
                                tempColor.a = tempColor.a * (menuHandlerVisible ? 1 : 0);

                                rendererObj.material.color = tempColor;
                            }
                        }
                        
                        // The target lies cursorDistance along the direction from the hit point to
                        // gameCamera, so the cursor floats just in front of the surface.
                        var newPosition = Quaternion.LookRotation(gameCamera.transform.position - hit.point) * new Vector3(0, 0, cursorDistance) + hit.point;
                        // The cursor glides (t = deltaTime * 20) only while visible (alpha at
                        // least 0.5) and on screen; otherwise it jumps, so a hidden or off-screen
                        // cursor never slides over from its old place.
                        if (cursorObj.GetComponentsInChildren<Renderer>()[0].material.color.a >= 0.5f && CursorObjOnScreen())
                        {
                            cursorObj.transform.position = Vector3.Lerp(cursorObj.transform.position, newPosition, Time.deltaTime * 20);
                        } else
                        {
                            cursorObj.transform.position = newPosition;
                        }

                        // The cursor's forward points toward it from the atom's centre when an
                        // atom was hit, or from the hit point for anything else.
                        cursorObj.transform.rotation = Quaternion.LookRotation(newPosition - (foundRod ? hit.collider.transform.position : hit.point));
                    }

                    if (nearestIndex > -1)
                    {
                        if (thisAtom != null && !fadeOutAll && !fadeInAll)
                        {
                            if (foundAtom && thisAtom != animatedAtom)
                            {
                                // The hovered unrevealed atom is tinted in the selected colour and
                                // its fill eased toward 0.4 as a preview, unless it is the
                                // animating atom or the mouse is over the menu.
                                if (!thisAtom.revealed && !windowRect.Contains(Input.mousePosition))
                                {
                                    tempRodRenderers = thisAtom.GetRodRenderers();

                                    if (tempRodRenderers != null)
                                    {
                                        for (i = 0; i < tempRodRenderers.Length; i++)
                                        {
                                            tempRodRenderers[i].material.color = gameData[selectedTypeID].color;
                                        }
                                    }

                                    thisAtom.atomObj.GetComponent<Renderer>().material.color = gameData[selectedTypeID].color;
                                    
                                    tempRodRenderers = thisAtom.GetRodRenderers();
                                    if (tempRodRenderers != null)
                                    {
                                        for (i = 0; i < tempRodRenderers.Length; i++)
                                        {
                                            tempRodRenderers[i].material.SetFloat("_Fill", Mathf.Lerp(tempRodRenderers[i].material.GetFloat("_Fill"), 0.4f, Time.deltaTime * 10));
                                        }
                                    }
                                    thisAtom.atomObj.GetComponent<Renderer>().material.SetFloat("_Fill", Mathf.Lerp(thisAtom.atomObj.GetComponent<Renderer>().material.GetFloat("_Fill"), 0.4f, Time.deltaTime * 10));
                                }
                                // All other unrevealed atoms ease back toward 0 fill at the slower
                                // rate t = deltaTime, which undoes the preview once the mouse
                                // moves on. Hovering a non-atom object changes no fills.
                                for (i = 0; i < gameData.Length; i++)
                                {
                                    for (j = 0; j < gameData[i].atoms.Length; j++)
                                    {
                                        if (!gameData[i].atoms[j].revealed && gameData[i].atoms[j] != thisAtom)
                                        {
                                            tempRodRenderers = gameData[i].atoms[j].GetRodRenderers();

                                            if (tempRodRenderers != null)
                                            {
                                                for (r = 0; r < tempRodRenderers.Length; r++)
                                                {
                                                    tempRodRenderers[r].material.SetFloat("_Fill", Mathf.Lerp(tempRodRenderers[r].material.GetFloat("_Fill"), 0, Time.deltaTime));
                                                }
                                            }

                                            gameData[i].atoms[j].atomObj.GetComponent<Renderer>().material.SetFloat("_Fill", Mathf.Lerp(gameData[i].atoms[j].atomObj.GetComponent<Renderer>().material.GetFloat("_Fill"), 0, Time.deltaTime));
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (!fadeOutAll && !fadeInAll)
                    {
                        // With only the cursor under the mouse, every unrevealed atom fades back
                        // toward 0.
                        for (i = 0; i < gameData.Length; i++)
                        {
                            for (j = 0; j < gameData[i].atoms.Length; j++)
                            {
                                if (!gameData[i].atoms[j].revealed)
                                {
                                    tempRodRenderers = gameData[i].atoms[j].GetRodRenderers();
                                    
                                    if (tempRodRenderers != null)
                                    {
                                        for (r = 0; r < tempRodRenderers.Length; r++)
                                        {
                                            tempRodRenderers[r].material.SetFloat("_Fill", Mathf.Lerp(tempRodRenderers[r].material.GetFloat("_Fill"), 0, Time.deltaTime));
                                        }
                                    }
                                    gameData[i].atoms[j].atomObj.GetComponent<Renderer>().material.SetFloat("_Fill", Mathf.Lerp(gameData[i].atoms[j].atomObj.GetComponent<Renderer>().material.GetFloat("_Fill"), 0, Time.deltaTime));
                                }
                            }
                        }
                    }
                }
            }
            
            lastCameraPosition = gameCamera.transform.position;
            commonClickHandler.Reset();
        }
    }

    /// <summary>
    /// True when the cursor's position falls inside gameCamera's viewport in x and y, 0 to 1
    /// inclusive. Returns false if the cursor, the camera or its Camera component is missing.
    /// </summary>
    public virtual bool CursorObjOnScreen()
    {
        if (cursorObj && gameCamera && gameCamera.GetComponent<Camera>())
        {
            var point = gameCamera.GetComponent<Camera>().WorldToViewportPoint(cursorObj.transform.position);
            if (point.x >= 0 && point.x <= 1 && point.y >= 0 && point.y <= 1)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Lays out the type menu every frame: the window, header, body and footer insets, one icon and
    /// label per item, and windowRect for the mouse tests. In play mode icons ease toward their row
    /// and size; in edit mode they are set directly.
    /// </summary>
    public virtual void RefreshMenu()
    {
        var i = 0;
        // Computed here and read later in the same Update by UpdateClickHandler.
        menuHandlerVisible = menuHandler.visible && k.service.UsingOnGUI();

        if (Application.isPlaying)
        {
            tempRect = menuHandler.body.pixelInset;
            // Body height is one icon slot and one label row per item plus one margin. Example: 3
            // items, iconSpace 50, labelHeight 15, verticalMargin 10 and skinSize 1 give 150 + 45
            // + 10 = 205.
            tempRect.height = menuHandler.items.Length * menuHandler.iconSpace * kGlobals.skinSize + menuHandler.items.Length * menuHandler.labelHeight * kGlobals.skinSize + menuHandler.verticalMargin * kGlobals.skinSize;
            menuHandler.body.pixelInset = tempRect;

            if (menuHandler.verticalAlignToCenter)
            {
                // Centring example: screen height 800, body 205, header 40 and footer 40 give
                // floor(515 / 2) = 257.
                menuHandler.verticalOffset = Mathf.FloorToInt((Screen.height - menuHandler.body.pixelInset.height - menuHandler.header.pixelInset.height - menuHandler.footer.pixelInset.height) / 2);
            }

            // Continuing the example with kScreen.rect.top 0: 257 - 800 = -543. Header y then
            // becomes 543 - 40 = 503, body 503 - 205 = 298 and footer 298 - 40 = 258.
            var calculatedVerticalOffset = (menuHandler.verticalOffset - Screen.height) + kScreen.rect.top;

            // Once OnGUI has created the single window texture, it draws the whole background, so
            // the header and footer are hidden and the body keeps only its inset for layout.
            if (menuHandler.window)
            {
                menuHandler.window.enabled = menuHandlerVisible;
                menuHandler.header.enabled = false;
                menuHandler.footer.enabled = false;
                menuHandler.body.enabled = menuHandlerVisible;
                menuHandler.body.texture = null;
            } else
            {
                menuHandler.header.enabled = menuHandlerVisible;
                menuHandler.footer.enabled = menuHandlerVisible;
                menuHandler.body.enabled = menuHandlerVisible;
            }
            if (menuHandler.icon)
            {
                menuHandler.icon.enabled = menuHandlerVisible;
            }
            if (menuHandler.evaluate)
            {
                menuHandler.evaluate.enabled = menuHandlerVisible;
            }

            float maxTextWidth = 0;
            // The widest item label sets the minimum menu width below.
            for (i = 0; i < menuHandler.items.Length; i++)
            {
                if (maxTextWidth < menuHandler.items[i].textRect.width) maxTextWidth = menuHandler.items[i].textRect.width;
            }
            
            for (i = 0; i < menuHandler.items.Length; i++)
            {
                var thisText = menuHandler.items[i].GetComponent<GUIText>();
                var thisTexture = menuHandler.items[i].GetComponent<GUITexture>();

                thisTexture.enabled = menuHandlerVisible;

                tempVec3 = thisTexture.gameObject.transform.localPosition;
                tempVec3.z = 0.1f;
                thisTexture.gameObject.transform.localPosition = tempVec3;
                
                // The selected item's icon target is iconSize * skinSize * scaleMultiplier; the
                // others use iconSize * skinSize.
                var selectedBuff = menuHandler.iconSize * kGlobals.skinSize;
                if (selectedTypeID == menuHandler.items[i].GetComponent<IconHandler>().atomContainerTypeID)
                {
                    thisText.fontStyle = FontStyle.Bold;
                    selectedBuff *= menuHandler.scaleMultiplier;
                } else
                {
                    thisText.fontStyle = FontStyle.Normal;
                }
                
                thisText.text = menuHandler.items[i].GetComponent<IconHandler>().label;
                // Label i sits below the header by half the margin, i + 1 icon slots and i label
                // rows.
                thisText.pixelOffset = new Vector2(menuHandler.header.pixelInset.x + menuHandler.header.pixelInset.width / 2f, menuHandler.header.pixelInset.y - menuHandler.verticalMargin * kGlobals.skinSize * 0.5f - (i + 1) * menuHandler.iconSpace * kGlobals.skinSize - i * menuHandler.labelHeight * kGlobals.skinSize);
                thisText.material.color = menuHandler.fontColor;
                thisText.fontSize = menuHandler.fontSize;
                thisText.enabled = menuHandlerVisible;

                tempRect = thisTexture.pixelInset;
                
                // When the offset changed since last frame, as on the first frame or after a
                // resize, the icon snaps to its row; otherwise it eases there with t = deltaTime *
                // 10. The last term centres an icon of size selectedBuff in its slot.
                if (lastVerticalOffset != calculatedVerticalOffset)
                {
                    tempRect.y = calculatedVerticalOffset * -1 - menuHandler.header.pixelInset.height - ((i + 1) * menuHandler.iconSpace * kGlobals.skinSize) - i * menuHandler.labelHeight * kGlobals.skinSize + (menuHandler.iconSpace * kGlobals.skinSize - selectedBuff - menuHandler.verticalMargin * kGlobals.skinSize) / 2;
                }
                else
                {
                    tempRect.y = Mathf.Lerp(thisTexture.pixelInset.y, calculatedVerticalOffset * -1 - menuHandler.header.pixelInset.height - ((i + 1) * menuHandler.iconSpace * kGlobals.skinSize) - i * menuHandler.labelHeight * kGlobals.skinSize + (menuHandler.iconSpace * kGlobals.skinSize - selectedBuff - menuHandler.verticalMargin * kGlobals.skinSize) / 2, Time.deltaTime * 10);
                }
                
                thisTexture.pixelInset = tempRect;

                // Width and height ease toward selectedBuff, so a change of selection grows the
                // new icon and shrinks the old one over several frames.
                tempRect.width = Mathf.Lerp(thisTexture.pixelInset.width, selectedBuff, Time.deltaTime * 10);
                tempRect.height = Mathf.Lerp(thisTexture.pixelInset.height, selectedBuff, Time.deltaTime * 10);

                thisTexture.pixelInset = tempRect;
            }

            // The menu is at least 125 scaled pixels wide, wider if a label plus the horizontal
            // margin needs it.
            var windowWidth = Mathf.Max(125f * kGlobals.skinSize, maxTextWidth + menuHandler.horizontalMargin * kGlobals.skinSize);
            tempRect = menuHandler.header.pixelInset;
            tempRect.width = windowWidth;
            menuHandler.header.pixelInset = tempRect;
            
            tempRect = menuHandler.footer.pixelInset;
            tempRect.width = windowWidth;
            menuHandler.footer.pixelInset = tempRect;
            
            tempRect = menuHandler.body.pixelInset;
            tempRect.width = windowWidth;
            menuHandler.body.pixelInset = tempRect;

            // Stored after the icon loop so the next frame can detect a change.
            lastVerticalOffset = calculatedVerticalOffset;
            
            tempRect = menuHandler.header.pixelInset;
            tempRect.x = menuHandler.horizontalOffset * kGlobals.skinSize;
            tempRect.y = calculatedVerticalOffset * -1 - menuHandler.header.pixelInset.height;
            menuHandler.header.pixelInset = tempRect;
            
            tempRect = menuHandler.body.pixelInset;
            tempRect.x = menuHandler.horizontalOffset * kGlobals.skinSize;
            tempRect.y = calculatedVerticalOffset * -1 - menuHandler.header.pixelInset.height - menuHandler.body.pixelInset.height;
            menuHandler.body.pixelInset = tempRect;
            
            tempRect = menuHandler.footer.pixelInset;
            tempRect.x = menuHandler.horizontalOffset * kGlobals.skinSize;
            tempRect.y = calculatedVerticalOffset * -1 - menuHandler.header.pixelInset.height - menuHandler.body.pixelInset.height - menuHandler.footer.pixelInset.height;
            menuHandler.footer.pixelInset = tempRect;

            for (i = 0; i < menuHandler.items.Length; i++)
            {
                var thisTexture = menuHandler.items[i].GetComponent<GUITexture>();

                tempRect = thisTexture.pixelInset;
                // Icons are centred on the header width and moved left by a shadow amount scaled
                // with iconSize.
                tempRect.x = menuHandler.horizontalOffset * kGlobals.skinSize + menuHandler.header.pixelInset.width / 2f - thisTexture.pixelInset.width / 2f - (menuHandler.iconSize / 70f) * shadowSize;
                thisTexture.pixelInset = tempRect;
            }

            var totalMenuHeight = menuHandler.header.pixelInset.height + menuHandler.body.pixelInset.height + menuHandler.footer.pixelInset.height;

            // windowRect is built from menuHandler.verticalOffset and Screen.height and is tested
            // against Input.mousePosition in Update and UpdateClickHandler.
            windowRect = new Rect(menuHandler.horizontalOffset * kGlobals.skinSize, Screen.height - totalMenuHeight - menuHandler.verticalOffset, menuHandler.header.pixelInset.width, totalMenuHeight);
            windowRect.x = windowRect.x - windowRectBorder;
            windowRect.y = windowRect.y - windowRectBorder;
            windowRect.width = windowRect.width + windowRectBorder * 2;
            windowRect.height = windowRect.height + windowRectBorder * 2;
        } else
        {
            // In the editor every icon gets the base size directly, and each label follows its
            // icon's current y.
            menuHandler.header.enabled = menuHandlerVisible;
            menuHandler.footer.enabled = menuHandlerVisible;
            menuHandler.body.enabled = menuHandlerVisible;

            for (i = 0; i < menuHandler.items.Length; i++)
            {
                var thisText = menuHandler.items[i].GetComponent<GUIText>();
                var thisTexture = menuHandler.items[i].GetComponent<GUITexture>();

                thisTexture.enabled = menuHandlerVisible;

                tempVec3 = menuHandler.items[i].gameObject.transform.localPosition;
                tempVec3.z = 0.1f;
                menuHandler.items[i].gameObject.transform.localPosition = tempVec3;
                
                thisText.text = menuHandler.items[i].GetComponent<IconHandler>().label;
                thisText.pixelOffset = new Vector2(menuHandler.header.pixelInset.x + menuHandler.header.pixelInset.width / 2f, thisTexture.pixelInset.y);
                thisText.fontSize = menuHandler.fontSize;
                
                tempRect = thisTexture.pixelInset;
                tempRect.width = menuHandler.iconSize * kGlobals.skinSize;
                tempRect.height = menuHandler.iconSize * kGlobals.skinSize;
                thisTexture.pixelInset = tempRect;
            }
        }
    }

    /// <summary>
    /// Returns the alpha of the first cursor renderer that has a material, or 0 when none does;
    /// Update uses it to tell whether the cursor is fully hidden.
    /// </summary>
    public virtual float GetCursorAlpha()
    {
        var i = 0;

        for (i = 0; i < cursorRenderers.Length; i++)
        {
            if (cursorRenderers[i] && cursorRenderers[i].material)
            {
                return cursorRenderers[i].material.color.a;
            }
        }
        return 0;
    }

    public virtual void OnReady()
    {
    }

    /// <summary>
    /// Play mode only, after the first StartGame: copies textures, sizes and colours from the
    /// current skin's named styles into the GUITexture menu, creating the icon and window objects
    /// the first time they are needed.
    /// </summary>
    public virtual void OnGUI()
    {
        if (Application.isPlaying)
        {
            GUI.skin = kService.skinManager.GetCurrentGUISkin();

            if (ready)
            {
                if (Application.isPlaying)
                {
                    // Heights are captured once, while still 0, so that scaling by skinSize below
                    // always starts from the unscaled value and does not compound frame after
                    // frame.
                    if (menuHandler.originalFooterHeight == 0 && menuHandler.footer) menuHandler.originalFooterHeight = menuHandler.footer.pixelInset.height;
                    if (menuHandler.originalHeaderHeight == 0 && menuHandler.header) menuHandler.originalHeaderHeight = menuHandler.header.pixelInset.height;
                }

                var windowStyle = GUI.skin.FindStyle("Window With Header And Footer");
                var iconStyle = GUI.skin.FindStyle("Chem Game Icon");
                var iconCorrect = GUI.skin.FindStyle("Quiz Game Score Icon Correct");
                var iconWrong = GUI.skin.FindStyle("Quiz Game Score Icon Wrong");

                if (!menuHandler.icon)
                {
                    // The icon object is created beside the header, under the same parent.
                    var iconObj = new GameObject("ChemGameIcon");
                    iconObj.transform.parent = menuHandler.header.transform.parent;
                    iconObj.transform.position = menuHandler.header.transform.position;
                    menuHandler.icon = iconObj.AddComponent<GUITexture>();
                }

                if (iconStyle != null && menuHandler.icon)
                {
                    if (iconStyle.normal.background)
                    {
                        menuHandler.icon.texture = iconStyle.normal.background;
                    }

                    tempRect = menuHandler.icon.pixelInset;
                    tempRect.width = iconStyle.fixedWidth;
                    tempRect.height = iconStyle.fixedHeight;
                    // The icon is centred on the header and lowered by iconOffset scaled pixels.
                    tempRect.x = menuHandler.header.pixelInset.x + menuHandler.header.pixelInset.width * 0.5f - menuHandler.icon.pixelInset.width * 0.5f;
                    tempRect.y = menuHandler.header.pixelInset.y + menuHandler.header.pixelInset.height * 0.5f - menuHandler.icon.pixelInset.height * 0.5f - menuHandler.iconOffset * kGlobals.skinSize;
                    menuHandler.icon.pixelInset = tempRect;
                }

                if (iconCorrect != null && iconWrong != null && menuHandler.evaluate)
                {
                    if (iconCorrect.normal.background)
                    {
                        textureEvaluateCorrect = iconCorrect.normal.background;
                    }
                    if (iconWrong.normal.background)
                    {
                        textureEvaluateWrong = iconWrong.normal.background;
                    }
                    
                    // The evaluation icon takes the correct style's fixed size and is centred in
                    // the footer.
                    tempRect = menuHandler.evaluate.pixelInset;
                    tempRect.width = iconCorrect.fixedWidth;
                    tempRect.height = iconCorrect.fixedHeight;
                    tempRect.x = menuHandler.footer.pixelInset.x + menuHandler.header.pixelInset.width * 0.5f - menuHandler.evaluate.pixelInset.width * 0.5f;
                    tempRect.y = menuHandler.footer.pixelInset.y + (menuHandler.footer.pixelInset.height - menuHandler.evaluate.pixelInset.height) * 0.5f;
                    menuHandler.evaluate.pixelInset = tempRect;
                }
                
                if (windowStyle != null && menuHandler.header)
                {
                    if (!menuHandler.window)
                    {
                        var windowObj = new GameObject("ChemGameWindow");
                        windowObj.transform.parent = menuHandler.header.transform.parent;
                        windowObj.transform.position = menuHandler.header.transform.position;
                        menuHandler.window = windowObj.AddComponent<GUITexture>();
                    }

                    if (windowStyle.normal.background)
                    {
                        menuHandler.window.texture = windowStyle.normal.background;
                    }
                    // Copying the style border onto the GUITexture keeps that many edge pixels
                    // unscaled while the rest of the texture stretches.
                    var windowBorder = new RectOffset(windowStyle.border.left, windowStyle.border.right, windowStyle.border.top, windowStyle.border.bottom);
                    menuHandler.window.border = windowBorder;
                    
                    // The window spans from the footer's bottom edge up through the body and
                    // header.
                    tempRect = menuHandler.window.pixelInset;
                    tempRect.x = menuHandler.footer.pixelInset.x;
                    tempRect.y = menuHandler.footer.pixelInset.y;
                    tempRect.width = menuHandler.header.pixelInset.width;
                    tempRect.height = menuHandler.header.pixelInset.height + menuHandler.body.pixelInset.height + menuHandler.footer.pixelInset.height;
                    menuHandler.window.pixelInset = tempRect;
                }
                
                if (menuHandler.header)
                {
                    tempRect = menuHandler.header.pixelInset;
                    tempRect.height = menuHandler.originalHeaderHeight * kGlobals.skinSize;
                    menuHandler.header.pixelInset = tempRect;
                }
                
                if (menuHandler.footer)
                {
                    tempRect = menuHandler.footer.pixelInset;
                    tempRect.height = menuHandler.originalFooterHeight * kGlobals.skinSize;
                    menuHandler.footer.pixelInset = tempRect;
                }

                var brushStyle = GUI.skin.FindStyle("Chem Game Brush");
                var brushColorStyle = GUI.skin.FindStyle("Chem Game Brush Color");
                var labelStyle = GUI.skin.FindStyle("Chem Game Label");

                if (brushStyle != null && cursorObjBrush && cursorObjBrush.material && brushStyle.normal.background)
                {
                    cursorObjBrush.material.mainTexture = brushStyle.normal.background;
                }

                if (brushColorStyle != null && cursorObjColor && cursorObjColor.material && brushColorStyle.normal.background)
                {
                    cursorObjColor.material.mainTexture = brushColorStyle.normal.background;
                }
                
                // Font colour and size are taken only when the style sets a text colour other than
                // clear.
                if (labelStyle != null && labelStyle.normal.textColor != Color.clear)
                {
                    menuHandler.fontColor = labelStyle.normal.textColor;
                    menuHandler.fontSize = labelStyle.fontSize;
                }
            }
        }
    }

    /// <summary>
    /// ResetGame runs here and again inside StartGame; the result is a fresh game with the fade-out
    /// running.
    /// </summary>
    public virtual void OnEvaluateRestartClicked()
    {
        ResetGame();
        StartGame();
    }

    /// <summary>
    /// Runs every frame in both modes. In play mode it goes in this order: fades, language texts,
    /// control flags, end check, camera freeze, blink animation, menu layout, cameras, then clicks
    /// and cursor. In edit mode it only rebuilds flagged types.
    /// </summary>
    public virtual void Update()
    {
        var i = 0;
        var j = 0;
        var r = 0;
        var fillValue = 0.0f;
        var blinkSpeed = 0.0f;

        // Clears the shared thisAtom field each frame; the edit-mode rebuild reuses it.
        thisAtom = null;

        // Each atom's fill eases toward 0 with t = deltaTime / 0.4, and its rods copy that value.
        // Example: at 50 fps t is 0.05, so a fill of 1 becomes 0.95 and then about 0.90. The fade
        // ends once every fill rounds to 0 at one decimal, and it cancels any fade-in.
        if (fadeOutAll)
        {
            fadeInAll = false;
            finish = true;

            for (i = 0; i < gameData.Length; i++)
            {
                for (j = 0; j < gameData[i].atoms.Length; j++)
                {
                    fillValue = Mathf.Lerp(gameData[i].atoms[j].atomObj.GetComponent<Renderer>().material.GetFloat("_Fill"), 0, Time.deltaTime / 0.4f);
                    gameData[i].atoms[j].atomObj.GetComponent<Renderer>().material.SetFloat("_Fill", fillValue);
                    tempRodRenderers = gameData[i].atoms[j].GetRodRenderers();

                    if (tempRodRenderers != null)
                    {
                        for (r = 0; r < tempRodRenderers.Length; r++)
                        {
                            tempRodRenderers[r].material.SetFloat("_Fill", fillValue);
                        }
                    }
                    if (Math.Round(fillValue, 1) > 0)
                    {
                        finish = false;
                    }
                }
            }

            if (finish)
            {
                fadeOutAll = false;
            }
        }

        // Base colours are restored on every frame of this fade, clearing paint from the last
        // game, before the fills ease toward 1 at the same rate. The fade ends when every fill
        // rounds to 1; with no atoms, either fade ends on its first frame.
        if (fadeInAll)
        {
            fadeOutAll = false;
            finish = true;

            for (i = 0; i < gameData.Length; i++)
            {
                for (j = 0; j < gameData[i].atoms.Length; j++)
                {
                    gameData[i].atoms[j].atomObj.GetComponent<Renderer>().material.color = gameData[i].color;
                    tempRodRenderers = gameData[i].atoms[j].GetRodRenderers();
                    if (tempRodRenderers != null)
                    {
                        for (r = 0; r < tempRodRenderers.Length; r++)
                        {
                            tempRodRenderers[r].material.color = gameData[i].color;
                        }
                    }
                }
            }

            for (i = 0; i < gameData.Length; i++)
            {
                for (j = 0; j < gameData[i].atoms.Length; j++)
                {
                    fillValue = Mathf.Lerp(gameData[i].atoms[j].atomObj.GetComponent<Renderer>().material.GetFloat("_Fill"), 1, Time.deltaTime / 0.4f);
                    gameData[i].atoms[j].atomObj.GetComponent<Renderer>().material.SetFloat("_Fill", fillValue);

                    tempRodRenderers = gameData[i].atoms[j].GetRodRenderers();

                    if (tempRodRenderers != null)
                    {
                        for (r = 0; r < tempRodRenderers.Length; r++)
                        {
                            tempRodRenderers[r].material.SetFloat("_Fill", fillValue);
                        }
                    }

                    if (Math.Round(fillValue, 1) < 1)
                    {
                        finish = false;
                    }
                }
            }

            if (finish)
            {
                fadeInAll = false;
            }
        }

        if (Application.isPlaying)
        {
            // Handle multi-language
            if (kData.language.dataXML != null)
            {
                // The texts are read again every frame, so a language change shows without a
                // restart; XMLChildNum must be a valid child index.
                sHibas = kData.language.dataXML.children[XMLChildNum].attributes["hibas"];
                sHelyes = kData.language.dataXML.children[XMLChildNum].attributes["helyes"];
                sVege = kData.language.dataXML.children[XMLChildNum].attributes["vege"];
                
                // For right-to-left languages each text goes through kConverter.TextToRTL, keyed
                // by this class's type name plus the text.
                if (k.data.IsRightToLeft())
                {
                    sHibas = kConverter.TextToRTL(sHibas, GetType().Name + sHibas);
                    sHelyes = kConverter.TextToRTL(sHelyes, GetType().Name + sHelyes);
                    sVege = kConverter.TextToRTL(sVege, GetType().Name + sVege);
                }
            }
            
            // Implement 'reset' UI control button
            if (controls.reset)
            {
                // The flags are handled in this order, so if play and stop are both set in one
                // frame, the game ends up stopped.
                ResetGame();
                controls.reset = false;
            }

            // Implement 'play' UI control button
            if (controls.play)
            {
                StartGame();
                controls.play = false;
            }

            // Implement 'stop' UI control button
            if (controls.stop)
            {
                StopGame();
                controls.stop = false;
            }

            // Implement 'end' UI control button
            if (controls.end && isPlaying)
            {
                // end is acted on, and cleared, only while a game is playing.
                DoEndGame();
                controls.end = false;
            }

            // Handle end game on complete
            if (revealedCount == atomCount && isPlaying)
            {
                // DoEndGame clears isPlaying, so this fires once per game; with atomCount 0 a
                // started game ends on its first frame.
                DoEndGame();
            }

            // Freeze camera
            if (gameCamera)
            {
                // The camera ignores input while the mouse is over the menu.
                if (windowRect.Contains(Input.mousePosition))
                {
                    gameCamera.freezed = true;
                } else
                {
                    gameCamera.freezed = false;
                }
            }

            // Animate frequency atom
            if (animatedAtom != null)
            {
                // Elapsed time times blinkSpeed is the curve input, so each curve is sampled from
                // 0 to 1. Example: a wrong click 0.2 s ago with blinkSpeedWrong 3 samples the
                // wrong curve at 0.6.
                if (animatedAtom.atomObj && animatedAtom.textObj)
                {
                    var animTime = 0.001f;
                    thisCurve = null;

                    if (animatedAtom.revealed)
                    {
                        blinkSpeed = blinkSpeedRight;
                        thisCurve = blinkCurveRight;
                    } else
                    {
                        blinkSpeed = blinkSpeedWrong;
                        thisCurve = blinkCurveWrong;
                    }

                    float curveValue = thisCurve.Evaluate((Time.time - blinkStart) * blinkSpeed);
                    animatedAtom.atomObj.GetComponent<Renderer>().material.SetFloat("_Fill", curveValue);
                    tempRodRenderers = animatedAtom.GetRodRenderers();
                    
                    if (tempRodRenderers != null)
                    {
                        for (r = 0; r < tempRodRenderers.Length; r++)
                        {
                            tempRodRenderers[r].material.SetFloat("_Fill", curveValue);
                        }
                    }

                    // Past 0.999 the blink is over. A revealed atom is locked at full fill and
                    // shows its label if showTextInGame is set; a wrong one keeps the curve's last
                    // value. Either way animatedAtom is released.
                    if ((Time.time - blinkStart) * blinkSpeed > 1 - animTime)
                    {
                        if (animatedAtom.revealed)
                        {
                            if (showTextInGame)
                            {
                                animatedAtom.textObj.GetComponent<Renderer>().enabled = true;
                            }

                            animatedAtom.atomObj.GetComponent<Renderer>().material.SetFloat("_Fill", 1);
                            tempRodRenderers = animatedAtom.GetRodRenderers();
                            
                            if (tempRodRenderers != null)
                            {
                                for (r = 0; r < tempRodRenderers.Length; r++)
                                {
                                    tempRodRenderers[r].material.SetFloat("_Fill", 1);
                                }
                            }
                            
                            animatedAtom = null;
                        }
                        else
                        {
                            animatedAtom = null;
                        }
                    }
                }
            }

            // Refresh menu
            RefreshMenu();

            // Refresh cameras
            UpdateCameras();

            // Handle click's and rollover's
            if (isPlaying)
            {
                UpdateClickHandler();
                
                // Cursor alpha changes only when mouse or touch availability changes: becoming
                // free shows the cursor if it was fully hidden, and becoming blocked hides it.
                var receiveClickCurrently = k.input.IsMouseFree(FreeExclude.GUIElement) && k.input.IsTouchFree(FreeExclude.GUIElement);
                
                if (receiveClick != receiveClickCurrently)
                {
                    if (receiveClickCurrently && GetCursorAlpha() == 0)
                    {
                        SetCursorAlpha(1.0f);
                    }
                    if (!receiveClickCurrently)
                    {
                        SetCursorAlpha(0.0f);
                    }
                    
                    receiveClick = receiveClickCurrently;
                }
            }

            // Toggle visibility of cursor object
            if (isPlaying && !cursorObj.activeSelf)
            {
                // cursorObj must be assigned in play mode; it is active only while a game is
                // playing.
                cursorObj.SetActive(true);
            }

            if (!isPlaying && cursorObj.activeSelf)
            {
                cursorObj.SetActive(false);
            }
        } else
        {
            // Auto refresh in editor
            for (i = 0; i < gameData.Length; i++)
            {
                // The rebuild runs once for each type whose update flag is set, and the flag is
                // cleared at the end.
                if (gameData[i].update)
                {
                    // Refresh menu
                    RefreshMenu();

                    // Collects all transforms under atomsParent; only direct children are treated
                    // as atoms below.
                    atomList = atomsParent.GetComponentsInChildren<Transform>();

                    // Clear the atoms databank
                    gameData[i].atoms = new AtomContainerClass[0];

                    // Update the atoms databank
                    for (j = 0; j < atomList.Length; j++)
                    {
                        // A child belongs to this type when its name contains the type's name
                        // anywhere, so a type name that is part of another type's name collects
                        // both types' atoms.
                        if (atomList[j].parent == atomsParent.transform && atomList[j].gameObject.name.IndexOf(gameData[i].name, 0) != -1)
                        {
                            thisAtom = new AtomContainerClass();
                            thisAtom.typeID = i;
                            thisAtom.atomObj = atomList[j].gameObject;
                            rodList = atomList[j].gameObject.GetComponentsInChildren<Transform>();
                            for (r = 0; r < rodList.Length; r++)
                            {
                                // The rod is the first direct child of the atom, in
                                // GetComponentsInChildren order.
                                if (rodList[r].parent == atomList[j] && !thisAtom.rodObj)
                                {
                                    thisAtom.rodObj = rodList[r].gameObject;
                                }
                            }
                            textList = textsParent.GetComponentsInChildren<Transform>();
                            for (r = 0; r < textList.Length; r++)
                            {
                                if (textList[r].parent == textsParent.transform)
                                {
                                    // A label is a direct child of textsParent lying closer to the
                                    // atom than the atom's bounds height; if several qualify, the
                                    // last one wins.
                                    if (Vector3.Distance(textList[r].position, thisAtom.atomObj.transform.position) < thisAtom.atomObj.GetComponent<Renderer>().bounds.size.y)
                                    {
                                        thisAtom.textObj = textList[r].gameObject;
                                    }
                                }
                            }
                            gameData[i].atoms = gameData[i].atoms.Concat(new[] { thisAtom }).ToArray();
                            // The type colour becomes the shared material colour of the last
                            // matching atom.
                            gameData[i].color = thisAtom.atomObj.GetComponent<Renderer>().sharedMaterial.color;
                        }
                    }

                    // Links the type's menu icon to its colour, its type index and this game.
                    gameData[i].iconHandler.color = gameData[i].color;
                    gameData[i].iconHandler.atomContainerTypeID = i;
                    gameData[i].iconHandler.logic = this;
                    gameData[i].update = false;
                }
            }
        }
    }

    /// <summary>
    /// Makes sure gameCamera is set, finds a second camera under it for the cursor, and copies
    /// gameCamera's field of view to that camera every frame.
    /// </summary>
    public virtual void UpdateCameras()
    {
        if (gameCamera)
        {
            if (!cursorCamera)
            {
                // GetComponentsInChildren includes gameCamera's own Camera, which is skipped; the
                // first other camera becomes cursorCamera. The search repeats each frame until one
                // is found.
                var cameraObjList = gameCamera.gameObject.GetComponentsInChildren<Camera>();
                foreach (var cameraObj in cameraObjList)
                {
                    if (cameraObj != gameCamera.GetComponent<Camera>())
                    {
                        cursorCamera = cameraObj;
                        break;
                    }
                }
            }
        }
        else
        {
            // With no gameCamera, the camera manager's current camera is used.
            gameCamera = k.cameraManager.GetCurrentCamera();
        }
        if (gameCamera && cursorCamera)
        {
            cursorCamera.fieldOfView = gameCamera.GetComponent<Camera>().fieldOfView;
        }
    }

    #region stuff

    /// <summary>
    /// Computed in RefreshMenu; while false, menu parts are hidden and the cursor tint alpha is
    /// zeroed.
    /// </summary>
    bool menuHandlerVisible;
    
    /// <summary>
    /// Filled in Awake; SetCursorAlpha and GetCursorAlpha both work over this list.
    /// </summary>
    Renderer[] cursorRenderers = new Renderer[0];
    string cursorObjBrushName = "cursorPlane";
    string cursorObjColorName = "cursorPlaneColor";

    /// <summary>
    /// Scratch flag for the fades in Update: set true at the start of each fade frame and cleared
    /// by any atom still short of its target.
    /// </summary>
    bool finish = true;

    /// <summary>
    /// Scratch array shared by several methods; it is valid only right after a GetRodRenderers
    /// call.
    /// </summary>
    MeshRenderer[] tempRodRenderers;
    /// <summary>
    /// After Update's fade blocks at most one of these is true; while either is set, clicks and
    /// hover highlighting are ignored.
    /// </summary>
    bool fadeInAll;
    bool fadeOutAll;

    /// <summary>
    /// False until the first StartGame; it gates the skin work in OnGUI.
    /// </summary>
    bool ready;

    Renderer cursorObjBrush;
    Renderer cursorObjColor;
    Camera cursorCamera;
    /// <summary>
    /// Taken from skin styles in OnGUI; ShowAnswer puts one of them on the evaluation icon.
    /// </summary>
    Texture2D textureEvaluateCorrect;
    Texture2D textureEvaluateWrong;
    Color tempColor;
    Vector3 tempVec3;
    Rect tempRect;
    /// <summary>
    /// Last seen mouse and touch availability, so Update changes cursor alpha only when it changes.
    /// </summary>
    bool receiveClick;
    /// <summary>
    /// Menu offset from the previous RefreshMenu, used to decide between snapping and easing icon
    /// rows.
    /// </summary>
    float lastVerticalOffset;

    /// <summary>
    /// Shared atom slot reused by the edit-mode rebuild; UpdateClickHandler declares its own local
    /// of the same name.
    /// </summary>
    AtomContainerClass thisAtom;
    AnimationCurve thisCurve;
    Transform[] atomList;
    Transform[] rodList;
    Transform[] textList;
    WindowChemGame windowChemGame;

    #endregion
}
