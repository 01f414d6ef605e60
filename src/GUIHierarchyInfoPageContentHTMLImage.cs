/*
 * Component for an image block that fills in its sprite lazily. Each frame, UpdateSprite takes the
 * texture from the source block if none is set yet. Once a texture exists and the image element
 * has no sprite, it has the manager set the sprite up and sizes the element to the texture.
 * manager and imageReference must be assigned before the first Update, since UpdateSprite reads
 * both.
 */
using UnityEngine;

[System.Serializable]
public class GUIHierarchyInfoPageContentHTMLImage : GUIHierarchyInfoPageContentBase
{
    public Texture2D image;
    public string src = "";

    public int width;
    public int height;

    public HTMLImage htmlBlock;

    public Sprite sprite;

    //UI

    public GUIHierarchyElement imagePadding;
    public GUIHierarchyImage imageReference;

    //methods

    public override void Awake()
    {
    }

    //Use this for initialization
    public override void Start()
    {
    }

    //Update is called once per frame
    public override void Update()
    {
        UpdateSprite();
    }

    public override GUIHierarchyElement[] GetElements()
    {
        GUIHierarchyElement[] elements = new GUIHierarchyImage[]
        {
            imageReference
        };

        return elements;
    }

    public virtual void UpdateSprite()
    {
        if (image == null && htmlBlock != null && htmlBlock.image)
        {
            image = htmlBlock.image;
        }

        // The sprite-null check makes the setup run only once. For example, a 256×128 texture
        // gives a preferred width of 256 and a preferred height of 128.
        if (image && imageReference.image.sprite == null)
        {
            manager.SetupImage(imageReference, image);

            imageReference.image.enabled = true;

            GUIHierarchyElementLayoutElementSettings elementLayoutSettings = new GUIHierarchyElementLayoutElementSettings();

            elementLayoutSettings.preferredWidth = image.width;
            elementLayoutSettings.preferredHeight = image.height;

            imageReference.SetLayoutElement(elementLayoutSettings);
        }
    }

    public override void Destroy()
    {
        if (imagePadding != null)
        {
            Destroy(imagePadding.gameObject);
        }

        if (imageReference != null)
        {
            Destroy(imageReference.gameObject);
        }

        base.Destroy();
    }
}
