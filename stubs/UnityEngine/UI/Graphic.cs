// Stand-in for the game engine's UI graphics: UIBehaviour, Graphic, MaskableGraphic, Image, RawImage. They keep the
// state set on them and draw nothing; a Graphic finds its RectTransform on its object, and with no material set
// answers the engine's default UI material.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual bool raycastTarget { get; set; } = true;
        static Material defaultMaterial;
        Material m_Material;
        // With none set, a graphic renders with the engine's default UI material, one shared by all.
        public virtual Material material { get => m_Material ?? (defaultMaterial ??= new Material((Shader)null) { name = "Default UI Material" }); set => m_Material = value; }
        public RectTransform rectTransform => transform as RectTransform ?? GetComponent<RectTransform>();
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite { get; set; }
        public Type type { get; set; }
        float m_FillAmount = 1f;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public bool preserveAspect { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }
}
