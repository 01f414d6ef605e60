/*
 * Runs a find-the-chameleon round. One mesh is rotated, moved, scaled and tinted to match a preset
 * position over a chosen background, and clicking it starts a timed restart. DoStart clears every
 * position's seen flag and calls Start, which picks a layout and a position that differ from the
 * previous ones and copies that position's transform and color. Update turns changes of the inGame
 * flag into scene changes, hiding or showing a background chameleon. In the editor, it rebuilds
 * the position lists and previews the selected layout.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class LogicChameleonGameData {
    /// <summary>
    /// Put on the background object's material when this layout is picked.
    /// </summary>
    public Texture2D backgroundImage;

    /// <summary>
    /// Rebuilt from layoutParent's children when update is ticked in the editor.
    /// </summary>
    public KameleonData[] kameleonData;

    public GameObject layoutParent;

    /// <summary>
    /// Editor trigger: Update refills kameleonData from layoutParent, then clears this flag.
    /// </summary>
    public bool update = false;
}

[	System.Serializable	]
[ExecuteInEditMode]
public class LogicChameleon : Logic {
    /// <summary>
    /// Gates clicks: OnMouseDown and OnClick act only while it is true, and DoRestart clears it as
    /// soon as a restart begins.
    /// </summary>
    public bool occlusion;

    public GameObject kameleon;

    public Texture2D backgroundImage;

    public GameObject editorBG;

    /// <summary>
    /// Editor trigger that reruns the layout preview in Start.
    /// </summary>
    public bool update = false;

    /// <summary>
    /// The chosen layout; in the editor it also selects which layout is previewed.
    /// </summary>
    public int layoutIndex;

    public int randomPositionIndex;

    public GameObject[] bgKameleons;

    /// <summary>
    /// Inspector triggers, each handled once by the next Update in play mode.
    /// </summary>
    public bool doStart = false;
    public bool doEnd = false;

    public float waitTime = 2f;

    public LogicChameleonGameData[] layouts = new LogicChameleonGameData[0];

    /// <summary>
    /// inGame is the requested state and gameReady the applied one; Update acts only when they
    /// differ.
    /// </summary>
    private bool inGame = false;
    private bool gameReady = false;

    private bool doClick = false;

    /// <summary>
    /// Previous picks, kept so the next round avoids repeating them; both start at 0.
    /// </summary>
    private int lastRandomPositionIndex;
    private int lastLayoutIndex;

    public override void Awake() {
        base.Awake();
        Reset();
    }

    public override void DoEnterLogic(bool needReset) {
        base.DoEnterLogic(needReset);

        DoStart();
    }

    public override void DoExitLogic(bool needReset) {
        base.DoExitLogic(needReset);

        DoEnd();
    }

    public override void DoContinueLogic() {
        base.DoContinueLogic();
    }

    public override void DoGetCurrentQuestion() {
        base.DoGetCurrentQuestion();
    }

    public override void DoStartCurrentQuestion() {
        base.DoStartCurrentQuestion();
    }

    public override void ResetLogic() {
        base.ResetLogic();
    }

    public override void ResetData() {
        base.ResetData();
    }

    public override void ResetWindows() {
        base.ResetWindows();
    }

    virtual public void Reset() {
    }

    virtual public void DoEnd() {
        // Only hides the chameleon; inGame and occlusion are left unchanged.
        GetComponent<Renderer>().enabled = false;
    }

    virtual public IEnumerator DoRestart() {
        // Clearing inGame lets Update swap in a background chameleon, and clearing occlusion
        // blocks further clicks during the wait.
        inGame = false;
        occlusion = false;

        yield	return	new WaitForSeconds(waitTime);

        DoStart();
    }

    virtual public void DoStart() {
        occlusion = true;
        inGame = true;

        GetComponent<Renderer>().enabled = true;

        // Seen flags are cleared in every layout before each pick.
        for (int i = 0; i < layouts.Length; i++) {
            for (int o = 0; o < layouts[i].kameleonData.Length; o++) {
                layouts[i].kameleonData[o].seen = false;
            }
        }

        Start();
    }

    public override void Start() {
        // Caps the search at 10 passes; if no pass lands on an unseen position, the last pick is
        // used anyway.
        int maxCount = 10;
        if (Application.isPlaying) {
            for (int j = 0; j < maxCount; j++) {
                // Rerolls the layout only while it equals the previous one; with one layout or
                // none, the loop exits at once. Example: with three layouts and both indices at 1,
                // draws continue until 0 or 2 comes up.
                while (layoutIndex == lastLayoutIndex) {
                    if (layouts.Length <= 1) {
                        break;
                    }

                    layoutIndex = Random.Range(0, layouts.Length);
                }

                // Likewise rerolls the position within the chosen layout while it equals the
                // previous position and the layout has more than one.
                while (randomPositionIndex == lastRandomPositionIndex && layouts[layoutIndex].kameleonData.Length > 1) {
                    randomPositionIndex = Random.Range(0, layouts[layoutIndex].kameleonData.Length);
                }

                // A layout with a single position always uses index 0.
                if (layouts[layoutIndex].kameleonData.Length < 2) {
                    randomPositionIndex = 0;
                }

                if (!layouts[layoutIndex].kameleonData[randomPositionIndex].seen) {
                    break;
                }
            }

            // At runtime, Renderer.material gives the background its own material instance, while
            // the edit-mode branch below writes sharedMaterial.
            editorBG.GetComponent<Renderer>().material.mainTexture = (Texture)layouts[layoutIndex].backgroundImage;
            print("layout #" + layoutIndex + " pos #" + randomPositionIndex);

            if (layouts[layoutIndex].kameleonData.Length < 2) {
                randomPositionIndex = 0;
            }

            // The chameleon takes the chosen marker's rotation, position and scale.
            transform.eulerAngles = layouts[layoutIndex].kameleonData[randomPositionIndex].transform.eulerAngles;
            transform.position = layouts[layoutIndex].kameleonData[randomPositionIndex].transform.position;
            transform.localScale = layouts[layoutIndex].kameleonData[randomPositionIndex].transform.localScale;

            layouts[layoutIndex].kameleonData[randomPositionIndex].seen = true;

            GetComponent<Renderer>().material.color = layouts[layoutIndex].kameleonData[randomPositionIndex].color;

            // Stored so that the next round's rerolls avoid this pick.
            lastRandomPositionIndex = randomPositionIndex;

            lastLayoutIndex = layoutIndex;
        } else {
            // Edit-mode preview: shows only the markers of the current layoutIndex and hides all
            // others.
            editorBG.GetComponent<Renderer>().sharedMaterial.mainTexture = (Texture)layouts[layoutIndex].backgroundImage;
            for (int k = 0; k < layouts.Length; k++) {
                for (int m = 0; m < layouts[k].kameleonData.Length; m++) {
                    if (k == layoutIndex) {
                        layouts[k].kameleonData[m].gameObject.GetComponentInChildren<Renderer>().enabled = true;
                    } else {
                        layouts[k].kameleonData[m].gameObject.GetComponentInChildren<Renderer>().enabled = false;
                    }
                }
            }
        }
    }

    public override void Update() {
        base.Update();

        if (Application.isPlaying) {
            if (doStart) {
                DoStart();
                doStart = false;
            }

            if (doEnd) {
                DoEnd();
                doEnd = false;
            }

            // Runs once per change of inGame: entering a round hides every background chameleon
            // and enables clicks.
            if (inGame) {
                if (!gameReady) {
                    for (int i = 0; i < bgKameleons.Length; i++) {
                        if (bgKameleons[i]) {
                            bgKameleons[i].GetComponent<Renderer>().enabled = false;
                        }
                    }

                    occlusion = true;

                    gameReady = true;
                }
            } else {
                // Leaving a round restores the default background and shows one random background
                // chameleon while hiding this one; a null slot leaves both renderers as they were.
                if (gameReady) {
                    editorBG.GetComponent<Renderer>().material.mainTexture = (Texture)backgroundImage;

                    int index = Random.Range(0, bgKameleons.Length);

                    if (bgKameleons[index]) {
                        bgKameleons[index].GetComponent<Renderer>().enabled = true;
                        GetComponent<Renderer>().enabled = false;
                    }

                    occlusion = false;

                    gameReady = false;
                }
            }
        } else {
            // Edit mode only: the update flags act as inspector buttons.
            if (update) {
                Start();

                update = false;
            }

            for (int i = 0; i < layouts.Length; i++) {
                if (layouts[i].update) {
                    if (layouts[i].layoutParent) {
                        // Each marker gets its position in the list as its index and receives this
                        // object's mesh, so the preview shows the chameleon's own shape.
                        Component[] components = layouts[i].layoutParent.GetComponentsInChildren<KameleonData>();
                        layouts[i].kameleonData = new KameleonData[components.Length];
                        int index = 0;
                        foreach (KameleonData component in components) {
                            layouts[i].kameleonData[index] = component;
                            component.index = index;
                            component.gameObject.GetComponent<MeshFilter>().sharedMesh = gameObject.GetComponent<MeshFilter>().sharedMesh;
                            index++;
                        }
                    }
                    layouts[i].update = false;
                }
            }
        }
    }

    virtual public void OnClick() {
        if (occlusion) {
            // A click restarts only once per round, because DoRestart clears occlusion before its
            // first yield.
            StartCoroutine(DoRestart());
        }
    }

    virtual public void OnMouseDown() {
        // Called when the object's collider is clicked; the check repeats the gate that OnClick
        // applies itself.
        if (occlusion) {
            OnClick();
        }
    }
}
