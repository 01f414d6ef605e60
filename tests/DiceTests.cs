/*
 * Builds five dice, each as six face objects reached by path under "dobas" and each face given its
 * own renderer. It adds the task window and the dice logic under a control, then enters the logic.
 * After some frames the tests read which face renderers are enabled and what the window's private
 * tables hold. The tables are read by reflection, and the throw button is pressed through the
 * window.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Dice: the dice logic, its task window and the dice faces (one object a face under "dobas") under a running
/// service. A roll shows one face of each die of the game type; when the roll animation is over the throw is
/// written into the window's table (a face or the sum) and the faces are tallied, and the throw button comes back
/// after its wait; after ten throws the table starts over.
/// </summary>
public class DiceTests : PlayerWorld
{
    /// <summary>
    /// Path prefixes of the dice; a face number from 1 to 6 is appended to each, e.g. Blue1 + 3 for
    /// the first blue die's three.
    /// </summary>
    const string Blue1 = "dobas/elso/elsodummy/kocka_elsokek_";
    const string Blue2 = "dobas/masodik/_dummy/masodikdummy/kocka_masodikkek_";
    const string Green2 = "dobas/masodik/_dummy/masodikdummy/kocka_zold_";
    const string Yellow3 = "dobas/harmadik/_dummy2/harmadikdummy/kocka_sarga_";
    const string Blue3 = "dobas/harmadik/_dummy2/harmadikdummy/kocka_harmadikkek_";

    WindowFeladatDobokocka window;
    LogicDiceDobokocka dice;

    /// <summary>
    /// Walks each segment and reuses a child that already exists, so Blue2 and Green2 share one
    /// masodikdummy parent rather than getting two.
    /// </summary>
    static GameObject Path(GameObject root, string path)
    {
        Transform parent = root.transform;
        foreach (string name in path.Split('/'))
        {
            Transform child = parent.Find(name);
            if (child == null)
            {
                child = new GameObject(name).transform;
                child.SetParent(parent, false);
            }
            parent = child;
        }
        return parent.gameObject;
    }

    void Scene(LogicDiceGameType type)
    {
        var scene = new ServiceScene();
        GameObject dobas = scene.Object("dobas", Vector3.zero);
        foreach (string die in new[] { Blue1, Blue2, Green2, Yellow3, Blue3 })
        {
            for (int face = 1; face <= 6; face++)
            {
                // "dobas/" is cut off because the dobas object itself is the root; Blue1's face 3
                // becomes elso/elsodummy/kocka_elsokek_3 under it.
                Path(dobas, die.Substring("dobas/".Length) + face).AddComponent<MeshRenderer>();
            }
        }
        GameObject template = scene.Object("Main Template", Vector3.zero);
        LogicControl control = Path(template, "logicControl").AddComponent<LogicControl>();
        control.scores = new Scores();
        window = Path(template, "windowFeladat").AddComponent<WindowFeladatDobokocka>();
        dice = Path(template, "logicDice").AddComponent<LogicDiceDobokocka>();
        dice.type = type;
        // The tests wait about 65 frames before checking that the throw button has returned.
        dice.waitTime = 0.1f;
        dice.windowFeladat = window;
        control.logics = new Logic[] { dice };
        scene.Start();
        control.DoEnterLogic(0, true, false);
    }

    /// <summary>
    /// Gives the face when exactly one renderer is enabled; otherwise minus the count, so a die
    /// showing nothing gives 0 and one showing all six gives -6.
    /// </summary>
    static int Shown(string die)
    {
        int[] faces = Enumerable.Range(1, 6).Where(n => GameObject.Find(die + n).GetComponent<Renderer>().enabled).ToArray();
        return faces.Length == 1 ? faces[0] : -faces.Length;
    }

    T Table<T>(string name)
    {
        return (T)typeof(WindowFeladatDobokocka).GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(window);
    }

    [Fact]
    public void RollShowsTwoFacesAndTheWindowGetsTheirSumAndTallyAfterTheRollAndTheThrowButtonComesBack()
    {
        // Game2 rolls the two blue dice. CUBE_1 holds their sum and RESULT tallies each face:
        // throws of 3 and 5 give 8 and [0,0,1,0,1,0].
        Scene(LogicDiceGameType.Game2);
        Frames(10);
        int first = Shown(Blue1), second = Shown(Blue2);
        Assert.InRange(first, 1, 6);
        Assert.InRange(second, 1, 6);
        Assert.Equal(0, Shown(Yellow3));

        Assert.Equal(first + second, Table<int[]>("CUBE_1")[0]);
        int[] tally = new int[6];
        tally[first - 1]++;
        tally[second - 1]++;
        Assert.Equal(tally, Table<int[]>("RESULT"));
        Assert.Equal("Game2", Table<string>("gameType"));

        // The button hides at once; ten frames later the second throw has been written to
        // CUBE_1[1] and RESULT counts four faces.
        window.DobasButtonClick();
        Assert.False(window.IsNextButtonVisible());
        Frames(10);

        Assert.Equal(Shown(Blue1) + Shown(Blue2), Table<int[]>("CUBE_1")[1]);
        Assert.Equal(4, Table<int[]>("RESULT").Sum());
        Frames(55);
        Assert.True(window.IsNextButtonVisible());
    }

    [Theory]
    [InlineData(LogicDiceGameType.Game1, new[] { Blue1 })]
    [InlineData(LogicDiceGameType.Game3, new[] { Yellow3, Green2 })]
    [InlineData(LogicDiceGameType.Game4, new[] { Blue1, Blue2, Blue3 })]
    [InlineData(LogicDiceGameType.Game5, new[] { Blue1, Green2, Yellow3 })]
    public void EachGameRollsItsDiceAndTalliesEachFaceAndColour(LogicDiceGameType type, string[] dies)
    {
        Scene(type);
        Frames(10);

        int[] faces = dies.Select(Shown).ToArray();
        Assert.All(faces, f => Assert.InRange(f, 1, 6));
        // Every die outside the game must show nothing: the distinct values of the unused dice
        // collapse to the single value 0.
        Assert.Equal(0, Assert.Single(new[] { Blue1, Blue2, Green2, Yellow3, Blue3 }.Except(dies).Select(Shown).Distinct()));
        Assert.Equal(dies.Length, Table<int[]>("RESULT").Sum());
        // Game4 writes one sum of three faces. The other games write each die to its own column in
        // the listed order, so in Game3 yellow goes to CUBE_1 and green to CUBE_2.
        if (type == LogicDiceGameType.Game4)
        {
            Assert.Equal(faces.Sum(), Table<int[]>("CUBE_1")[0]);
        }
        else
        {
            string[] columns = { "CUBE_1", "CUBE_2", "CUBE_3" };
            for (int i = 0; i < dies.Length; i++) Assert.Equal(faces[i], Table<int[]>(columns[i])[0]);
        }
        if (type == LogicDiceGameType.Game3 || type == LogicDiceGameType.Game5)
        {
            Assert.Equal(1, Table<int[]>("YELLOWCUBE")[Shown(Yellow3) - 1]);
            Assert.Equal(1, Table<int[]>("GREENCUBE")[Shown(Green2) - 1]);
        }
    }

    [Fact]
    public void EleventhThrowStartsTheTableOver()
    {
        Scene(LogicDiceGameType.Game1);
        Frames(10);
        // The entry roll is throw one and these nine clicks make ten: one die gives a RESULT sum
        // of 10, and every CUBE_1 slot is filled with a non-zero face.
        for (int i = 1; i < 10; i++)
        {
            window.DobasButtonClick();
            Frames(10);
        }
        Assert.Equal(10, Table<int[]>("RESULT").Sum());
        Assert.DoesNotContain(0, Table<int[]>("CUBE_1"));

        // The eleventh throw empties the table: RESULT counts one face, which sits in CUBE_1[0],
        // and the other nine slots are zero.
        window.DobasButtonClick();
        Frames(10);

        Assert.Equal(1, Table<int[]>("RESULT").Sum());
        Assert.Equal(Shown(Blue1), Table<int[]>("CUBE_1")[0]);
        Assert.Equal(new int[9], Table<int[]>("CUBE_1").Skip(1));
    }
}
