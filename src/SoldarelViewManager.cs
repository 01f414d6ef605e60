/*
 * A MonoBehaviour holds views, each a list of states that pair a camera with an event, and keeps
 * each state's active flag in step with k.cameraManager's current camera. Each frame, every view
 * first lets its states compare active with their last seen value and report changes to the view,
 * which starts a state's event when it turns active; then, when no transition is running, only
 * states whose camera matches the current one are marked active. Start must run before Update so
 * every state has its view. PushButton and GetActiveButtonIndex set or read the active state by
 * its position.
 */
using System;
using UnityEngine;

[Serializable]
public class SoldarelViewManagerViewState {
    [HideInInspector]
    public string name;
    public kCameraControl camera;
    public TemplateEvent templateEvent;
    public bool active;
    /// <summary>
    /// Starts false, so a state that is active from the start reports a change on its first Update.
    /// </summary>
    bool lastActive = false;
    SoldarelViewManagerView view;
    public virtual void SetView(SoldarelViewManagerView _view) {
        view = _view;
    }
    public virtual void Update() {
        // Rebuilt every frame: event "A" with camera "B" gives "A B", and a camera alone gives a
        // name that begins with a space.
        name = "";
        if (templateEvent != null) {
            name += templateEvent.name;
        }
        if (camera != null) {
            name += " " + camera.name;
        }
        if (active != lastActive) {
            // view must have been set by SoldarelViewManagerView.Start before the first Update.
            view.RequestChange(this, active);
            lastActive = active;
        }
    }
}

[Serializable]
public class SoldarelViewManagerView {
    public string name;
    public SoldarelViewManagerViewState[] states;
    SoldarelViewManager manager;
    public virtual void SetManager(SoldarelViewManager _manager) {
        manager = _manager;
    }
    public virtual void Start() {
        for (int a = 0; a < states.Length; a++) {
            states[a].SetView(this);
        }
    }
    public virtual void RequestChange(SoldarelViewManagerViewState state, bool active) {
        // Only activation acts; turning a state off starts or stops nothing.
        if (active) {
            if (state.templateEvent != null) {
                state.templateEvent.StartEvent();
            }
        }
    }
    public virtual void UpdateCurrentCamera(kCameraControl currentCamera, TransitionStruct currentTransition) {
        // While a transition runs, flags are left as they are, so no change reports until it ends.
        if (currentTransition == null) {
            for (int a = 0; a < states.Length; a++) {
                if(currentCamera == states[a].camera) {
                    states[a].active = true;
                } else {
                    states[a].active = false;
                }
            }
        }
    }
    public virtual void Update() {
        for (int a = 0; a < states.Length; a++) {
            states[a].Update();
        }
    }
    public SoldarelViewManagerView() {
        // An empty array lets Start, Update and the camera check loop zero times when no states
        // are set.
        this.states = new SoldarelViewManagerViewState[0];
    }
}

[Serializable]
public class SoldarelViewManager : MonoBehaviour {
    [HideInInspector]
    public string additionalProperties;
    public SoldarelViewManagerView[] views;
    kCameraControl currentCamera = null;
    TransitionStruct currentTransition = null;
    public virtual void PushButton(int index) {
        Debug.Log(name+" - PushButton "+index);
        // Only the first view holding an active state is changed, and index counts within that
        // view; an index out of range turns all its states off, and nothing changes if no state is
        // active.
        for (int a = 0; a < views.Length; a++) {
            var found = false;
            for (int b = 0; b < views[a].states.Length; b++) {
                if(views[a].states[b].active) {
                    found = true;
                    break;
                }
            }
            if(found) {
                for (int b = 0; b < views[a].states.Length; b++) {
                    if(b == index) {
                        views[a].states[b].active = true;
                    } else {
                        views[a].states[b].active = false;
                    }
                }
                break;
            }
        }
    }

    public virtual int GetActiveButtonIndex() {
        int found = -1;
        // Gives -1 during a transition or when no state is active, otherwise the position of the
        // first active state found.
        if (currentTransition == null) {
            for (int a = 0; a < views.Length; a++) {
                for (int b = 0; b < views[a].states.Length; b++) {
                    if (views[a].states[b].active) {
                        return b;
                    }
                }
            }
        }
        return found;
    }

    public virtual void Start() {
        for (int a = 0; a < views.Length; a++) {
            views[a].SetManager(this);
            views[a].Start();
        }
    }

    public virtual void Update() {
        for (int a = 0; a < views.Length; a++) {
            views[a].Update();
            // Read once per view inside the loop, after that view's states have processed their
            // flags, so a flag set by PushButton is seen before this check can reassign it.
            this.currentCamera = k.cameraManager.GetCurrentCamera();
            this.currentTransition = k.cameraManager.GetCurrentTransition();
            views[a].UpdateCurrentCamera(currentCamera, currentTransition);
        }
    }

    public SoldarelViewManager() {
        this.views = new SoldarelViewManagerView[0];
    }
}
