/*
 * Copies the current screen width and height into two static fields on each Update, which
 * ExecuteInEditMode also runs in the editor, so other code can read them.
 */
using LitJson;
using UnityEngine;
using Debug = RenderSharp.Debug;

/// <summary>
/// 
/// </summary>
[System.Serializable]
[ExecuteInEditMode()]
[AddComponentMenu("Teltatix Assets NG/Service/Utils/ExecuteInEditMode")]
public class kExecuteInEditMode : kAsset {

    #region Public variables

    public static int screenWidth;
    public static int screenHeight;

    #endregion

    /// <summary>
    /// 
    /// </summary>
    public virtual void Update() {
        kExecuteInEditMode.screenWidth = Screen.width;
        kExecuteInEditMode.screenHeight = Screen.height;
    }

}
