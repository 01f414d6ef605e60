/*
 * Builds pieces of the 3D menu from bare GameObjects and drives them frame by frame through
 * PlayerWorld. The constructor makes an inactive catalogue object holding a
 * RenderPlayerMenuDataManager; helpers add projects, synthetic categories, search word lists and
 * walls beneath it, and tests activate it only when their data is in place, since Unity runs Awake
 * and OnEnable on activation. Wall adds a menu manager with a dummy tile and empty rows; Layout
 * asks the wall to lay out and turns each cell into a project id, a bracketed category id or "-"
 * for the dummy. Later tests build a running project, the search page and the filter popup menu in
 * the same way, clicking and typing as a user would; Dispose resets the skin and ServiceParts.
 */
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// The 3D menu, as the scene of its project ("3dmenu") holds it: the catalogue (a data manager with main and
/// sub categories, synthetic categories and projects), the walls that lay a category's projects out, a tile
/// picked on a wall that opens its project, the search with its stored word lists (its keyword typed into the
/// clicked field of the search page), and the data filter of the filter popup menu.
/// </summary>
public class Menu3DTests : PlayerWorld
{
    /// <summary>
    /// Parent of every object the helpers create; it stays inactive until a test activates it.
    /// </summary>
    GameObject catalogue;
    RenderPlayerMenuDataManager dataManager;

    public Menu3DTests()
    {
        catalogue = new GameObject("RenderPlayerMenuDataManager");
        // Inactive so the data manager's Awake and OnEnable wait until the test has filled in
        // projects, categories and search.
        catalogue.SetActive(false);
        dataManager = catalogue.AddComponent<RenderPlayerMenuDataManager>();
        // Empty, non-null language lists for the source, which no test here fills.
        dataManager.source.languageIdReplacements = new RenderPlayerMenuLanguageIdReplacement[0];
        dataManager.source.languages = new string[0];
    }

    public override void Dispose()
    {
        // The filter tests replace kSkinManager.skin.skinLTR; a fresh SkinStruct keeps their skin
        // from reaching the next test.
        kSkinManager.skin = new SkinStruct();
        base.Dispose();
        ServiceParts.Reset();
    }

    /// <summary>
    /// Adds an available project under the catalogue; null icon or language arrays become empty
    /// ones, and the order of calls is the order of dataManager.projects.
    /// </summary>
    RenderPlayerMenuProjectData Project(string id, float priority = 0f, string[] icons = null, string[] languages = null)
    {
        var go = new GameObject(id);
        go.transform.SetParent(catalogue.transform);
        var project = go.AddComponent<RenderPlayerMenuProjectData>();
        project.id = id;
        project.priority = priority;
        project.available = true;
        project.icons = icons ?? new string[0];
        project.languages = languages ?? new string[0];
        // Append builds a new array, so the manager's array is replaced on every call.
        dataManager.projects = dataManager.projects.Append(project).ToArray();
        return project;
    }

    /// <summary>
    /// A synthetic category of the given projects; a project already in another category keeps that
    /// one as its main category, so the first Category call that lists a project owns it.
    /// </summary>
    RenderPlayerMenuSyntheticCategoryData Category(string id, params RenderPlayerMenuProjectData[] projects)
    {
        var go = new GameObject(id);
        go.transform.SetParent(catalogue.transform);
        var category = go.AddComponent<RenderPlayerMenuSyntheticCategoryData>();
        category.SetType(id);
        category.projects = projects;
        foreach (var project in projects) project.mainSyntheticCategory ??= category;
        dataManager.syntheticCategories = dataManager.syntheticCategories.Append(category).ToArray();
        return category;
    }

    /// <summary>The search of the catalogue with the stored word list of one language (word: project ids).</summary>
    RenderPlayerMenuSearch Search(string languageId, params (string word, string[] ids)[] titleWords)
    {
        var go = new GameObject("search");
        go.transform.SetParent(catalogue.transform);
        var search = go.AddComponent<RenderPlayerMenuSearch>();
        // The word list goes into titles only; the keyword list is left empty.
        AddWords(search, languageId, titleWords, new (string, string[])[0]);
        dataManager.search = search;
        return search;
    }

    /// <summary>
    /// One RenderPlayerMenuSearchData per call, as a child of the search, with its title and
    /// keyword lists and an empty category list; it is appended to the search's languageData.
    /// </summary>
    static void AddWords(RenderPlayerMenuSearch search, string languageId, (string word, string[] ids)[] titleWords, (string word, string[] ids)[] keywords)
    {
        var go = new GameObject("searchData_" + languageId);
        go.transform.SetParent(search.transform);
        var data = go.AddComponent<RenderPlayerMenuSearchData>();
        data.languageId = languageId;
        data.searchDataTitleContainer.serializedData = Words(titleWords);
        data.searchDataKeywordContainer.serializedData = Words(keywords);
        data.searchDataCategoryContainer.serializedData = Words(new (string, string[])[0]);
        search.languageData = search.languageData.Append(data).ToArray();
    }

    /// <summary>
    /// Each (word, ids) pair becomes one serialized entry of a new ScriptableObject list.
    /// </summary>
    static SerializableRenderPlayerMenuSearchData Words((string word, string[] ids)[] words)
    {
        var list = (SerializableRenderPlayerMenuSearchData)ScriptableObject.CreateInstance(typeof(SerializableRenderPlayerMenuSearchData));
        list.searchData = words.Select(w => new SerializableRenderPlayerMenuSearchDataStruct(w.word, w.ids)).ToArray();
        return list;
    }

    /// <summary>A wall of the menu with rows, and the menu manager with the dummy tile for empty cells.</summary>
    Menu3DWall Wall(int rowCount, int columnCount, params RenderPlayerMenuSyntheticCategoryData[] categories)
    {
        var cameraManagerHolder = new GameObject("Camera");
        cameraManagerHolder.SetActive(false);
        // The wall needs a camera manager on k; its holder is inactive, so the manager's Awake
        // never runs here.
        k.cameraManager = cameraManagerHolder.AddComponent<kCameraManager>();

        var menu = new GameObject("Menu3DManager");
        menu.SetActive(false);
        var manager = menu.AddComponent<Menu3DManager>();
        // Cells with no project get this object, which Layout prints as "-".
        manager.data.settings.projectDummy = new GameObject("dummy").AddComponent<RenderPlayerMenuData>();

        var wallObject = new GameObject("wall");
        wallObject.transform.SetParent(menu.transform);
        var wall = wallObject.AddComponent<Menu3DWall>();
        wall.updateCurveSize = false;
        wall.manager = manager;
        wall.sceneData.fullColumnCount = columnCount;
        wall.sceneData.syntheticCategories = categories;
        // rowCount empty rows named row0, row1, ... under the wall.
        wall.rows = Enumerable.Range(0, rowCount).Select(i =>
        {
            var row = new GameObject("row" + i);
            row.transform.SetParent(wallObject.transform);
            return row.AddComponent<Menu3DRow>();
        }).ToArray();
        // The catalogue is activated before the menu, and a frame is run so both have started
        // before any layout is asked for.
        catalogue.SetActive(true);
        menu.SetActive(true);
        Frames(1);
        return wall;
    }

    string[] Layout(Menu3DWall wall)
    {
        // Setting create makes the wall lay out on the next frame, after which dataRow holds one
        // cell per row and column; a cell that is none of the three kinds prints as "?".
        wall.sceneData.create = true;
        Frames(1);
        RenderPlayerMenuData dummy = wall.manager.data.settings.projectDummy;
        return wall.sceneData.dataRow.Select(cell => cell == dummy ? "-" : cell is RenderPlayerMenuProjectData p ? p.id : cell is RenderPlayerMenuSyntheticCategoryData c ? "[" + c.id + "]" : "?").ToArray();
    }

    // ---- categories ----

    [Fact]
    public void CategoryWallLaysOutItsProjectsHighestPriorityInTheMiddleRows()
    {
        // 3 rows by 2 columns give 6 cells for 5 projects, so one cell is the dummy; with top1 and
        // top2 at 5 and mid at 3, column 0 reads low1, top1, top2 and column 1 reads low2, mid,
        // "-".
        var okor = Category("okor", Project("low1"), Project("top1", 5), Project("top2", 5), Project("low2"), Project("mid", 3));
        Menu3DWall wall = Wall(3, 2, okor);

        // Column by column: rows 1 and 2 take the highest priorities, row 0 the lowest; the rest is the dummy tile.
        Assert.Equal(new[] { "low1", "top1", "top2", "low2", "mid", "-" }, Layout(wall));
    }

    [Fact]
    public void CategoryWallLaidOutAgainKeepsItsLayout()
    {
        var okor = Category("okor", Project("low1"), Project("top1", 5), Project("top2", 5), Project("low2"), Project("mid", 3));
        Menu3DWall wall = Wall(3, 2, okor);
        string[] first = Layout(wall);

        Assert.Equal(first, Layout(wall));
        // A second layout gives the same cells and still leaves one entry in categoryPriorityData,
        // so it reuses the first one's priority data.
        Assert.Single(wall.sceneData.categoryPriorityData);
    }

    [Fact]
    public void ExcludedSceneAndWallExceptionAreLeftOffTheWall()
    {
        RenderPlayerMenuProjectData excepted;
        // "hidden" is left off by the manager's excludedScenes and c by the wall's exception
        // component; both are set before Layout so the layout sees them, and only a and b are
        // placed in the four cells.
        var okor = Category("okor", Project("a", 5), Project("b", 5), Project("hidden", 5), excepted = Project("c"));
        Menu3DWall wall = Wall(2, 2, okor);
        wall.manager.data.settings.excludedScenes = new[] { "hidden" };
        wall.gameObject.AddComponent<Menu3DWallProjectExceptionSettings>().exceptions = new[] { excepted };

        string[] layout = Layout(wall);

        Assert.Equal(new[] { "a", "b" }, layout.Where(id => id != "-").OrderBy(id => id));
    }

    [Fact]
    public void CategoryScenesNoNeighbourSegmentHoldsStayOnItsWallWhenNoTwoOwnSegmentsMeet()
    {
        // This test works on Menu3DCategory directly; the manager here only gets a walls parent.
        var menu = new GameObject("Menu3DManager");
        menu.SetActive(false);
        menu.AddComponent<Menu3DManager>().data.settings.wallsParent = new GameObject("walls");
        menu.SetActive(true);
        Menu3DScene[] scenes = new[] { "s1", "s2", "s3" }.Select(id => new GameObject(id).AddComponent<Menu3DScene>()).ToArray();
        var category = new GameObject("okor").AddComponent<Menu3DCategory>();
        category.scenes = scenes;
        // Own segment of the neighbour (s1), then its shared segment (s2): no two own segments meet.
        var neighbour = new Menu3DCategoryNeighbourData(new GameObject("ujkor").AddComponent<Menu3DCategory>(), 1) { scenes = new[] { scenes[0] } };
        neighbour.categoryNeighbourData = new[] { new Menu3DCategoryNeighbourData(new GameObject("jelenkor").AddComponent<Menu3DCategory>(), 1) { scenes = new[] { scenes[1] } } };
        category.categoryNeighbourData = new[] { neighbour };

        // The neighbour data is updated before the wall is built; afterwards all three scenes sit
        // on the wall's rows.
        category.UpdateCategoryNeighbourData();
        category.UpdateWall();

        Assert.Equal(new[] { "s1", "s2", "s3" }, category.wall.rows.SelectMany(row => row.elements).Select(scene => scene.name).OrderBy(id => id));
    }

    [Fact]
    public void MainWallGivesEachCategoryATileAndShowsASharedProjectUnderItsMainCategoryOnly()
    {
        RenderPlayerMenuProjectData shared = Project("shared", 5);
        var okor = Category("okor", shared, Project("o1"));
        var ujkor = Category("ujkor", Project("u1"), shared);
        Menu3DWall wall = Wall(3, 2, okor, ujkor);
        // The test sets the minimum scene count to 0 before laying out two categories of two
        // projects each.
        wall.sceneData.minimumSceneCount = 0;

        // "shared" appears once, beside okor's tile, because okor was created first; the category
        // tiles print as "Okor" and "Ujkor", the ids that SetType gave them.
        Assert.Equal(new[] { "o1", "[Okor]", "shared", "u1", "[Ujkor]", "-" }, Layout(wall));
    }

    [Theory]
    [InlineData("tortenelem_okor")]
    [InlineData("muveszetek_okor")]
    [InlineData("OKOR")]
    public void HistoryAndArtsPeriodsShareOneCategory(string sourceId)
    {
        // The history and arts ids and an upper-case "OKOR" all return the one category created as
        // "okor".
        var okor = Category("okor");
        catalogue.SetActive(true);

        Assert.Same(okor, dataManager.GetSyntheticCategory(sourceId));
    }

    [Fact]
    public void ProjectsListedUnderOneHistoryPeriodInTheCategoryExportAreFiledInOneCategory()
    {
        RenderPlayerMenuProjectData piramis = Project("piramis"), szfinx = Project("szfinx");
        catalogue.SetActive(true);
        Frames(1);
        // Each CSV line is project;category; both lines name tortenelem_okor, so one category
        // holds both projects in line order.
        dataManager.source.category = new RenderPlayerMenuCategorySourceStruct { sourceCsv = new TextAsset("piramis;tortenelem_okor\nszfinx;tortenelem_okor\n") };
        dataManager.CreateParents();

        dataManager.CreateSyntheticCategories();

        RenderPlayerMenuSyntheticCategoryData okor = Assert.Single(dataManager.syntheticCategories);
        Assert.Equal(new[] { piramis, szfinx }, okor.projects);
    }

    [Fact]
    public void TheTitleExportGivesAProjectItsPriorityOfSeveralDigitsAndTheTitleOfItsLastColumn()
    {
        new ServiceScene().Start();
        catalogue.SetActive(true);
        // The exports of the scene's data source: the languages' and the titles' (none of the others).
        dataManager.source.m3dData = new RenderPlayerMenuM3dSourceStruct();
        dataManager.source.keywordExport = new RenderPlayerMenuKeywordSourceStruct();
        dataManager.source.category = new RenderPlayerMenuCategorySourceStruct();
        dataManager.source.languageState = new RenderPlayerMenuLanguageSourceStruct { sourceCsv = new TextAsset("id;hu;en\n") };
        // Header path;hu;priority;en: piramis gets priority 12 from the column between the
        // languages, and its titles come from the hu and en columns, in column order.
        dataManager.source.titleExport = new RenderPlayerMenuTitleSourceStruct { sourceCsv = new TextAsset("\"path\";\"hu\";\"priority\";\"en\"\r\n\"tortenelem/okor/piramis\";\"Piramis\";12;\"Pyramid\"\r\n") };
        dataManager.CreateParents();

        dataManager.CreateHierarchy();

        RenderPlayerMenuProjectData piramis = Assert.Single(dataManager.projects);
        Assert.Equal(12f, piramis.priority);
        Assert.Equal(new[] { ("hu", "Piramis"), ("en", "Pyramid") }, piramis.titles.Select(title => (title.id, title.label.rawText)));
    }

    [Theory]
    [InlineData("MOZ", "tool", new[] { "p1" }, true, false)]
    [InlineData("MOZ", "", new[] { "tool" }, true, true)]
    [InlineData("", "", new[] { "other" }, false, true)]
    public void ListOfTheAccessServiceShowsOnlyTheListedEntries(string mainId, string subId, string[] list, bool mainVisible, bool p2Available)
    {
        // A visible main category MOZ with one sub category, tool, which holds p1 and p2.
        var main = new GameObject("MOZ").AddComponent<RenderPlayerMenuMainCategoryData>();
        main.id = "MOZ";
        main.visible = true;
        var sub = new GameObject("tool").AddComponent<RenderPlayerMenuSubCategoryData>();
        sub.id = "tool";
        sub.mainCategory = main;
        sub.projects = new[] { Project("p1"), Project("p2") };
        main.subCategories = new[] { sub };
        dataManager.mainCategories = new[] { main };
        var access = catalogue.AddComponent<RenderPlayerMenuAccessManager>();
        catalogue.SetActive(true);

        // The list is joined with CRLF; the three cases are: listing p1 under MOZ/tool hides p2
        // and leaves the sub category not visible; listing tool under MOZ makes the sub category
        // visible and keeps p2; listing an unknown id with no category hides MOZ and leaves both
        // projects visible.
        access.UseList(mainId, subId, string.Join("\r\n", list));

        Assert.Equal(mainVisible, main.visible);
        Assert.Equal(mainId == "MOZ" && subId == "", sub.visible);
        Assert.True(sub.projects[0].IsVisible());
        Assert.Equal(p2Available, sub.projects[1].IsVisible());
    }

    // ---- picking a project ----

    [Fact]
    public void ATileClickedOnTheWallOpensItsProject()
    {
        // The 3D menu is a running project; it opens a picked project from the folder its settings name (<folder>/<main>/<sub>/<id>).
        var player = new RunningProject();
        // relatedImgAddress is the running project's URL without "/proj", the folder the menu
        // opens a picked project from.
        player.Start("{\"settings\":{\"relatedImgAddress\":\"" + RunningProject.Url.Substring(0, RunningProject.Url.Length - "/proj".Length) + "\"}}");
        RenderPlayerMenuProjectData project = Project("proj");
        catalogue.SetActive(true);
        // Creates a child at a local position, with a box collider only when a nonzero size is
        // given.
        GameObject Part(string name, Transform parent, Vector3 position, Vector3 colliderSize)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = position;
            if (colliderSize != Vector3.zero) go.AddComponent<BoxCollider>().size = colliderSize;
            return go;
        }
        // The menu with its image scene (a start button and a title), a project's tile on the wall, and the wall's camera on its rail.
        var menu = new GameObject("Menu3DManager").AddComponent<Menu3DManager>();
        Menu3DImage image = Part("imageScene", null, new Vector3(0f, 0f, 5f), Vector3.zero).AddComponent<Menu3DImage>();
        // The start button sits below the title and carries the collider that the second click
        // hits.
        image.startButton = Part("start", image.transform, new Vector3(0f, -0.3f, -0.1f), new Vector3(0.4f, 0.2f, 0.05f));
        image.text3D = Part("title", image.transform, new Vector3(0f, 0.4f, 0f), Vector3.zero).AddComponent<kText3D>();
        menu.data.settings.imageScenePrototype = image;
        Menu3DImagePreview tile = Part("proj_preview", null, Vector3.zero, Vector3.zero).AddComponent<Menu3DImagePreview>();
        (tile.manager, tile.data) = (menu, project);
        tile.hitPlane = Part("hit", tile.transform, Vector3.zero, new Vector3(2f, 1f, 0.1f)).GetComponent<Collider>();
        var rail = new GameObject("rail").AddComponent<PathCurve>();
        // A straight three-point rail along x facing forward; the camera is at segment 1, 10 units
        // from its target at the origin, matching its position at z = -10.
        rail.data.curveSegmentPoints = new[] { new Vector3(-10f, 0f, 0f), Vector3.zero, new Vector3(10f, 0f, 0f) };
        rail.data.curveSegmentNormals = new[] { Vector3.forward, Vector3.forward, Vector3.forward };
        GameObject cameraObject = Part("Menu3D Camera", null, new Vector3(0f, 0f, -10f), Vector3.zero);
        // Inactive while its components and fields are set, so Menu3DCamera's Awake and OnEnable
        // see the target and rail on activation.
        cameraObject.SetActive(false);
        cameraObject.AddComponent<Camera>();
        var camera = cameraObject.AddComponent<Menu3DCamera>();
        (camera.target, camera.railCurve, camera.railSegmentIndex, camera.targetDistance) = (Part("look", null, Vector3.zero, Vector3.zero).transform, rail, 1f, 10f);
        camera.imageSceneTravelDummy = Part("travel", cameraObject.transform, new Vector3(0f, 0f, 3f), Vector3.zero).transform;
        cameraObject.SetActive(true);
        k.cameraManager.cameras = k.cameraManager.cameras.Append(camera).ToArray();
        // Switches the camera manager to camera 1 with no fade.
        k.cameraManager.Switch(1, FadingMethod.Disable);
        Frames(2);
        Camera view = cameraObject.GetComponent<Camera>();
        // Clicks happen in screen space, so world points are projected through the menu camera.
        void Click(Vector3 at) => ClickAt(view.WorldToScreenPoint(at));
        // Counts "OnOpen3D" messages sent back: splitting on the name gives one more piece than
        // there are occurrences.
        int Opened() => player.SentBack.ToString().Split("\"OnOpen3D\"").Length - 1;
        int opened = Opened();

        Click(tile.hitPlane.transform.position);
        // The tile click moves the image scene to the tile's project; waits up to 300 frames for
        // it to settle.
        Assert.True(FramesUntil(() => image.travelState == Menu3DImageTravelState.Staying, 300));
        Assert.Same(project, image.data);
        Click(image.startButton.transform.position);

        // The start button sends OnOpen3D; the large frame limit leaves time for the picked
        // project to load.
        Assert.True(FramesUntil(() => Opened() > opened, 12000));
    }

    // ---- search ----

    [Fact]
    public void TypingAKeywordListsTheMatchingProjectsHighestPriorityFirst()
    {
        // Priorities 1, 4 and 5 for lake, river and castle.
        Project("lake", 1);
        Project("river", 4);
        Project("castle", 5);
        RenderPlayerMenuSearch search = Search("hu", ("viz", new[] { "lake", "river" }), ("var", new[] { "castle" }));
        catalogue.SetActive(true);
        Frames(1);

        // "Viz" still finds the stored "viz", so matching ignores case; river (4) comes before
        // lake (1), and castle, stored under "var", is left out.
        search.keyword = "Viz";
        Frames(1);

        Assert.Equal(new[] { "river", "lake" }, search.searchResults.Select(p => p.id));
    }

    /// <summary>The menu's project with its catalogue, its search, its search page (drawn through the GUI hierarchy: its
    /// InputField) and the search icon in front of the camera, whose click opens the page; the page opened and its field clicked.</summary>
    GUIHierarchyMenu3DSearchPage OpenedSearchPage()
    {
        // The running project's scene: a menu with the data manager, a search, a search page, and
        // a collider 5 units ahead whose click handler calls CallShow on menu/searchPage.
        var player = new RunningProject();
        player.objects.Add(new JsonObject
        {
            ["name"] = "menu",
            ["components"] = new JsonArray(new JsonObject { ["type"] = "RenderPlayerMenuDataManager", ["fields"] = new JsonObject { ["source"] = new JsonObject { ["languageIdReplacements"] = new JsonArray(), ["languages"] = new JsonArray() } } }),
            ["children"] = new JsonArray(
                new JsonObject { ["name"] = "search", ["components"] = new JsonArray("RenderPlayerMenuSearch") },
                new JsonObject { ["name"] = "searchPage", ["components"] = new JsonArray("Menu3DSearchPage") },
                new JsonObject { ["name"] = "searchIcon", ["components"] = new JsonArray(
                    new JsonObject { ["type"] = "Transform", ["fields"] = new JsonObject { ["localPosition"] = new JsonObject { ["x"] = 0, ["y"] = 0, ["z"] = 5 } } }, "BoxCollider",
                    new JsonObject { ["type"] = "ColliderClickHandler", ["fields"] = new JsonObject { ["onClickEvents"] = new JsonArray(new JsonObject { ["gameObject"] = "menu/searchPage", ["functionName"] = "CallShow" }) } }) }),
        });
        player.Start();
        // The click at the screen centre lands on the search icon and opens the page.
        ClickAt(new Vector3(Screen.width / 2, Screen.height / 2));
        Assert.True(FramesUntil(() => k.pageManager.GetCurrentPage() is Menu3DSearchPage, 60));
        // Thirty frames for the page to build its GUI hierarchy before its input field is clicked.
        Frames(30);
        GUIHierarchyMenu3DSearchPage page = Object.FindObjectOfType<GUIHierarchyMenu3DSearchPage>();
        // Clicking the field gives it focus, so later key presses go into it.
        ClickAt(page.inputField.inputField.GetComponent<RectTransform>());
        return page;
    }

    [Fact]
    public void WordTypedIntoTheClickedSearchFieldOfTheMenusProjectIsTheKeyword()
    {
        OpenedSearchPage();
        RenderPlayerMenuSearch search = Object.FindObjectOfType<RenderPlayerMenuSearch>();

        // Backspace removes the x and Return ends the entry, so the a after it is not added and
        // the keyword stays "viz".
        Type(KeyCode.V, KeyCode.I, KeyCode.Z, KeyCode.X, KeyCode.Backspace, KeyCode.Return, KeyCode.A);

        Assert.Equal("viz", search.keyword);
    }

    [Fact]
    public void KeyTypedAsTheSearchPageBuildsItsListListsTheNewKeywordsResultsInTheirOrder()
    {
        GUIHierarchyMenu3DSearchPage page = OpenedSearchPage();
        RenderPlayerMenuSearch search = Object.FindObjectOfType<RenderPlayerMenuSearch>();
        // Project() now appends to the running project's data manager, though its objects still
        // sit under this class's catalogue.
        dataManager = Object.FindObjectOfType<RenderPlayerMenuDataManager>();
        foreach (string id in new[] { "lake", "river", "castle" })
        {
            var title = new GUITextData();
            title.SetText(id);
            Project(id).titles = new[] { new GUITextLanguageData("en", title) };
        }
        // The search table is built after the projects exist and before the words are added.
        dataManager.InitSearchTable();
        AddWords(search, search.languageId, new[] { ("viz", new[] { "lake", "river" }), ("var", new[] { "castle" }) }, new (string, string[])[0]);

        // The second key reaches the page on the frame that its countdown for the first one ends.
        Type(KeyCode.V);
        Frames(2);
        Type(KeyCode.I);
        // Thirty frames for the page to build its list; "vi" matches "viz", so lake and river are
        // listed in stored order and the page names its entries "project_" plus the id.
        Frames(30);

        Assert.Equal(new[] { "lake", "river" }, search.searchResults.Select(p => p.id));
        Assert.Equal(new[] { "project_lake", "project_river" }, page.projects.Select(p => p.name));
    }

    [Theory]
    [InlineData("v", new[] { "castle", "river", "lake" })]
    [InlineData("vizek", new string[0])]
    [InlineData("var viz", new[] { "castle", "river", "lake" })]
    [InlineData("", new string[0])]
    public void KeywordMatchesTheStartOfStoredWordsAndEachWordAddsItsProjects(string keyword, string[] expected)
    {
        // Worked cases: "v" starts both "viz" and "var" and gives castle (5), river (4), lake (1);
        // "vizek" is longer than any stored word and finds nothing; "var viz" joins both words'
        // projects in priority order; "" finds nothing.
        Project("lake", 1);
        Project("river", 4);
        Project("castle", 5);
        RenderPlayerMenuSearch search = Search("hu", ("viz", new[] { "lake", "river" }), ("var", new[] { "castle" }));
        catalogue.SetActive(true);
        // A different keyword first, so each case's keyword, the empty one included, differs from
        // the one before it.
        search.keyword = "x";
        Frames(1);

        search.keyword = keyword;
        Frames(1);

        Assert.Equal(expected, search.searchResults.Select(p => p.id));
    }

    [Fact]
    public void SavedWordListWithoutTheGeneralListIsReadBack()
    {
        Project("lake");
        RenderPlayerMenuSearchData data = Search("hu", ("viz", new[] { "lake" })).languageData[0];
        catalogue.SetActive(true);

        // One frame after deserialize is set, the title list is read back and "viz" again leads to
        // lake.
        data.deserialize = true;
        Frames(1);

        Assert.Equal(new[] { "lake" }, data.searchDataTitleContainer.searchData.Single(entry => entry.word == "viz").projects.Select(p => p.id));
    }

    [Fact]
    public void SavedWordListTurnedIntoProjectTableIndexesIsReadBackWithItsProjects()
    {
        Project("lake");
        Project("river");
        RenderPlayerMenuSearchData data = Search("hu", ("viz", new[] { "lake", "river" })).languageData[0];
        data.projectTable = data.gameObject.AddComponent<RenderPlayerMenuProjectTable>();
        catalogue.SetActive(true);

        // The project table is updated first and the list read back a frame later, so the entries
        // are resolved through the table and still lead to lake and river.
        data.updateProjectTable = true;
        Frames(1);
        data.deserialize = true;
        Frames(1);

        Assert.Equal(new[] { "lake", "river" }, data.searchDataTitleContainer.searchData.Single(entry => entry.word == "viz").projects.Select(p => p.id));
    }

    [Fact]
    public void TitleHitsComeBeforeKeywordHitsAndExcludedProjectsAreLeftOut()
    {
        Project("titled", 0);
        Project("tagged", 5);
        Project("menu", 5);
        var go = new GameObject("search");
        go.transform.SetParent(catalogue.transform);
        var search = go.AddComponent<RenderPlayerMenuSearch>();
        // "menu" is excluded; titles give titled and menu for "hajo" and keywords give tagged and
        // titled, so titled (priority 0) comes first as a title hit, ahead of tagged (priority 5),
        // and appears only once.
        search.excludedProjectIds = new[] { "menu" };
        AddWords(search, "hu", new[] { ("hajo", new[] { "titled", "menu" }) }, new[] { ("hajo", new[] { "tagged", "titled" }) });
        dataManager.search = search;
        catalogue.SetActive(true);
        Frames(1);

        search.Search("hajo");

        Assert.Equal(new[] { "titled", "tagged" }, search.searchResults.Select(p => p.id));
    }

    [Fact]
    public void SearchUsesTheWordListOfTheLanguageSwitchedTo()
    {
        Project("ship");
        Project("hajo");
        RenderPlayerMenuSearch search = Search("hu", ("hajo", new[] { "hajo" }));
        AddWords(search, "en", new[] { ("ship", new[] { "ship" }) }, new (string, string[])[0]);
        catalogue.SetActive(true);
        Frames(1);

        // After the switch from "hu" to "en", "ship" is found in the English list.
        search.OnLanguageChanged(new object[] { "hu", "en" });
        search.Search("ship");

        Assert.Equal(new[] { "ship" }, search.searchResults.Select(p => p.id));
    }

    // ---- filter ----

    /// <summary>The filter popup menu with its filter manager on the service's scene, its one item (icon 3) read.</summary>
    DataFilterPopupMenu FilterMenu()
    {
        var scene = new ServiceScene();
        // The menu object on the service scene at the origin, holding both the filter manager and
        // the popup menu.
        GameObject menu = scene.Object("DataFilterPopupMenu", Vector3.zero);
        var filterManager = menu.AddComponent<Menu3DFilterManager>();
        var popupMenu = menu.AddComponent<DataFilterPopupMenu>();
        popupMenu.filterManager = filterManager;
        catalogue.SetActive(true);
        scene.Start();
        // The menu's items come from the project's dbinit once the settings page is set up, as the service's start does.
        k.data.ParseDbinit("{\"settings\":{},\"controls\":{},\"dataFilterPopupMenu\":{\"3\":{\"type\":\"common\",\"order\":1,\"visible\":true}}}");
        k.settingsPage.Initialize();
        // Waits up to ten frames for the settings page to finish initialising.
        Assert.True(FramesUntil(k.settingsPage.IsInitialized, 10));
        return popupMenu;
    }

    [Fact]
    public void AFilterItemClickedOnDeniesTheProjectsWithoutItAndClickedAgainLetsThemBack()
    {
        var withIcon = Project("quiz", icons: new[] { "3" });
        var without = Project("plain", icons: new[] { "5" });
        DataFilterPopupMenu popupMenu = FilterMenu();
        Menu3DFilterManager filterManager = popupMenu.filterManager;
        // The menu measures its items with the skin's styles; the skin (art) is a blank one here.
        kSkinManager.skin.skinLTR = (GUISkin)ScriptableObject.CreateInstance(typeof(GUISkin));
        popupMenu.Show();
        Frames(1);
        PopupMenuItemStruct item = popupMenu.GetItem("3");

        // The first click turns item 3 on: quiz, which has icon 3, stays visible and plain is
        // hidden; the second click turns it off and brings plain back.
        popupMenu.ClickItem(item);
        Frames(1);
        Assert.True(item.GetState());
        Assert.True(withIcon.IsVisible());
        Assert.False(without.IsVisible());
        Assert.True(filterManager.HasFilterOn());

        popupMenu.ClickItem(item);
        Frames(1);
        Assert.False(item.GetState());
        Assert.True(without.IsVisible());
        Assert.False(filterManager.HasFilterOn());
    }

    [Fact]
    public void FilterMenuIsSizedByTheItemStyleOfTheSkinItDrawsWith()
    {
        Project("quiz", icons: new[] { "3" });
        DataFilterPopupMenu popupMenu = FilterMenu();
        var skin = (GUISkin)ScriptableObject.CreateInstance(typeof(GUISkin));
        skin.customStyles = new[] { new GUIStyle { name = "Popup Menu Item", fixedWidth = 200f, fixedHeight = 30f } };
        kSkinManager.skin.skinLTR = skin;
        // Each OnGUI starts on the engine's default skin, not the one the menu draws with.
        GUI.skin = (GUISkin)ScriptableObject.CreateInstance(typeof(GUISkin));

        popupMenu.Show();
        Frames(1);

        // The skin's item width, with the menu's extra room for the item's toggle.
        Assert.Equal(200f + 25f, popupMenu.GetRect().width);
    }

    [Fact]
    public void ImageInViewShowsTheIconsOfItsProjectAndHandsItsOverlayOnWhenItLeaves()
    {
        var menu = new GameObject("Menu3DManager");
        menu.SetActive(false);
        var manager = menu.AddComponent<Menu3DManager>();
        var overlays = menu.AddComponent<Menu3DFilterDisplayManager>();
        var prototype = new GameObject("filterDisplay");
        prototype.SetActive(false);
        var overlay = prototype.AddComponent<Menu3DFilterDisplay>();
        // Both pivots are the prototype itself; the icon planes are named "3" and "5", the icon
        // ids they stand for.
        overlay.iconPivot = overlay.languagePivot = prototype.transform;
        overlay.iconPlanes = new[] { "3", "5" }.Select(id => { var plane = new GameObject(id); plane.transform.SetParent(prototype.transform); return (Renderer)plane.AddComponent<MeshRenderer>(); }).ToArray();
        overlay.languagePlanes = new Renderer[0];
        overlays.filterDisplayPrototype = overlay;
        Menu3DImagePreview Preview(RenderPlayerMenuProjectData project)
        {
            var preview = new GameObject(project.id + "_preview").AddComponent<Menu3DImagePreview>();
            (preview.manager, preview.data) = (manager, project);
            return preview;
        }
        // quiz has icon 3 and plain icon 5, so each lights a different plane.
        Menu3DImagePreview quiz = Preview(Project("quiz", icons: new[] { "3" })), plain = Preview(Project("plain", icons: new[] { "5" }));
        catalogue.SetActive(true);
        menu.SetActive(true);
        Frames(1);

        // The overlay becomes a child of quiz, with plane "3" on and "5" off.
        quiz.AttachFilterDisplay();
        Frames(1);
        Menu3DFilterDisplay shown = quiz.filterDisplay;
        Assert.Same(quiz.transform, shown.transform.parent);
        Assert.Equal(new[] { true, false }, shown.iconPlanes.Select(p => p.gameObject.activeSelf));

        // Detached from quiz, the same overlay instance moves to plain and its planes flip to "5"
        // on.
        quiz.DeatchFilterDisplay();
        plain.AttachFilterDisplay();
        Frames(1);
        Assert.Null(quiz.filterDisplay);
        Assert.Same(shown, plain.filterDisplay);
        Assert.Equal(new[] { false, true }, shown.iconPlanes.Select(p => p.gameObject.activeSelf));
    }

    [Fact]
    public void EveryFilterOnMustHoldAndSwitchingOneOffLetsItsProjectsBack()
    {
        var both = Project("both", icons: new[] { "3" }, languages: new[] { "hu" });
        var iconOnly = Project("iconOnly", icons: new[] { "3" }, languages: new[] { "en" });
        var filterManager = new GameObject("filter").AddComponent<Menu3DFilterManager>();
        catalogue.SetActive(true);

        // With "3" and "hu" both on a project needs both, so iconOnly, whose language is "en", is
        // hidden; turning "hu" off brings it back, and turning "3" off leaves no filter on.
        filterManager.ApplyDataFilter("3", true);
        filterManager.ApplyDataFilter("hu", true);
        Assert.True(both.IsVisible());
        Assert.False(iconOnly.IsVisible());

        filterManager.ApplyDataFilter("hu", false);
        Assert.True(iconOnly.IsVisible());
        filterManager.ApplyDataFilter("3", false);
        Assert.False(filterManager.HasFilterOn());
    }
}
