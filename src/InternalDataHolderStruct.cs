/*
 * Serializable pairing of an InternalData reference with a load flag, starting unloaded.
 */
using UnityEngine;

[System.Serializable]
public class InternalDataHolderStruct {

	public InternalData internalData;
	public bool isLoaded;

	public InternalDataHolderStruct(InternalData _internalData) {
		internalData = _internalData;
		isLoaded = false;
	}

}
