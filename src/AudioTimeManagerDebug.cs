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

        AudioTimeManager obj = (AudioTimeManager)target;


        if (!obj.debug.isPlaying) {
 
            if(GUILayout.Button("|>", GUILayout.Width(guiIconWidth))) {
                AudioTimeManager[] objs = FindObjectsOfType<AudioTimeManager>();

                for (int i = 0; i < objs.Length; i++) {
                    if (objs[i].debug.isPlaying) {
                        objs[i].debug.doPlay = false;
                        objs[i].Stop();
                        EditorUtility.SetDirty(objs[i]);
                    }
                }

                if (!obj.debug.isPlaying) {
                    obj.debug.doPlay = true;
                }
            }
        } else {
            if(GUILayout.Button("[] stop", GUILayout.Width(guiIconWidth))) {
                obj.debug.doPlay = false;

                EditorUtility.SetDirty(obj);
            }
        }



        EditorGUILayout.ProgressBar(obj.debug.time, "");

        EditorGUILayout.FloatField ("", obj.debug.time, GUILayout.Width(paramWidth));

        EditorGUILayout.EndHorizontal();

        if (obj.audioClip != null)
        {
            if (GUILayout.Button("remove audioClip", GUILayout.MaxWidth(170)))
            {
                AssetDatabase.RemoveObjectFromAsset(obj.audioClip);

                EditorUtility.SetDirty(obj);

                AssetDatabase.SaveAssets();
                AssetDatabase.ImportAsset(AssetDatabase.GetAssetPath(obj));
            }
        }
    }
}
#endif
