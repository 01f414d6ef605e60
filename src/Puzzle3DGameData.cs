/*
 * Describes one 3D puzzle entry: a render panel and camera, the drag-and-drop meshes, and a grid
 * of material panels arranged on a curved surface around a target. The class is not a
 * MonoBehaviour, so Update runs only when something calls it. Each call applies a changed material
 * index to the meshes, eases the render panel toward or away from the viewer, regroups the flat
 * panel array into rows, and then lays out and textures the panels. Layout uses sizes from the
 * Puzzle3DGameSelect passed to SetPuzzle3DGameSelect and does nothing until that selector is set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;


[System.Serializable]
public class Puzzle3DGameCameraStateData
{
    // Data for the cameras zoom and field of view:

    public float zoom;
    public float fieldOfView;
}


/// <summary>
/// One row of panels, rebuilt by UpdateMaterialPanelRowData.
/// </summary>
[System.Serializable]
public class Puzzle3DGameMaterialPanelRowData
{
    public RawImage[] materialPanels = new RawImage[0];
}

[System.Serializable]
public class Puzzle3DGameData
{
    public string name;

    public TemplateEvent startEvent;
    public Logic logic;
    
    // Material buttons:
    // Changeable texture panels the player can select to change drag and drop objects materials.
    public Material[] materials = new Material[0];

    // Thumbnails shown on the material panels.
    public Texture2D[] thumbnails = new Texture2D[0];

    // Material panels in one 1D array:
    public RawImage[] materialPanels = new RawImage[0];

    // These are the row lenghts of each material panel rows as in the number of panels in each individual row:
    public int[] rowLengths = new int[0];

    // Just a test variable to check if the materials has changed so that the system can update the meshes material:
    private int lastMaterialIndex = -1;

    // Collects the "materialPanels" 1D array data into a 2D array representing the rows for easier and more effitient calculations:
    private Puzzle3DGameMaterialPanelRowData[] materialPanelRowData = new Puzzle3DGameMaterialPanelRowData[0];

    public DragAndDropHierarchy dragAndDropHierarchy;
    public Transform panelPivot;
    public RawImage renderPanel;
    public Camera renderCamera;
    public RenderTexture renderTexture;
    public bool selected = false;
    public float depth = 5.0f;
    /// <summary>
    /// Index into materials; a value that is out of range or points to a null entry leaves the mesh
    /// materials unchanged.
    /// </summary>
    public int materialIndex = 0;
    
    public Transform materialPanelPivot;
    
    public float panelTargetAngle;

    private RectTransform materialPanelRectTransform;
    private Quaternion thisPanelRotation;
    private float thisPanelHorizontalAngle;
    private float thisPanelVerticalAngle;

    private Puzzle3DGameSelect puzzle3DGameSelect;

    private Vector3 tempPos;
    private Vector2 tempVec;

    /// <summary>
    /// Until this is called, UpdateMaterialPanels skips all layout and texturing.
    /// </summary>
    public virtual void SetPuzzle3DGameSelect(Puzzle3DGameSelect _puzzle3DGameSelect)
    {
        puzzle3DGameSelect = _puzzle3DGameSelect;
    }
    
    /// <summary>
    /// These three values are recomputed by UpdateMaterialPanels whenever layout runs, so values
    /// set elsewhere are overwritten.
    /// </summary>
    public float gapSize;
    public float panelAngularHorizontalSize;
    public float panelAngularVerticalSize;
    private GUIHierarchyManager manager;

    public virtual void Update()
    {
        // lastMaterialIndex starts at -1, so the first call applies the material even for index 0.
        // The index is recorded even when UpdateMaterial skips the change.
        if (materialIndex != lastMaterialIndex)
        {
            UpdateMaterial();
            lastMaterialIndex = materialIndex;
        }

        if (renderPanel != null)
        {
            tempPos = renderPanel.transform.localPosition;
            // Eases z toward -depth while selected and toward 0 otherwise, covering about
            // 5·deltaTime of the remaining gap per call, roughly 8% per frame at 60 fps.
            tempPos.z = Mathf.Lerp(renderPanel.transform.localPosition.z, selected ? -depth : 0, Time.deltaTime * 5);
            renderPanel.transform.localPosition = tempPos;
        }
        
        // The search repeats on every call until a manager is found.
        if(manager == null)
        {
            manager = GameObject.FindObjectOfType<GUIHierarchyManager>();
        }

        if(manager != null && renderPanel != null)
        {
            // The material is applied only when both a manager and a renderPanel exist.
            renderPanel.material = manager.imageMaterial;
        }
        
        // Rows must be rebuilt before layout, because UpdateMaterialPanels reads
        // materialPanelRowData by row and column.
        UpdateMaterialPanelRowData();
        UpdateMaterialPanels();
    }

    /// <summary>
    /// Splits materialPanels into rows in order: with rowLengths {3, 2}, panels 0–2 form row 0 and
    /// panels 3–4 form row 1. Over-long arrays are reset and regrown one element at a time, and
    /// each panel is renamed materialPanel_row_column. The sum of rowLengths must not exceed
    /// materialPanels.Length, and every listed panel must be assigned.
    /// </summary>
    public virtual void UpdateMaterialPanelRowData()
    {
        int i = 0, j = 0, globalIndex = 0;

        // In case the rowlengths array was made shorter then remove and rearrange things:
        if (materialPanelRowData.Length > rowLengths.Length)
            materialPanelRowData = new Puzzle3DGameMaterialPanelRowData[0];

        for (i = 0; i < rowLengths.Length; i++)
        {
            // Extend the materialPanelRowData length as the rowLengths array are being looped through.
            if (i >= materialPanelRowData.Length)
            {
                materialPanelRowData = materialPanelRowData.Concat(new Puzzle3DGameMaterialPanelRowData[] { new Puzzle3DGameMaterialPanelRowData() }).ToArray();
            }

            // In case some panels were removed form the array shorten the row:
            if (materialPanelRowData[i].materialPanels.Length > rowLengths[i])
            {
                // A row longer than its length is cleared rather than trimmed, and the loop below
                // refills it.
                materialPanelRowData[i].materialPanels = new RawImage[0];
            }

            for (j = 0; j < rowLengths[i]; j++)
            {
                if (j >= materialPanelRowData[i].materialPanels.Length)
                {
                    materialPanelRowData[i].materialPanels = materialPanelRowData[i].materialPanels.Concat(new RawImage[] { null }).ToArray();
                }

                materialPanelRowData[i].materialPanels[j] = materialPanels[globalIndex];
                materialPanelRowData[i].materialPanels[j].name = "materialPanel_" + i + "_" + j;
                
                if(manager != null)
                {
                    materialPanelRowData[i].materialPanels[j].material = manager.imageMaterial;
                }

                globalIndex++;
            }
        }
    }
    
    public virtual void UpdateMaterialPanels()
    {
        int i = 0, j = 0;

        if (puzzle3DGameSelect != null && puzzle3DGameSelect.materialPanelTarget != null && materialPanelPivot != null)
        {
            gapSize = (puzzle3DGameSelect.gapScale * puzzle3DGameSelect.panelHeight);

            // Half a panel plus half a gap, divided by targetDistance, gives the half-angle in
            // radians; 57.29578 converts it to degrees and the result is doubled. Example: width 2
            // and gap 0.2 at distance 10 give (1 + 0.1)/10 = 0.11 rad, about 6.3°, so about 12.6°.
            panelAngularHorizontalSize = ((puzzle3DGameSelect.panelWidth * 0.5f) + (gapSize * 0.5f)) / puzzle3DGameSelect.targetDistance * 57.29578f * 2;
            panelAngularVerticalSize = ((puzzle3DGameSelect.panelHeight * 0.5f) + (gapSize * 0.5f)) / puzzle3DGameSelect.targetDistance * 57.29578f * 2;

            for(i=0; i<materialPanels.Length; i++)
            {
                materialPanelRectTransform = materialPanels[i].gameObject.GetComponent<RectTransform>();
                tempVec = materialPanelRectTransform.sizeDelta;
                tempVec.x = puzzle3DGameSelect.panelWidth;
                tempVec.y = puzzle3DGameSelect.panelHeight;
                materialPanelRectTransform.sizeDelta = tempVec;
            }
            

            thisPanelVerticalAngle = 0;
            for (i = 0; i < rowLengths.Length; i++)
            {
                // Centers each row: with three panels of angle a, they sit at -a, 0 and a. Each
                // following row's vertical angle drops by panelAngularVerticalSize, starting from
                // 0.
                thisPanelHorizontalAngle = (panelAngularHorizontalSize * rowLengths[i] * -0.5f) + (panelAngularHorizontalSize * 0.5f);
                for (j = 0; j < rowLengths[i]; j++)
                {
                    thisPanelRotation = Quaternion.Euler(thisPanelVerticalAngle, thisPanelHorizontalAngle, 0);
                    // The rotation is computed from the panel's position before the next line
                    // moves it to targetDistance along the rotated forward direction from its
                    // parent's origin.
                    materialPanelRowData[i].materialPanels[j].transform.rotation = Quaternion.LookRotation(materialPanelRowData[i].materialPanels[j].transform.position - puzzle3DGameSelect.materialPanelTarget.position);
                    materialPanelRowData[i].materialPanels[j].transform.localPosition = Vector3.zero + ((thisPanelRotation * Vector3.forward) * puzzle3DGameSelect.targetDistance);
                    thisPanelHorizontalAngle += panelAngularHorizontalSize;
                }

                thisPanelVerticalAngle -= panelAngularVerticalSize;
            }

            // Panel i shows material i. In play mode a thumbnail, when present, takes precedence;
            // in edit mode the material's main texture is used. Panels without a matching material
            // keep their current texture.
            for (i=0; i < materialPanels.Length; i++)
            {
                if (i < materials.Length && materials[i] != null)
                {
                    if (Application.isPlaying)
                    {
                        if (i < thumbnails.Length && thumbnails[i] != null)
                        {
                            materialPanels[i].texture = thumbnails[i];
                        }
                        else
                        {
                            materialPanels[i].texture = materials[i].mainTexture;
                        }
                    }
                    else
                    {
                        materialPanels[i].texture = materials[i].mainTexture;
                    }
                }
            }
        }
    }

    /// <summary>
    /// In play mode, assigns through Renderer.material, which gives each renderer its own instance;
    /// in edit mode, sets sharedMaterial directly.
    /// </summary>
    public virtual void UpdateMaterial()
    {
        int i = 0;
        if (dragAndDropHierarchy != null && materialIndex < materials.Length && materialIndex >= 0 && materials[materialIndex] != null)
        {
            for (i = 0; i < dragAndDropHierarchy.meshObjects.Length; i++)
            {
                if (Application.isPlaying)
                {
                    dragAndDropHierarchy.meshObjects[i].GetComponent<Renderer>().material = materials[materialIndex];
                }
                else
                {
                    dragAndDropHierarchy.meshObjects[i].GetComponent<Renderer>().sharedMaterial = materials[materialIndex];
                }
            }
        }
    }
}
