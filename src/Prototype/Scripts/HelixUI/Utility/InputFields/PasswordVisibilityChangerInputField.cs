using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Prototype.Scripts.HelixUI.Utility.InputFields
{
    [RequireComponent(typeof(InputField))]
    public class PasswordVisibilityChangerInputField : MonoBehaviour
    {
        [HideInInspector]
        public string additionalProperties;


        /// <summary>
        /// Switches between Password and Standard, keeps focus in the field and moves the caret to
        /// the end of the text.
        /// </summary>
        public void PasswordStateChanger()
        {
            // If no inputfield found, don't do anything
            if (!GetComponent<InputField>())
            {
                return;
            }

            InputField inputField = GetComponent<InputField>();

            if (inputField == null)
            {
                return;
            }

            // Just for some sanity reset the type of the inputfield to some preset values (Password and Default)
            inputField.contentType = inputField.contentType == InputField.ContentType.Password ? InputField.ContentType.Standard : InputField.ContentType.Password;

            // Have to turn of the component to re-build the visible text
            inputField.enabled = false;

            // And turn on again
            inputField.enabled = true;

            // Activate the inputfield, else you would have to click into it to be able to edit the text
            inputField.ActivateInputField();

            // Required do or else sometimes the datapiece is not really selected and the text has to be selected twice]
            inputField.Select();

            // Cool effect only trigger the startcoroutine. If not, after clicking the toggle icon, the InputField text will be selected for no reason!
            StartCoroutine(MoveTextEnd(inputField));

        }


        // Wait is engaged, or else, if the text is to long it will not be able to move correctly
        IEnumerator MoveTextEnd(InputField inputField)
        {
            // This runs when the coroutine starts, so the caret moves in the same frame as the
            // toggle.
            inputField.MoveTextEnd(false);
            yield return new WaitForEndOfFrame();
        }
    }
}
