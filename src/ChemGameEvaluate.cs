/*
 * Prepares the evaluation window by resetting it, recording its size and setting its key.
 */
using UnityEngine;
using System;

[System.Serializable]
public class ChemGameEvaluate : WindowEvaluate {

	public virtual void OnReady()
	{
		Reset();
		lastWidth = width;
		lastHeight = height;
		evaluateKey = "chemGameEvaluate";
	}

}
