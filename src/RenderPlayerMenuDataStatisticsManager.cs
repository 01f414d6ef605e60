/*
 * Builds a diagnostic report on how menu projects sit on the 3D walls and writes it to the Unity
 * console as one semicolon-separated text block. Ticking printOutStatistics makes Update run
 * PrintOutStatistics once, in edit mode as well as play mode. The report has one row per project
 * listing the walls that hold it, a blank separator row, then one row per single-category wall
 * listing that category's projects that are missing from the wall.
 */
using UnityEngine;
using System;
using System.Linq;

using LitJson;

[Serializable]
[ExecuteInEditMode()]
public class RenderPlayerMenuDataStatisticsManager : MonoBehaviour {
    [HideInInspector()]
    public string additionalProperties;

    public RenderPlayerMenuDataManager renderPlayerMenuDataManager;
    public Menu3DManager menu3DManager;


    /// <summary>
    /// Inspector trigger: Update produces one report while this is true and then resets it to
    /// false.
    /// </summary>
    public bool printOutStatistics = false;

    /// <summary>
    /// Scratch slot that PrintOutStatistics overwrites with each wall's exception settings
    /// component; nothing else in the class reads it.
    /// </summary>
    private Menu3DWallProjectExceptionSettings wallProjectExceptionSettings;

    public virtual void Start() {

	}
	
    public virtual void Update() {
        if (printOutStatistics) {
            PrintOutStatistics();
            printOutStatistics = false;
        }
    }

    /// <summary>
    /// Joins names with a trailing comma, e.g. {"W1","W2"} gives "W1,W2,". Any "EXCLUDED" entry
    /// collapses the result to "EXCLUDED", e.g. {"W1","EXCLUDED"} gives "EXCLUDED". An empty array
    /// gives "".
    /// </summary>
    public virtual string GetWallList(string[] wallList) {
        int i = 0;

        string output = "";

        for (i = 0; i < wallList.Length; i++) {
            if (wallList[i] == "EXCLUDED") {
                return "EXCLUDED";
            } else {
                output += wallList[i] + ",";
            }
        }

        return output;
    }

    /// <summary>
    /// Each row is quoted fields separated by semicolons and ending in a newline, and the whole
    /// text is logged with a single Debug.Log call.
    /// </summary>
    public virtual void PrintOutStatistics() {
        int i = 0;
        int j = 0;
        string outputString = "";
        bool hasException = false;

        if (renderPlayerMenuDataManager != null) {
            for (i = 0; i < renderPlayerMenuDataManager.projects.Length; i++) {
                if (renderPlayerMenuDataManager.projects[i] != null) {
                    hasException = false;
                    string[] walls = new string[0];
                    string[] thisPosibleWalls = new string[0];
                    // Asks, for each of the project's synthetic categories, which walls with that
                    // category hold the project. A wall that excludes the project also yields an
                    // entry, so hasException turns true on either a match or an exclusion.
                    for (j = 0; j < renderPlayerMenuDataManager.projects[i].syntheticCategories.Length; j++) {
                        thisPosibleWalls = CheckConnections(renderPlayerMenuDataManager.projects[i], renderPlayerMenuDataManager.projects[i].syntheticCategories[j]);
                        if (thisPosibleWalls.Length > 0) {
                            walls = walls.Concat(thisPosibleWalls).ToArray();
                            hasException = true;
                        }
                    }

                    // Reporting has a side effect: a project with no main synthetic category and
                    // exactly one synthetic category gets that category assigned, and the wall
                    // pass below sees the change.
                    if (renderPlayerMenuDataManager.projects[i].mainSyntheticCategory == null && renderPlayerMenuDataManager.projects[i].syntheticCategories.Length == 1) {
                        renderPlayerMenuDataManager.projects[i].mainSyntheticCategory = renderPlayerMenuDataManager.projects[i].syntheticCategories[0];

                    }

                    // Columns are id, main synthetic category name (empty when none), priority,
                    // and either "NOPE" or the GetWallList text.
                    if (hasException == false) {
                        outputString +=
                            string.Concat("\"", renderPlayerMenuDataManager.projects[i].id, "\";\"", renderPlayerMenuDataManager.projects[i].mainSyntheticCategory != null ? renderPlayerMenuDataManager.projects[i].mainSyntheticCategory.gameObject.name : "", "\";\"", renderPlayerMenuDataManager.projects[i].priority, "\";\"NOPE\";\n");
                    }
                    else {
                        outputString +=
                            string.Concat("\"", renderPlayerMenuDataManager.projects[i].id, "\";\"", renderPlayerMenuDataManager.projects[i].mainSyntheticCategory != null ? renderPlayerMenuDataManager.projects[i].mainSyntheticCategory.gameObject.name : "", "\";\"", renderPlayerMenuDataManager.projects[i].priority, "\";\"", GetWallList(walls) , "\";\n");
                    }
                }
                else {
                    Debug.Log("renderPlayerMenuDataManager.projects[i] == null " + i);
                }
            }
        }

        outputString += "\"\";\"\";\"\";\"\";\n";

        for (i = 0; i < menu3DManager.walls.Length; i++) {

            // Only walls whose scene data has exactly one synthetic category are reported.
            if (menu3DManager.walls[i].sceneData.syntheticCategories.Length == 1) {
                RenderPlayerMenuProjectData[] projectsWithImagePreview = new RenderPlayerMenuProjectData[0];
                RenderPlayerMenuProjectData[] filteredProjects = new RenderPlayerMenuProjectData[0];

                for (j = 0; j < menu3DManager.walls[i].sceneData.syntheticCategories[0].projects.Length; j++) {

                    wallProjectExceptionSettings = menu3DManager.walls[i].gameObject.GetComponent<Menu3DWallProjectExceptionSettings>();

                    // A project is skipped if the wall has no exception settings component or
                    // lists it as an exception, if it is already in the wall's rows, or if its
                    // main synthetic category is another one. The rest are split by whether a
                    // preview object exists.
                    if (wallProjectExceptionSettings == null || wallProjectExceptionSettings.IsException(menu3DManager.walls[i].sceneData.syntheticCategories[0].projects[j])) {
                    }
                    else if (WallHasProject(menu3DManager.walls[i], menu3DManager.walls[i].sceneData.syntheticCategories[0].projects[j])) {

                    }
                    else {
                        if (menu3DManager.walls[i].sceneData.syntheticCategories[0].projects[j].mainSyntheticCategory != menu3DManager.walls[i].sceneData.syntheticCategories[0]) {
                        }
                        else if (ProjectHasImagePreview(menu3DManager.walls[i].sceneData.syntheticCategories[0].projects[j])) {
                            projectsWithImagePreview = projectsWithImagePreview.Concat(new RenderPlayerMenuProjectData[] { menu3DManager.walls[i].sceneData.syntheticCategories[0].projects[j] }).ToArray();
                        }
                        else {
                            filteredProjects = filteredProjects.Concat(new RenderPlayerMenuProjectData[] { menu3DManager.walls[i].sceneData.syntheticCategories[0].projects[j] }).ToArray();
                        }
                    }
                }
                // Columns are wall name, ids without a preview, and ids with a preview.
                outputString +=
                    "\"" + menu3DManager.walls[i].name + "\";\"" + ListProjectIds(filteredProjects) + "\";\"" + ListProjectIds(projectsWithImagePreview) + "\";\n";

            }
        }

        Debug.Log(outputString);
    }

    /// <summary>
    /// Looks for an active scene object named after the id plus "_preview", e.g. "p12_preview" for
    /// id "p12".
    /// </summary>
    public virtual bool ProjectHasImagePreview(RenderPlayerMenuProjectData project) {
        if (GameObject.Find(project.id + "_preview") != null) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Comma-joins ids without a trailing comma, e.g. "a,b". An empty array gives "".
    /// </summary>
    public virtual string ListProjectIds(RenderPlayerMenuProjectData[] projects) {
        int i = 0;

        string projectIds = "";
        for (i = 0; i < projects.Length; i++) {
            projectIds += projects[i].id;
            if (i < projects.Length - 1) {
                projectIds += ",";
            }
        }
        return projectIds;
    }

    public virtual bool WallHasProject(Menu3DWall wall, RenderPlayerMenuProjectData project) {
        int i = 0;
        int j = 0;

        for (i = 0; i < wall.rows.Length; i++) {
            for (j = 0; j < wall.rows[i].datas.Length; j++) {
                if (wall.rows[i].datas[j] == project) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Adds a wall name once for each row of a wall that carries the category and holds the
    /// project, so two such rows list the wall twice. A wall that excludes the project adds
    /// "EXCLUDED" whatever the category, and its rows are not searched.
    /// </summary>
    public virtual string[] CheckConnections(RenderPlayerMenuProjectData project, RenderPlayerMenuSyntheticCategoryData category) {
        int i = 0;
        int j = 0;
        int k = 0;

        string[] possibleWalls = new string[0];

        for (i = 0; i < menu3DManager.walls.Length; i++) {
            if (IsExcluded(project, menu3DManager.walls[i]) == false) {
                for (k = 0; k < menu3DManager.walls[i].sceneData.syntheticCategories.Length; k++) {
                    if (menu3DManager.walls[i].sceneData.syntheticCategories[k] == category) {
                        for (j = 0; j < menu3DManager.walls[i].rows.Length; j++) {
                            if (CheckConnections(project, menu3DManager.walls[i].rows[j])) {
                                possibleWalls = possibleWalls.Concat(new string[] { menu3DManager.walls[i].name }).ToArray();
                            }
                        }
                    }
                }
            }
            else {
                possibleWalls = possibleWalls.Concat(new string[] { "EXCLUDED" }).ToArray();
            }
        }

        return possibleWalls;
    }

    /// <summary>
    /// Matches exceptions by GameObject, so any data component on the project's GameObject counts
    /// as excluded.
    /// </summary>
    public virtual bool IsExcluded(RenderPlayerMenuProjectData project, Menu3DWall wall) {
        int i = 0;

        Menu3DWallProjectExceptionSettings ES = wall.GetProjectExceptionSettings();
        for (i = 0; i < ES.exceptions.Length; i++) {
            if (ES.exceptions[i].gameObject == project.gameObject) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Compares GameObjects rather than components, the same way IsExcluded identifies a project.
    /// </summary>
    public virtual bool CheckConnections(RenderPlayerMenuProjectData project, Menu3DRow row) {
        int i = 0;

        for (i = 0; i < row.datas.Length; i++) {
            if (row.datas[i].gameObject == project.gameObject) {
                return true;
            }
        }

        return false;
    }
}
