/*
 * Animates a GUIText's font size and alpha along two curves once Blink runs or doBlink is set,
 * easing toward the curve values each frame. The resulting alpha is copied to the GUITexture on
 * the same object and to the WindowChemGame given through SetWindowChemGame, which must be set
 * before a blink runs.
 */
using UnityEngine;
using System;

[System.Serializable]
public class GUITextBlink : MonoBehaviour {

	[HideInInspector]
	public string additionalProperties;

	public float 		blinkSpeed		= 0.5f;
	public float 		lerpSpeed		= 10f;
	public bool 		doBlink			= false;
	public AnimationCurve blinkCurve;
	public AnimationCurve blinkAlphaCurve;
	private bool		blinking		= false;
	private float 		startTime 		= 0f;

	private Color 		tempColor;

	private WindowChemGame			windowChemGame;

	public virtual void Blink()
	{
		blinking = true;
		startTime = Time.time;
	}

	public virtual void SetWindowChemGame(WindowChemGame _windowChemGame)
	{
		windowChemGame = _windowChemGame;
	}

	public virtual void Update()
	{
		
		if(doBlink)
		{
			Blink();
			doBlink = false;
		}
		
		if(blinking)
		{

			// The lerp factor is deltaTime times lerpSpeed; at 60 fps with lerpSpeed 10, each
			// frame closes about 17% of the gap, and FloorToInt truncates the size.
			gameObject.GetComponent<GUIText>().fontSize = Mathf.FloorToInt(Mathf.Lerp(gameObject.GetComponent<GUIText>().fontSize, blinkCurve.Evaluate(Time.time - startTime), Time.deltaTime * lerpSpeed));

			tempColor = gameObject.GetComponent<GUIText>().material.color;
			tempColor.a = Mathf.Lerp(tempColor.a, blinkAlphaCurve.Evaluate(Time.time - startTime), Time.deltaTime * lerpSpeed);
			gameObject.GetComponent<GUIText>().material.color = tempColor;

			// The blink ends after 1/blinkSpeed seconds, for example 2 s at 0.5, and the text is
			// then hidden with zero alpha and zero size.
			if((Time.time - startTime) * blinkSpeed >= 1f)
			{
				blinking = false;
				tempColor = gameObject.GetComponent<GUIText>().material.color;
				tempColor.a = 0f;
				gameObject.GetComponent<GUIText>().material.color = tempColor;
				gameObject.GetComponent<GUIText>().fontSize = 0;

			}

			tempColor = GetComponent<GUITexture>().color;
			tempColor.a = gameObject.GetComponent<GUIText>().material.color.a;
			GetComponent<GUITexture>().color = tempColor;
			windowChemGame.SetEvaluationAlpha(tempColor.a);
		}			
	}

}
