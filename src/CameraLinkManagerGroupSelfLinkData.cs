using UnityEngine;

/// <summary>
/// Serializable so Unity saves these public switches; each starts off (false).
/// </summary>
[System.Serializable]
public class CameraLinkManagerGroupSelfLinkData  {

    //添加图片宽高适配开关
    public bool matchWidth;
    //添加反向遮罩
    public bool reverseMaskSwitch;
    //添加线性遮罩开关
    public bool linearMaskSwitch;

    //添加淡入淡出
    //图片的淡入淡出
    public bool switchFade;
    //全部图片淡入淡出
    public bool solidFade;
    //视角淡入淡出
    public bool viewFade;
    //贴图淡入淡出
    public bool textureFade;
}
