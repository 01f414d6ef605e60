using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This script is responsible for switching the skin of the screenshot application.
/// </summary>
[Serializable]
public class ScreenshotSkinChanger : MonoBehaviour
{
    /// <summary>Do not edit this value!</summary>
    [HideInInspector] public String additionalProperties;

    // Whether the default skin is active
    private bool isDefaultSkin;

    // Whether the box is in portrait mode
    private bool isPortrait;

    // Panels
    [Header("Panels")]
    public Image screenshotCropPanelImg;
    public Image topMiddlePanelImg;
    public Image topRightPanelImg;
    public Image topLeftPanelImg;
    public Image leftMiddlePanelImg;
    public Image leftBottomPanelImg;
    public Image bottomMiddlePanelImg;
    public Image bottomRightPanelImg;
    public Image rightMiddlePanelImg;
    public Image crossPanelImg;

    // Buttons
    [Header("Buttons")]
    public Image oneByOneButtonImg;
    public Image fourByThreeButtonImg;
    public Image threeByTwoButtonImg;
    public Image sixteenByNineButtonImg;
    public Image screenshotCropButtonImg;
    public Image screenshotFullButtonImg;
    public Image screenshotExitButtonImg;

    // Panels Sprites
    [Header("Rect Sprites")]
    public Sprite screenshotCropPanelSpriteFlat;
    public Sprite screenshotCropPanelSpriteDefault;
    public Sprite crossPanelSpriteFlat;
    public Sprite crossPanelSpriteDefault;
    public Sprite roundHandleSpriteFlat;
    public Sprite roundHandleSpriteDefault;
    public Sprite diamondHandleSpriteFlat;
    public Sprite diamondHandleSpriteDefault;

    // Buttons Sprites
    [Header("Button Sprites")]
    public Sprite oneByOneButtonSpriteFlat;
    public Sprite oneByOneButtonSpriteDefault;
    public Sprite fourByThreeButtonSpriteFlat;
    public Sprite fourByThreeButtonSpriteDefault;
    public Sprite threeByFourButtonSpriteFlat;
    public Sprite threeByFourButtonSpriteDefault;
    public Sprite threeByTwoButtonSpriteFlat;
    public Sprite threeByTwoButtonSpriteDefault;
    public Sprite twoByThreeButtonSpriteFlat;
    public Sprite twoByThreeButtonSpriteDefault;
    public Sprite sixteenByNineButtonSpriteFlat;
    public Sprite sixteenByNineButtonSpriteDefault;
    public Sprite nineBySixteenButtonSpriteFlat;
    public Sprite nineBySixteenButtonSpriteDefault;
    public Sprite screenshotCropButtonSpriteFlat;
    public Sprite screenshotCropButtonSpriteDefault;
    public Sprite screenshotFullButtonSpriteFlat;
    public Sprite screenshotFullButtonSpriteDefault;
    public Sprite screenshotExitButtonSpriteFlat;
    public Sprite screenshotExitButtonSpriteDefault;

    /// <summary>
    /// Changes the aspect ratio buttons.
    /// </summary>
    /// <param name="_isPortrait">Portrait mode (true or false)</param>
    public virtual void ChangeAspectRatioButtons(Boolean _isPortrait)
    {
        isPortrait = _isPortrait;

        if (!_isPortrait && isDefaultSkin)
        {
            oneByOneButtonImg.sprite = oneByOneButtonSpriteDefault;
            fourByThreeButtonImg.sprite = fourByThreeButtonSpriteDefault;
            threeByTwoButtonImg.sprite = threeByTwoButtonSpriteDefault;
            sixteenByNineButtonImg.sprite = sixteenByNineButtonSpriteDefault;
        }
        else if (!_isPortrait && !isDefaultSkin)
        {
            oneByOneButtonImg.sprite = oneByOneButtonSpriteFlat;
            fourByThreeButtonImg.sprite = fourByThreeButtonSpriteFlat;
            threeByTwoButtonImg.sprite = threeByTwoButtonSpriteFlat;
            sixteenByNineButtonImg.sprite = sixteenByNineButtonSpriteFlat;
        }
        else if (_isPortrait && isDefaultSkin)
        {
            oneByOneButtonImg.sprite = oneByOneButtonSpriteDefault;
            fourByThreeButtonImg.sprite = threeByFourButtonSpriteDefault;
            threeByTwoButtonImg.sprite = twoByThreeButtonSpriteDefault;
            sixteenByNineButtonImg.sprite = nineBySixteenButtonSpriteDefault;
        }
        else if (_isPortrait && !isDefaultSkin)
        {
            oneByOneButtonImg.sprite = oneByOneButtonSpriteFlat;
            fourByThreeButtonImg.sprite = threeByFourButtonSpriteFlat;
            threeByTwoButtonImg.sprite = twoByThreeButtonSpriteFlat;
            sixteenByNineButtonImg.sprite = nineBySixteenButtonSpriteFlat;
        }
    }

    /// <summary>
    /// Changes the screenshot UI skin according to the chosen mode.
    /// </summary>
    /// <param name="_isDefaultSkin">If the new skin is the default skin (true or false)</param>
    public virtual void ChangeSkin(Boolean _isDefaultSkin)
    {
        isDefaultSkin = _isDefaultSkin;

        ChangeAspectRatioButtons(isPortrait);

        if (_isDefaultSkin)
        {
            screenshotCropPanelImg.sprite = screenshotCropPanelSpriteDefault;
            topRightPanelImg.sprite = roundHandleSpriteDefault;
            topLeftPanelImg.sprite = roundHandleSpriteDefault;
            leftBottomPanelImg.sprite = roundHandleSpriteDefault;
            bottomRightPanelImg.sprite = roundHandleSpriteDefault;
            topMiddlePanelImg.sprite = diamondHandleSpriteDefault;
            leftMiddlePanelImg.sprite = diamondHandleSpriteDefault;
            bottomMiddlePanelImg.sprite = diamondHandleSpriteDefault;
            rightMiddlePanelImg.sprite = diamondHandleSpriteDefault;
            screenshotCropButtonImg.sprite = screenshotCropButtonSpriteDefault;
            screenshotFullButtonImg.sprite = screenshotFullButtonSpriteDefault;
            screenshotExitButtonImg.sprite = screenshotExitButtonSpriteDefault;
            crossPanelImg.sprite = crossPanelSpriteDefault;
        }
        else
        {
            screenshotCropPanelImg.sprite = screenshotCropPanelSpriteFlat;
            topRightPanelImg.sprite = roundHandleSpriteFlat;
            topLeftPanelImg.sprite = roundHandleSpriteFlat;
            leftBottomPanelImg.sprite = roundHandleSpriteFlat;
            bottomRightPanelImg.sprite = roundHandleSpriteFlat;
            topMiddlePanelImg.sprite = diamondHandleSpriteFlat;
            leftMiddlePanelImg.sprite = diamondHandleSpriteFlat;
            bottomMiddlePanelImg.sprite = diamondHandleSpriteFlat;
            rightMiddlePanelImg.sprite = diamondHandleSpriteFlat;
            screenshotCropButtonImg.sprite = screenshotCropButtonSpriteFlat;
            screenshotFullButtonImg.sprite = screenshotFullButtonSpriteFlat;
            screenshotExitButtonImg.sprite = screenshotExitButtonSpriteFlat;
            crossPanelImg.sprite = crossPanelSpriteFlat;
        }
    }

    /// <summary>
    ///  Changes the skin accordingly when the 'skin changed event' is being triggered
    /// </summary>
    /// <param name="_params">Parameter object</param>
    public virtual void OnSkinChanged(object[] _params)
    {
        object skinId = _params[0];

        ChangeSkin(k.skinManager.GetCurrentSkinBaseId() == "Default");
    }
}
