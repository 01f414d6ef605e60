/*
 * A kAsset whose EndInitialization just calls the base implementation.
 */
using System;
using UnityEngine;

[System.Serializable]
public class RenderPlayerServiceInitializationDelay : kAsset {
  public virtual void EndInitialization() {
    base.EndInitialization();
  }
}
