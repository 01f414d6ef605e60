/*
 * Each LateUpdate, gives every ParticleSystem on this GameObject a colour-over-lifetime gradient
 * that runs from opaque CloudColor to transparent CloudHighlight. It also sets CloudAlt to 30
 * below the object and particleHeight to the shape's normalised height. For example, shape y 50
 * and object y 40 give CloudAlt 10 and (50 - 10) / 60 - 0.2 ≈ 0.467. particleHeight ends holding
 * the last system's value.
 */
using UnityEngine;

[System.Serializable]
public class VolumetriccloudScript : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    public Color CloudColor;
    public Color CloudHighlight;
    public float particleHeight;
    public float CloudAlt;
    public float offset = 0.2f;
    public int CloudHeight = 60;

    public virtual void LateUpdate()
    {
        ParticleSystem[] components = GetComponents<ParticleSystem>();
        CloudAlt = transform.position.y - 30;
        for (int i = 0; i < components.Length; i++)
        {
            ParticleSystem.ShapeModule shape = components[i].shape;
            ParticleSystem.ColorOverLifetimeModule colOverLifetime = components[i].colorOverLifetime;
            particleHeight = (((shape.position.y - CloudAlt) / ((float)CloudHeight)) - offset);
            Gradient grad = new Gradient();
            grad.SetKeys(new GradientColorKey[] { new GradientColorKey(CloudColor, 0.0f), new GradientColorKey(CloudHighlight, 1.0f) }, new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) });

            // Setting the colour through the module struct applies it to the particle system
            // itself.
            colOverLifetime.color = grad;
        }

    }
}
