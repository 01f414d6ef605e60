/*
 * Wraps one on-screen text component for the text game, together with its label and two flags the
 * game sets while drawing questions and checking answers. The type tests ask the text manager, and
 * the As casts return null when the component is of the other kind. The two state queries read the
 * selection state of whichever kind the component is, and return false when it is neither.
 */
using System;
using UnityEngine;

[System.Serializable]
public class TextGameItem {
	public GUITextData label = new GUITextData();
	
	public UnityEngine.Component textComponent;
	/// <summary>
	/// Set when the item is drawn into a round's questions; cleared when the pool is reset.
	/// </summary>
	public bool used = false;
	/// <summary>
	/// Set once the item's text has been matched correctly, which stops later checks on it.
	/// </summary>
	public bool done = false;

	public virtual bool IsText2D() {
		return kService.textManager.IsText2D(textComponent);
	}

	public virtual bool IsText3D() {
		return kService.textManager.IsText3D(textComponent);
	}
	
	public virtual kText2D AsText2D() {
		if (!IsText2D()) {
			return null;
		}

		return textComponent as kText2D;
	}
	
	public virtual kText3D AsText3D() {
		if (!IsText3D()) {
			return null;
		}

		return textComponent as kText3D;
	}

	public virtual bool IsSelected() {
		bool selected = false;

		if (IsText2D()) {
			selected = (AsText2D().GetSelectedState() == TextSelectedState.Normal);
		}
		else if (IsText3D()) {
			selected = (AsText3D().GetSelectedState() == TextSelectedState.Normal);
		}

		return selected;
	}
	
	public virtual bool IsWrong() {
		bool wrong = false;
		
		if (IsText2D()) {
			wrong = (AsText2D().GetSelectedState() == TextSelectedState.Wrong);
		}
		else if (IsText3D()) {
			wrong = (AsText3D().GetSelectedState() == TextSelectedState.Wrong);
		}

		return wrong;
	}
}
