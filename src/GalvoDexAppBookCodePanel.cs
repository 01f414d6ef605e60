/*
 * Drives the book-code redemption panel: a row of input fields, each with a required length, that
 * the user fills in order. SerialInputFieldController runs on each field edit: it upper-cases the
 * text, trims overflow and moves focus forward through fieldArrayPosition. CallConnectCode then
 * checks that every field is full, joins the parts with dashes and sends them with the login token
 * to the redeem_book_code endpoint, turning the returned status into a toast or an error message.
 * BookCodePanel and AfterLoginFromBookCode send the user through the Login panel first while the
 * subscription is still authenticating.
 */
using UnityEngine;
using UnityEngine.UI;

using LitJson;

using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Debug = RenderSharp.Debug;

[Serializable]
public class GalvoDexAppBookCodePanel : MonoBehaviour {
    [HideInInspector] 
	public string additionalProperties;			//This field contains serialized additional properties of this serializable class instance.
	public bool forceInputFieldOrder;
	public BookCodeFieldStruct[] fields;
	public Text errorText;

	/// <summary>
	/// Index of the next field expected to be filled; it moves forward as each field reaches its
	/// length.
	/// </summary>
	private int fieldArrayPosition;
	/// <summary>
	/// One-shot reason passed to the next BookCode panel transition, then cleared.
	/// </summary>
	private string waitingReason;
	/// <summary>
	/// Counts successful redemptions since the last ClearPanel; CloseBookCode uses it to decide
	/// whether the pending QR url is dropped.
	/// </summary>
	private int activations;

	//  Closes BookCode panel and reset structure if BookCode is used.
	public virtual void CloseBookCode() {
		// With no successful redemption since the last clear, the url held for scanning after
		// login is discarded, so a later AfterLoginFromBookCode opens the panel instead of
		// scanning it.
		if (activations < 1) {
			app.qr.waitingUrl = string.Empty;
		}
        ClearPanel();
    }

	//  Clears all inputfield and book code panels messages.
	public virtual void ClearPanel() {
		foreach (BookCodeFieldStruct bookCodeField in fields) {
			bookCodeField.field.text = "";
            fieldArrayPosition = 0;
        }

		errorText.gameObject.SetActive(false);

		activations = 0;
	}

	//  Method to call Book Code panel for input for reason.
	public virtual void BookCodePanel (string reason) {
		waitingReason = reason;
	
		BookCodePanel();
	}

	//  Method to call Book Code panel for input.
    public virtual void BookCodePanel () {
		// While login is still authenticating, the user is sent to Login and callbackAfterLogin is
		// set, so the flow can resume through AfterLoginFromBookCode.
		if (app.manager.galvodexLoginInfo.subscriptionType == SubscriptionType.authenticating) {
			app.panels.PanelTransitionByName("Login", "book_code_login_needed");
			app.qr.callbackAfterLogin = true;
		} else {
			// The reason is used once: it is cleared right after being passed, so a later plain
			// call opens the panel without it.
			if (waitingReason != string.Empty) {
				app.panels.PanelTransitionByName("BookCode", true, waitingReason);
				waitingReason = string.Empty;
			} else {
				 app.panels.PanelTransitionByName("BookCode", true);
			}
		}
	}

	//  Method to call scanning QR from waiting url.
	public virtual void AfterLoginFromBookCode () {
		// A QR url saved before login takes priority; it is scanned and cleared so it runs only
		// once, otherwise the code panel opens.
		if (!string.IsNullOrEmpty(app.qr.waitingUrl)) {
			StartCoroutine(app.qr.ScanQR(app.qr.waitingUrl));
			app.qr.waitingUrl = string.Empty;
		} else {
			BookCodePanel();
		}
	}

	//  Public wrapper for ConnectCode coroutine.
	public virtual void CallConnectCode () {
        StartCoroutine(ConnectCode());
    }

	//  Call Subscribe API with loginToken and formated Book Code, validates if Code is exists.
    private IEnumerator ConnectCode () {
		// Nothing is sent while still authenticating or when any field is short; ValidateBookCode
		// shows the empty-field error itself.
		if (app.manager.galvodexLoginInfo.subscriptionType != SubscriptionType.authenticating) {
			if (ValidateBookCode()) {
				// Parts are joined by GetKey and upper-cased, e.g. fields "ab12" and "CD34" give
				// "AB12-CD34".
				string code = GetKey().ToUpper();

				ParameterObject[] parameter = new ParameterObject[] { };

				parameter = parameter.Concat(new ParameterObject[] { new ParameterObject("login_token", app.manager.galvodexLoginInfo.loginToken) }).ToArray();
				parameter = parameter.Concat(new ParameterObject[] { new ParameterObject("licence_key", code) }).ToArray();

				string url = GalvoDexAppUtils.EscapeURL(app.server.CreateUrl() + "/Mobile/api/redeem_book_code", parameter);

				var response = RenderPlayer.downloadManager.CreateDownload(url);

				yield return StartCoroutine(response.WaitForDownload());

				// A failed download or an empty body leaves the panel unchanged, with no error
				// shown.
				if (string.IsNullOrEmpty(response.error) && !kUtils.StringEmpty(response.text)) {
					JsonData result = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(response.text));

					if (kJson.JsonContainsKey(result, "status")) {
						string status = kJson.JsonToString(result["status"]);
						Debug.Log(status);
						// Either success status counts as one activation, shows a toast and
						// returns to the previous panel through PanelHistory.
						if (status == "succeeded" || status == "succeeded-premium") {
							activations++;

							Debug.Log("Siker");
							app.utilities.PopToast("book_code_success", 5);

							app.panels.PanelHistory();
						} else if (IsGeneralError(status)) {
							Debug.Log("General");
							ShowError("book_code_error_general");
						} else {
							Debug.Log("Not General book_code_error_" + status);
							// Any other status becomes a language key, e.g. "used" gives
							// "book_code_error_used".
							ShowError("book_code_error_" + status);
						}
					} else {		
						ShowError("book_code_error_general");
					}
				}
			}
		}
    }

	//  Shows error.
	public virtual void ShowError (string id) {
		Debug.Log(id);
		errorText.text = app.language.GetLanguageItem(id, errorText);
		errorText.gameObject.SetActive(true);
	}

	//  Checks if it is a general error.
	private bool IsGeneralError (string status) {
		// These four statuses share one general message instead of a status-specific one.
		foreach (string error in new string[] { "invalid_login", "wrong", "notexistsuser", "databaseerror" }) {
			if (status == error) {
				return true;
			}
		}

		return false;
	}
	
	//  Method to validate if input fields is empty.
    private bool ValidateBookCode () {
		string error = string.Empty;

		if (CheckForEmptyField()) {
			error = "book_code_error_empty";
		}

		if (error != string.Empty) {
			ShowError(error);
			return false;
		}

		return true;
    }

	//  Method to validate if input fields is empty.
    private bool CheckForEmptyField () {
        bool isNull = false;
        foreach (BookCodeFieldStruct thisFields in fields) {
            // A field counts as empty when it is shorter than its fieldLength, so partly filled
            // parts also fail validation.
            if (thisFields.field.text == string.Empty || thisFields.field.text.Length < thisFields.fieldLength) {
                isNull = true;
            }
        }
        return isNull;
    }

	//  Collects all book code parts and combine them in one unified string.
    private string GetKey () {
        string key = "";
        // Every part but the last gets a trailing dash; the method expects at least one field in
        // the array.
        for (int i = 0; i < fields.Length - 1; i++) {
            key = key + fields[i].field.text + "-";
        }
        key = key + fields[fields.Length - 1].field.text;
        return key;
    }

	//  Method handles all input fields in Book Code panel.
    public virtual void SerialInputFieldController (InputField thisField) {
		BookCodeFieldStruct thisFieldContainer = GetFieldContainer(thisField);

		// Lower-case input is upper-cased and pushed back to the native edit box so both show the
		// same text.
		if (thisFieldContainer.field.text.ToUpper() != thisFieldContainer.field.text) {
			thisFieldContainer.field.text = thisFieldContainer.field.text.ToUpper();
			thisFieldContainer.field.gameObject.GetComponent<NativeEditBox>().SetTextNative(thisFieldContainer.field.text);
		}

        // Text longer than fieldLength loses its last character, which keeps one extra typed
        // character out per edit.
        if (thisFieldContainer.field.text.Length > thisFieldContainer.fieldLength) {
            thisFieldContainer.field.text = thisFieldContainer.field.text.Substring(0, thisFieldContainer.field.text.Length - 1);
			thisFieldContainer.field.gameObject.GetComponent<NativeEditBox>().SetTextNative(thisFieldContainer.field.text);
        }

        int thisFieldArrayPosition = GetPositionInArray(thisFieldContainer.field);

        if (thisFieldArrayPosition != -1) {
			// With forceInputFieldOrder, typing into a field past the expected one clears it and
			// returns focus to the expected field; e.g. typing in field 2 while fieldArrayPosition
			// is 0 sends focus back to field 0.
			if (thisFieldArrayPosition > fieldArrayPosition && thisFieldContainer.field.text.Length > 0 && forceInputFieldOrder) {
				thisFieldContainer.field.text = "";
				thisFieldContainer.field.gameObject.GetComponent<NativeEditBox>().SetTextNative(thisFieldContainer.field.text);
				fields[fieldArrayPosition].field.gameObject.GetComponent<NativeEditBox>().SetFocus(true);
			}

			// Filling the expected field to its length advances fieldArrayPosition and focuses the
			// next field; e.g. with fieldLength 4, the fourth character in field 0 moves focus to
			// field 1. After the last field no focus is set.
			if (thisFieldContainer.field.text.Length == thisFieldContainer.fieldLength && fieldArrayPosition < fields.Length) {
				if (GetPositionInArray(thisFieldContainer.field) == fieldArrayPosition) {
					fieldArrayPosition++;
					if (fieldArrayPosition < fields.Length) {
						fields[fieldArrayPosition].field.gameObject.GetComponent<NativeEditBox>().SetFocus(true);
					}
				}
			}
        } else {
            Debug.Log("A field nincs a tömbben");
        }
    }

	//  Gets index from target field from input collection.
    private int GetPositionInArray (InputField thisField) {
        int fieldNumber = -1;
        for (int i = 0; i < fields.Length; i++) {
            if (thisField == fields[i].field) {
                fieldNumber = i;
                break;
            }
        }
        return fieldNumber;
    }

	//  Gets target field reference from index.
	private BookCodeFieldStruct GetFieldContainer (InputField thisField) {
		// Returns null when the field is not in the fields array.
		BookCodeFieldStruct target = null;

		for (int i = 0; i < fields.Length; i++) {
            if (thisField == fields[i].field) {
                target = fields[i];
                break;
            }
        }

		return target;
	}
}
