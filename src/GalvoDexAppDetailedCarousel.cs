using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.UI.Extensions;

using System.Collections;
using System.Collections.Generic;

 
public class GalvoDexAppDetailedCarousel : MonoBehaviour, IPointerClickHandler, IPointerDownHandler {
    [HideInInspector] 
	public string additionalProperties;			//This field contains serialized additional properties of this serializable class instance.
    private bool activeDrag;                    //Detects if if there is an active drag on the Scroll Snap
    private bool activeClick;                   //Detects if if there is an active click on the Scroll Snap
    public GameObject fadePanel;                //Has non active fade panel that fade in when Scroll Snap is active
    public GameObject scrollSnap;               //Has non active scroll snap that will active when ever ther is a click on the Carousel but not the drag
    public GameObject carouselHolder;           //Get data from the carousel holder that is used to store Images
    public GameObject scrollSnapHolder;         //This is the game object that holds the data for the Scroll snap
    public GameObject carouselImagePrefab;      //This is the prefab used to create images inside the Scroll Snap 
    public GameObject detailTitleObj;           //This gameobject has the same transforms as the carousel items to get the actual title
    public string detailTitle;                  //This store the title of the details pages 
    public int carouselChildCounter;            //This is a debugging value to show how many children are inside the carousel
    public int scrollSnapChildCounter;          //This is a debugging value to show how many children are inside the ScrollSnap
    public int counter;                         //This is a debugging value to show where the pages of the carousel is 
    public int imgCounter;                      //This value is used to go throug all images that need to be displayed
    public Component[] carouselHolderRenderers;  //Array image variable 
    private int difference;                     //Thi is a debugging value to show the possible difference from the carousel pages and the images showed inside the carousel
    private GraphicRaycaster m_graphicRaycaster; //Raycaster component used to detect click postions    
    private int targetIndex;                     //The index of the clicked photo 
    public string lastDetailTitle = "";          //Title of the details page the images were last collected for
    public List<Sprite> images = new List<Sprite>(); //Sprites shown inside the Scroll Snap


    private void Awake () {
        // Uses the manager's raycaster, so clicks are tested against that canvas.
        m_graphicRaycaster = app.manager.GetComponent<GraphicRaycaster>();
    }
    
    public void OnPointerClick (PointerEventData pointerEventData) {
        activeClick = true;
        activeDrag = false;

        var results = new List<RaycastResult>();
        m_graphicRaycaster.Raycast(pointerEventData, results);

        targetIndex = 0;
        bool found = false;
        foreach (Component childRenderer in carouselHolderRenderers) {
            // Only the first raycast hit is matched, and only images with a sprite count as
            // pages, as in the Scroll Snap.
            if (results.Count > 0 && results[0].gameObject == childRenderer.gameObject && ((Image)childRenderer).sprite != null) {
                found = true;
                break;
            }
            if (((Image)childRenderer).sprite != null) {
                targetIndex++;
            }
        }
        if (!found) {
            return;
        }
        FadeIn(targetIndex);
    }

    public void OnPointerDown (PointerEventData pointerEventData) {
        activeDrag = true;
    }

    //This Update function is used to update values in which other function access
    void Update () {
        detailTitle = detailTitleObj.GetComponent<Text>().text;
        // The snap images are rebuilt when the page title changes or the holder is empty. An empty
        // holder with no sprites rebuilds every frame.
        if (detailTitle != lastDetailTitle || scrollSnapHolder.transform.childCount == 0) {
            DeleteObjects();
            images.Clear();
            // Includes Image components on this object and any non-image children, so indices can
            // be off from the visible thumbnails.
            carouselHolderRenderers = GetComponentsInChildren<Image>();
            counter = 0;
            foreach (Image childRenderer in carouselHolderRenderers) {
                if (childRenderer.sprite != null) {
                    
                    counter++;
                    images.Add(childRenderer.sprite);
                    CreateImages();
                }
            }

            StartCoroutine(LoadImages());

            lastDetailTitle = detailTitle;
        } else if (carouselHolderRenderers.Length != images.Count) {
            foreach (Image childRenderer in carouselHolderRenderers) {
                if (childRenderer.sprite != null && !images.Contains(childRenderer.sprite)) {
                    counter++;
                    images.Add(childRenderer.sprite);
                    CreateImages();
                }
            }

            StartCoroutine(LoadImages());
        }
    }

    IEnumerator LoadImages () {
        // The delay lets Destroy finish, since destroyed children stay under the holder until the
        // end of the frame.
        yield return new WaitForSeconds(0.5f);
        imgCounter = 0;
        foreach (Transform child1 in scrollSnapHolder.transform) {
            // Children and sprites are matched by position; more children than sprites throws
            // here.
            child1.gameObject.GetComponent<Image>().sprite = images[imgCounter];
            imgCounter++;
        } 
    }    

    public void FadeIn (int targetIndex) {
        // OnPointerDown sets activeDrag and nothing here clears it before the click check, so the
        // overlay opens only when the click is called directly.
        if (!activeDrag && activeClick) {
            fadePanel.gameObject.SetActive(true);
            scrollSnap.gameObject.SetActive(true);
            // Re-enabling ScrollSnap before setting the index makes it start again with the new
            // child set.
            scrollSnap.GetComponent<ScrollSnap>().enabled = false;
            scrollSnap.GetComponent<ScrollSnap>().enabled = true;
            scrollSnap.GetComponent<ScrollSnap>().actualIndex = targetIndex;
            scrollSnap.GetComponent<ScrollSnap>().cellIndex = targetIndex;
            scrollSnap.GetComponent<ScrollSnap>().MoveToIndex(targetIndex);
            GetComponent<GalvoDexAppUIFader>().FadeIn();
        } 
    }

    public void FadeOut () {
        GetComponent<GalvoDexAppUIFader>().FadeOut();
    }

    private void CreateImages () {
        // An image is created only when the render player has a camera, so the image count can
        // fall behind the sprites.
        if (RenderPlayer.renderPlayer.gameObject.GetComponent<Camera>() != null) {
            GameObject Image = Instantiate(carouselImagePrefab);
            Image.name = "scrollSnapImage";
            Image.GetComponent<RectTransform>().sizeDelta = new Vector2(RenderPlayer.renderPlayer.gameObject.GetComponent<Camera>().pixelWidth, RenderPlayer.renderPlayer.gameObject.GetComponent<Camera>().pixelHeight);
            
            // Sets a copy of localScale, so the real scale is not changed.
            Image.GetComponent<RectTransform>().localScale.Set(1f, 1f, 1f);
            Image.AddComponent<LayoutElement>();
            Image.transform.SetParent(scrollSnapHolder.transform, false);
            Image.GetComponent<UnityEngine.UI.Image>().preserveAspect = false;
        } 
    }

    private void DeleteObjects () {
        foreach (Transform child1 in scrollSnapHolder.transform) {
                Destroy(child1.gameObject);
        }
    }
}
