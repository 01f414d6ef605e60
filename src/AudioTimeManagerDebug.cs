using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

[System.Serializable]
public class AudioTimeManagerDebug
{
    public float length;
    public float time;
    public bool isPlaying;

    [HideInInspector]
    public bool doPlay;
}


#if UNITY_EDITOR
[CustomEditor(typeof(AudioTimeManager))]
class AudioTimeManagerInspectorEditor : NVDebugManagerInspectorEditor
{
    public override void OnInspectorGUI ()
    {   
        base.OnInspectorGUI();

        EditorGUILayout.BeginHorizontal();

        AudioTimeManager manager = (AudioTimeManager)target;


        if (!manager.debug.isPlaying) {
 
            if(GUILayout.Button("|>", GUILayout.Width(guiIconWidth))) {
                AudioTimeManager[] objs = FindObjectsOfType<AudioTimeManager>();

                for (int i = 0; i < objs.Length; i++) {
                    if (objs[i].debug.isPlaying) {
                        objs[i].debug.doPlay = false;
                        objs[i].Stop();
                        EditorUtility.SetDirty(objs[i]);
                    }
                }

                if (!manager.debug.isPlaying) {
                    manager.debug.doPlay = true;
                }
            }
        } else {
            if(GUILayout.Button("[] stop", GUILayout.Width(guiIconWidth))) {
                manager.debug.doPlay = false;

                EditorUtility.SetDirty(manager);
            }
        }



        EditorGUILayout.ProgressBar(manager.debug.time, "");

        EditorGUILayout.FloatField ("", manager.debug.time, GUILayout.Width(paramWidth));

        EditorGUILayout.EndHorizontal();

        if (manager.audioClip != null)
        {
            if (GUILayout.Button("remove audioClip", GUILayout.MaxWidth(170)))
            {
                AssetDatabase.RemoveObjectFromAsset(manager.audioClip);

                EditorUtility.SetDirty(manager);

                AssetDatabase.SaveAssets();
                AssetDatabase.ImportAsset(AssetDatabase.GetAssetPath(manager));
            }
        }
    }
}
#endif
