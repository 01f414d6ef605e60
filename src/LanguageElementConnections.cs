/*
 * Builds a JSON-like text fragment for the current scene. For each qualifying button it lists the
 * translation ids of texts visible through the cameras the button's events reach, and the quiz
 * translation ids its logic events start. GetCamerasByButton and GetQuizIdsByButton walk an event
 * and its linked events recursively. LogLanguageElementConnections combines their results with
 * IsLayerRendered, which tests either a camera's culling mask or, for the animated camera, the
 * union of all phase masks. Awake caches the TemplateEventManager and AnimationLayerChange found
 * in the scene. The log method looks the manager up again if it is still null, but IsLayerRendered
 * only uses the cached AnimationLayerChange.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class LanguageElementConnections : MonoBehaviour {
    /// <summary>
    /// Each reference is filled only when unset, so a value assigned before Awake is kept; either
    /// stays null when the scene holds no such object.
    /// </summary>
    public virtual void Awake() {
        if (this.templateManager == null) {
            this.templateManager = FindObjectOfType<TemplateEventManager>();
        }
        if (this.animationLayerChange == null) {
            this.animationLayerChange = FindObjectOfType<AnimationLayerChange>();
        }
    }
    /// <summary>
    /// Collects cameras depth-first, first from every event a TemplateEventCaseGlobalState lists,
    /// then from linkedEvents, appending in loop order without removing duplicates. The event's own
    /// TemplateEventCamera target is used only as a fallback when nothing was found below it.
    /// </summary>
    public virtual UnityEngine.Camera[] GetCamerasByButton(TemplateEvent eventReference) {
        int index = 0;
        int linkedIndex = 0;
        UnityEngine.Camera[] result = new UnityEngine.Camera [0];
        // All case lists feed one result: isEnabled, isDisabled, then the events of every
        // project-id, language and template-manager case entry.
        if (eventReference.GetComponent<TemplateEventCaseGlobalState>() != null) {
            TemplateEventCaseGlobalState caseGlobalState = eventReference.GetComponent<TemplateEventCaseGlobalState>();
            for (index = 0; index < caseGlobalState.isEnabled.Length; index++) {
                result = result.Concat<UnityEngine.Camera>(this.GetCamerasByButton(caseGlobalState.isEnabled[index])).ToArray<UnityEngine.Camera>();
            }
            for (index = 0; index < caseGlobalState.isDisabled.Length; index++) {
                result = result.Concat<UnityEngine.Camera>(this.GetCamerasByButton(caseGlobalState.isDisabled[index])).ToArray<UnityEngine.Camera>();
            }
            for (index = 0; index < caseGlobalState.projectIdGlobalState.Length; index++) {
                for (linkedIndex = 0; linkedIndex < caseGlobalState.projectIdGlobalState[index].events.Length; linkedIndex++) {
                    result = result.Concat<UnityEngine.Camera>(this.GetCamerasByButton(caseGlobalState.projectIdGlobalState[index].events[linkedIndex])).ToArray<UnityEngine.Camera>();
                }
            }
            for (index = 0; index < caseGlobalState.languageGlobalState.Length; index++) {
                for (linkedIndex = 0; linkedIndex < caseGlobalState.languageGlobalState[index].events.Length; linkedIndex++) {
                    result = result.Concat<UnityEngine.Camera>(this.GetCamerasByButton(caseGlobalState.languageGlobalState[index].events[linkedIndex])).ToArray<UnityEngine.Camera>();
                }
            }
            for (index = 0; index < caseGlobalState.templateManagerGlobalState.caseEvent.Length; index++) {
                for (linkedIndex = 0; linkedIndex < caseGlobalState.templateManagerGlobalState.caseEvent[index].events.Length; linkedIndex++) {
                    result = result.Concat<UnityEngine.Camera>(this.GetCamerasByButton(caseGlobalState.templateManagerGlobalState.caseEvent[index].events[linkedIndex])).ToArray<UnityEngine.Camera>();
                }
            }
        }
        for (index = 0; index < eventReference.linkedEvents.Length; index++) {
            result = result.Concat<UnityEngine.Camera>(this.GetCamerasByButton(eventReference.linkedEvents[index])).ToArray<UnityEngine.Camera>();
        }
        // Example: an event with cameraTo B whose linked event yields camera A returns [A] only;
        // the same event with no links and no case component returns [B].
        if (result.Length == 0 && eventReference.GetComponent<TemplateEventCamera>() != null && eventReference.GetComponent<TemplateEventCamera>().cameraTo != null) {
            result = result.Concat<UnityEngine.Camera>(new UnityEngine.Camera[] {
                eventReference.GetComponent<TemplateEventCamera>().cameraTo
            }).ToArray<UnityEngine.Camera>();
        }
        return result;
    }
    /// <summary>
    /// Reads ids from the event's TemplateEventLogicControl according to its action type, then
    /// merges ids from linked events recursively, adding each id only if it is not already in the
    /// result.
    /// </summary>
    public virtual string[] GetQuizIdsByButton(TemplateEvent eventReference) {
        int index = 0;
        int queueIndex = 0;
        string[] result = new string [0];
        LogicControl logicControl = null;
        TemplateEventLogicControl logicEvent = null;
        string[] ids = null;
        if (eventReference.GetComponent<TemplateEventLogicControl>() != null) {
            logicEvent = eventReference.GetComponent<TemplateEventLogicControl>();
            logicControl = logicEvent.GetLogicControl();
            // StartQueue reads the logic control's current logicIndex, while StartLogicByIndex
            // uses the index stored on the event itself.
            if (logicEvent.actionType == TemplateEventLogicActionType.StartQueue) {
                result = logicControl.logics[logicControl.logicIndex].GetQuizItemTranslationIds();
            } else if (logicEvent.actionType == TemplateEventLogicActionType.StartLogicByIndex) {
                result = logicControl.logics[logicEvent.logicIndex].GetQuizItemTranslationIds();
            } else if (logicEvent.actionType == TemplateEventLogicActionType.StartSpecificQueue) {
                // gameQueue is a comma-separated list of logic indices; repeats are dropped and
                // first-seen order is kept, so "2,0,2" gives [2, 0].
                string[] game_queue = logicEvent.gameQueue.Split(",".ToCharArray());
                int[] startQueue = new int[0];
                for (index = 0; index < game_queue.Length; index++) {
                    if (!kUtils.StringEmpty(game_queue[index]) && !kUtils.IsIntInArray(int.Parse(game_queue[index]), startQueue)) {
                        startQueue = startQueue.Concat(new int[] {
                            int.Parse(game_queue[index])
                        }).ToArray();
                    }
                }
                // Ids of each listed logic are appended in queue order, skipping ids already
                // collected, so an id shared by logics 2 and 0 appears once.
                for (index = 0; index < startQueue.Length; index++) {
                    ids = logicControl.logics[startQueue[index]].GetQuizItemTranslationIds();
                    for (queueIndex = 0; queueIndex < ids.Length; queueIndex++) {
                        if (!kUtils.IsStringInArray(ids[queueIndex], result)) {
                            result = result.Concat(new string[] {
                                ids[queueIndex]
                            }).ToArray();
                        }
                    }
                }
            } else if (logicEvent.actionType == TemplateEventLogicActionType.StartLogicByReference) {
                result = logicEvent.logicReference.GetQuizItemTranslationIds();
            }
        }
        for (index = 0; index < eventReference.linkedEvents.Length; index++) {
            ids = this.GetQuizIdsByButton(eventReference.linkedEvents[index]);
            for (queueIndex = 0; queueIndex < ids.Length; queueIndex++) {
                if (!kUtils.IsStringInArray(ids[queueIndex], result)) {
                    result = result.Concat(new string[] {
                        ids[queueIndex]
                    }).ToArray();
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Returns "" when no TemplateEventManager can be found. Otherwise it returns "sceneId":{...}
    /// with one member per button, for example
    /// "s":{"b":{"infoId":"x","textIds":{"t1":{"hint":true}},"quizIds":["q1"]}}. The text is built
    /// by string concatenation, each list trimming its own trailing comma.
    /// </summary>
    public virtual string LogLanguageElementConnections() {
        int index = 0;
        int renderedIndex = 0;
        int subStringIndex = 0;
        var subString = "";
        if (this.templateManager == null) {
            this.templateManager = FindObjectOfType<TemplateEventManager>();
        }
        if (this.templateManager != null) {
            string result = "\"" + k.data.GetSceneId() + "\":{";
            for (index = 0; index < this.templateManager.buttons.Length; index++) {
                // A button is skipped when its slot is null or k.controlButtons.GetButton finds
                // nothing for its id.
                if (this.templateManager.buttons[index] != null && k.controlButtons.GetButton(this.templateManager.buttons[index].id) != null) {
                    string buttonId = "\"" + this.templateManager.buttons[index].id + "\":{";
                    string data = "";
                    // Only TemplateEventButton components without a TemplateEventButtonToggle
                    // produce data; any other button leaves data empty and is omitted at the check
                    // below.
                    if (this.templateManager.buttons[index].GetComponent<TemplateEventButton>() != null && this.templateManager.buttons[index].GetComponent<TemplateEventButtonToggle>() == null) {
                        UnityEngine.Camera[] renderedCameras = this.GetCamerasByButton(this.templateManager.buttons[index]);
                        if (!kUtils.StringEmpty(k.controlButtons.GetButton(this.templateManager.buttons[index].id).infoId)) {
                            data += "\"infoId\":\"" + k.controlButtons.GetButton(this.templateManager.buttons[index].id).infoId + "\",";
                        }
                        bool first = true;
                        string[] renderedIds = new string[0];
                        // A text is collected when some reached camera renders its layer, its
                        // translation id is non-empty and new, and loadFromDataFile is set; 2D
                        // texts are scanned before 3D ones for each camera.
                        for (renderedIndex = 0; renderedIndex < renderedCameras.Length; renderedIndex++) {
                            for (subStringIndex = 0; subStringIndex < k.textManager.text2Ds.Length; subStringIndex++) {
                                if (this.IsLayerRendered(renderedCameras[renderedIndex], k.textManager.text2Ds[subStringIndex].gameObject.layer) && !kUtils.StringEmpty(k.textManager.text2Ds[subStringIndex].GetTranslationId()) && !kUtils.IsStringInArray(k.textManager.text2Ds[subStringIndex].GetTranslationId(), renderedIds) && k.textManager.text2Ds[subStringIndex].loadFromDataFile) {
                                    renderedIds = renderedIds.Concat(new string[] {
                                        k.textManager.text2Ds[subStringIndex].GetTranslationId()
                                    }).ToArray();
                                }
                            }
                            for (subStringIndex = 0; subStringIndex < k.textManager.text3Ds.Length; subStringIndex++) {
                                if (this.IsLayerRendered(renderedCameras[renderedIndex], k.textManager.text3Ds[subStringIndex].gameObject.layer) && !kUtils.StringEmpty(k.textManager.text3Ds[subStringIndex].GetTranslationId()) && !kUtils.IsStringInArray(k.textManager.text3Ds[subStringIndex].GetTranslationId(), renderedIds) && k.textManager.text3Ds[subStringIndex].loadFromDataFile) {
                                    renderedIds = renderedIds.Concat(new string[] {
                                        k.textManager.text3Ds[subStringIndex].GetTranslationId()
                                    }).ToArray();
                                }
                            }
                        }
                        if (renderedIds.Length > 1) {
                            renderedIds = kUtils.QuickSortString(renderedIds);
                        }
                        // The first id opens the "textIds" object and later ids are appended to
                        // it. hint is true when the matching 2D text, looked up first, or else the
                        // 3D text has a non-empty hint.
                        for (subStringIndex = 0; subStringIndex < renderedIds.Length; subStringIndex++) {
                            if (first) {
                                first = false;
                                if (k.textManager.GetText2DByTranslationId(renderedIds[subStringIndex]) != null) {
                                    // bool.ToString gives "True" or "False", so ToLower is needed
                                    // to produce the JSON literals true and false.
                                    data += "\"textIds\":{\"" + renderedIds[subStringIndex] + "\":{\"hint\":" + (!kUtils.StringEmpty(k.textManager.GetText2DByTranslationId(renderedIds[subStringIndex]).hint)).ToString().ToLower() + "},";
                                } else if (k.textManager.GetText3DByTranslationId(renderedIds[subStringIndex]) != null) {
                                    data += "\"textIds\":{\"" + renderedIds[subStringIndex] + "\":{\"hint\":" + (!kUtils.StringEmpty(k.textManager.GetText3DByTranslationId(renderedIds[subStringIndex]).hint)).ToString().ToLower() + "},";
                                }
                            } else {
                                if (k.textManager.GetText2DByTranslationId(renderedIds[subStringIndex]) != null) {
                                    data += "\"" + renderedIds[subStringIndex] + "\":{\"hint\":" + (!kUtils.StringEmpty(k.textManager.GetText2DByTranslationId(renderedIds[subStringIndex]).hint)).ToString().ToLower() + "},";
                                } else if (k.textManager.GetText3DByTranslationId(renderedIds[subStringIndex]) != null) {
                                    data += "\"" + renderedIds[subStringIndex] + "\":{\"hint\":" + (!kUtils.StringEmpty(k.textManager.GetText3DByTranslationId(renderedIds[subStringIndex]).hint)).ToString().ToLower() + "},";
                                }
                            }
                        }
                        // Replaces the last entry's trailing comma with the object's closing
                        // brace, then adds a comma to separate the object from quizIds.
                        if (!first) {
                            data = data.Remove(data.Length - 1);
                            data += "},";
                        }
                        first = true;
                        string[] ids = this.GetQuizIdsByButton(this.templateManager.buttons[index]);
                        for (renderedIndex = 0; renderedIndex < ids.Length; renderedIndex++) {
                            if (first) {
                                first = false;
                                data += "\"quizIds\":[\"" + ids[renderedIndex] + "\",";
                            } else {
                                data += "\"" + ids[renderedIndex] + "\",";
                            }
                        }
                        if (!first) {
                            data = data.Remove(data.Length - 1);
                            data += "]";
                        }
                        // Drops the comma left when infoId or textIds is the last part written,
                        // for example a button with an infoId but no texts or quizzes.
                        if (data.Length > 0 && data[data.Length - 1] == ",".ToCharArray()[0]) {
                            data = data.Remove(data.Length - 1);
                        }
                    }
                    if (!kUtils.StringEmpty(data)) {
                        result += buttonId;
                        result += data;
                        // The separator depends on the button's index, not on whether later
                        // buttons are written, so a trailing comma can remain; the check after the
                        // loop removes it.
                        result += "}" + (index < this.templateManager.buttons.Length - 1 ? "," : "");
                    }
                }
            }
            // When no button was written, result ends with "{" and the output is "sceneId":{}.
            if (result[result.Length - 1] == ",".ToCharArray()[0]) {
                result = result.Remove(result.Length - 1);
            }
            result += "}";
            subString = result;
        }
        return subString;
    }
    /// <summary>
    /// Tests bit _layer of a mask. For the camera AnimationLayerChange animates, the mask is the OR
    /// of every phase's layerMask, so a layer shown in any phase counts. Example: masks 1 and 4
    /// combine to 5, so layer 2 (bit 4) is rendered and layer 1 (bit 2) is not. With no phases the
    /// mask stays 0. Any other camera uses its cullingMask.
    /// </summary>
    public virtual bool IsLayerRendered(UnityEngine.Camera _camera, int _layer) {
        bool result = false;
        int index = 0;
        int mask = 0;
        if (this.animationLayerChange != null && this.animationLayerChange.animatedCamera != null && this.animationLayerChange.animatedCamera.GetComponent<UnityEngine.Camera>() == _camera) {
            for (index = 0; index < this.animationLayerChange.phases.Length; index++) {
                if (index == 0) {
                    mask = (int)this.animationLayerChange.phases[index].layerMask;
                } else {
                    mask |= this.animationLayerChange.phases[index].layerMask.value;
                }
            }
            result = (mask & (1 << _layer)) != 0;
        } else {
            result = (_camera.cullingMask & (1 << _layer)) != 0;
        }
        return result;
    }
    [HideInInspector]
    public string additionalProperties;
    /// <summary>
    /// Set by Awake, or lazily by LogLanguageElementConnections for the manager only.
    /// </summary>
    TemplateEventManager templateManager;
    AnimationLayerChange animationLayerChange;
}
