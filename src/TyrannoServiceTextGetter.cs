/*
 * Loads the "minigame" section of the current language's service JSON, reads three UI strings from
 * it, converts them when the language is right-to-left, and passes them with the RTL flag to other
 * components on this GameObject through SendMessage. SetGameTextsFromJson runs GetJson and then
 * SetTexts, so it has to be started as a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using LitJson;
[System.Serializable]
public class TyrannoServiceTextGetter : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    #region STATIC
    private string service = "";
    private string serviceDefault = "";

    public string movementHelpText;
    public string jumpHelpText;
    public string scoreText;

    SupportedLanguageStruct[] supportedLanguages = new SupportedLanguageStruct[]
    {
        }
    ;

    JsonData json;

    #endregion

    #region VIRTUAL

    

    #endregion
    public virtual IEnumerator SetGameTextsFromJson()
    {
        // User current language
        yield return StartCoroutine(GetJson());
        SetTexts();

    }

    public virtual void SetTexts()
    {
        // A missing key or absent json throws here and is ignored: fields assigned before the
        // failure keep their new text, and the others keep their previous values.
        try
        {
            movementHelpText = kJson.JsonToString(json["movement_help_touch"]);
            jumpHelpText = kJson.JsonToString(json["jump_help_touch"]);
            scoreText = kJson.JsonToString(json["score"]);
            
        }
        catch (System.Exception)
        {

        }

        // Check if this is a right to left language
        if (kData.language.textDirection == TextDirection.RightToLeft)
        {
            // SetRTL is sent before the texts, and the texts are converted before they are sent,
            // so receivers get display-ready strings.
            this.SendMessage("SetRTL", true);

            scoreText = kConverter.TextToRTL(scoreText, false, false, false);
            movementHelpText = kConverter.TextToRTL(movementHelpText, false, false, false);
            jumpHelpText = kConverter.TextToRTL(jumpHelpText, false, false, false);
        }
        else
        {
            this.SendMessage("SetRTL", false);
        }

        this.SendMessage("SetMovementHelpText", movementHelpText);
        this.SendMessage("SetJumpHelpText", jumpHelpText);
        this.SendMessage("SetScoreText", scoreText);
    }


    public virtual IEnumerator GetJson()
    {
        try
        {
            // If this lookup fails, json keeps its previous value and SetTexts then deals with any
            // missing entries.
            json = kData.language.service["minigame"];
        }
        catch (System.Exception)
        {
         
        }

        yield return null;
    }

}
