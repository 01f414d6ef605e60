/*
 * Sizes the cells of the attached GridLayoutGroup as fractions of the screen, five seconds after
 * Start. With square off a cell is width × cellRatio.x by height × cellRatio.y. With square on
 * both sides are width × cellRatio.x, so cellRatio.y is ignored for sizing. GetAspectRatio works
 * the other way, deriving cellRatio from the grid's current cell size and the screen.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = RenderSharp.Debug;


[RequireComponent(typeof(GridLayoutGroup))]
public class LandscapeModeOptimizerGridCellRatio : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    public bool optimize = true;
    public Vector2 cellRatio;
    public bool square;

    public bool logs;

    /// <summary>
    /// Cached in Awake, so it is ready before Start begins the delayed sizing.
    /// </summary>
    private GridLayoutGroup m_grid;

    void Awake()
    {
        m_grid = GetComponent<GridLayoutGroup>();
    }

    void Update()
    {

    }

    void Start()
    {
        Debug.Log("ASD");
        Test();
    }

    public void Test()
    {
        Debug.Log("ASD2");
        StartCoroutine(DoTest());
    }

    public IEnumerator DoTest()
    {
        Debug.Log("ASD3");

        // Until this delay ends, the grid keeps the cell size set in the editor.
        yield return new WaitForSeconds(5f);

        Debug.Log("ASD4");
        if (!square)
        {
            // Example: a 1080×1920 screen with cellRatio (0.5, 0.25) gives 540×480 cells.
            m_grid.cellSize = new UnityEngine.Vector2(Screen.width * cellRatio.x, Screen.height * cellRatio.y);
            if (logs)
            {
                Debug.Log(Screen.width + " * " + cellRatio.x + " = " + Screen.width * cellRatio.x);
                Debug.Log(Screen.height + " * " + cellRatio.y + " = " + Screen.height * cellRatio.y);
            }
        }
        else
        {
            // Example: width 1080 and cellRatio.x 0.3 give 324×324 cells whatever the screen
            // height.
            m_grid.cellSize = new UnityEngine.Vector2(Screen.width * cellRatio.x, Screen.width * cellRatio.x);
            if (logs)
            {
                Debug.Log(Screen.width + " * " + cellRatio.x + " = " + Screen.width * cellRatio.x);
                Debug.Log(Screen.height + " * " + cellRatio.y + " = " + Screen.height * cellRatio.y);
            }
        }
    }

    public void GetAspectRatio()
    {
        Debug.Log("Unity 4.6-ban ez nem jó értéket ad vissza");
        Debug.Log(GetComponent<GridLayoutGroup>().cellSize.x + " / " + Screen.width + " " + GetComponent<GridLayoutGroup>().cellSize.y + " / " + Screen.height);
        // Inverse of the sizing: a 540×480 cell on a 1080×1920 screen stores (0.5, 0.25).
        cellRatio = new Vector2(GetComponent<GridLayoutGroup>().cellSize.x / Screen.width, GetComponent<GridLayoutGroup>().cellSize.y / Screen.height);
    }
}
