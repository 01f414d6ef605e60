/*
 * Starts the scene's EasyARBehaviour and logs an error first if its key still holds the
 * placeholder box text. It then subscribes to the found, lost and text events of each AR camera
 * and the load and unload events of each image tracker from ARBuilder, and logs every event. A
 * received text is also shown on screen for two seconds. The text handler only sets a flag, and
 * OnGUI starts the timing coroutine and draws the box while it runs.
 */
using UnityEngine;
using System.Collections;

namespace EasyAR
{
    public class ARIsEasyBehaviour : MonoBehaviour
    {
        const string title = "Please enter KEY first!";
        const string boxtitle = "===PLEASE ENTER YOUR KEY HERE===";
        const string keyMessage = "Steps to create the key for this sample:\n  1. login www.easyar.com\n  2. create app with\n      Name: HelloARQRCode (Unity)\n      Bundle ID: cn.easyar.samples.unity.helloarqrcode\n  3. find the created item in the list and show key\n  4. replace all text in TextArea with your key";
        private bool startShowMessage;
        private bool isShowing;
        private string textMessage;

        void Awake()
        {
            // An EasyARBehaviour must be in the scene; otherwise this is null and the Key check
            // throws.
            var frameGrabber = GameObject.FindObjectOfType<EasyARBehaviour>();
            if (frameGrabber.Key.Contains(boxtitle))
            {
                Debug.LogError(title + " " + keyMessage);
            }
            // Initialize runs even with the placeholder key; that case is only logged.
            frameGrabber.Initialize();

            foreach (var camera in ARBuilder.Instance.ARCameraBehaviours)
            {
                camera.TargetFound += OnTargetFound;
                camera.TargetLost += OnTargetLost;
                camera.TextMessage += OnTextMessage;
            }

            foreach (var tracker in ARBuilder.Instance.ImageTrackerBehaviours)
            {
                tracker.TargetLoad += OnTargetLoad;
                tracker.TargetUnload += OnTargetUnload;
            }
        }

        private void OnTargetFound(ARCameraBaseBehaviour arcameraBehaviour, TargetAbstractBehaviour targetBehaviour, Target target)
        {
            Debug.Log(" Found: " + target.Id);
        }

        private void OnTargetLost(ARCameraBaseBehaviour arcameraBehaviour, TargetAbstractBehaviour targetBehaviour, Target target)
        {
            Debug.Log(" Lost: " + target.Id);
        }

        private void OnTargetLoad(ImageTrackerBaseBehaviour trackerBehaviour, ImageTargetBaseBehaviour targetBehaviour, Target target, bool status)
        {
            Debug.Log(" Load target (" + status + "): " + target.Id + " (" + target.Name + ")" + "  -> " + trackerBehaviour);
        }

        private void OnTargetUnload(ImageTrackerBaseBehaviour trackerBehaviour, ImageTargetBaseBehaviour targetBehaviour, Target target, bool status)
        {
            Debug.Log(" Unload target (" + status + "): " + target.Id + " (" + target.Name + ")" + "  -> " + trackerBehaviour);
        }

        private void OnTextMessage(ARCameraBaseBehaviour arcameraBehaviour, string text)
        {
            // Only the latest text is kept: a new message replaces the text of a box already
            // showing, and the two-second timer does not restart.
            textMessage = text;
            startShowMessage = true;
            Debug.Log("got text: " + text);
        }

        IEnumerator ShowMessage()
        {
            isShowing = true;
            yield return new WaitForSeconds(2);
            isShowing = false;
        }

        void OnGUI()
        {
            // The flag is cleared on the next OnGUI pass, so each message starts at most one
            // coroutine, and none while one runs.
            if (startShowMessage)
            {
                if (!isShowing)
                {
                    StartCoroutine(ShowMessage());
                }
                startShowMessage = false;
            }

            if (isShowing)
            {
                // The box spans the screen width minus 10-pixel margins and is 30 pixels tall,
                // with its top at mid-height.
                GUI.Box(new Rect(10, Screen.height / 2, Screen.width - 20, 30), textMessage);
            }
        }
    }
}
