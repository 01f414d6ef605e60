/*
 * Tests the Circus Maximus chariot race in two ways. Scene wires the race logic, two carts, signs,
 * sounds, cameras and a finish trigger by hand, enters the logic through LogicControl, and
 * StartRace picks cart 1 and waits out the countdown. Those tests then call finish.OnTriggerEnter
 * with the carts' hull colliders and set the run clip times to decide the outcome. RaceProject
 * describes the same race as bundle JSON, with real circular run curves and a trigger box across
 * both lanes. That test wins by playing the clips alone.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using static BundleJson;
using Xunit;

/// <summary>
/// Chariot race (Circus Maximus): the race logic with two carts (their run along the track as an animation,
/// the cart, horse and whip animations, the horses), the start sign, the finish-line laps and the menu and
/// cart cameras, under a running service. A click on a cart in the menu picks it; after the camera flight
/// and the sign's three-second countdown the carts start; a click on a flashing horse whips it for a speed
/// boost; at the last finish line the cart furthest along wins. A project's race, from its bundle: a click on a
/// cart picks it, the carts run their clips round the track, and the finish line's trigger counts the laps to a win.
/// </summary>
public class RaceTests : PlayerWorld
{
    /// <summary>
    /// Set by Scene or found in the started project; every test reads it.
    /// </summary>
    RaceLogicCircusMaximus race;
    RaceEndLineTriggerCircusMaximus finish;
    /// <summary>
    /// The hull of each cart, under its animated track, whose collider stands for the cart crossing
    /// the finish line.
    /// </summary>
    GameObject[] bodies = new GameObject[2];

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// A positive length gives a linear x curve from 0 to 1 over that many seconds. A zero length
    /// gives a named clip with no curves.
    /// </summary>
    static AnimationClip Clip(string name, float length)
    {
        var clip = new AnimationClip { name = name };
        if (length > 0f) clip.SetCurve("", typeof(Transform), "localPosition.x", AnimationCurve.Linear(0f, 0f, length, 1f));
        return clip;
    }

    /// <summary>
    /// Clips are registered under their own names, so lookups like animation["run"] work, and the
    /// first clip becomes the default.
    /// </summary>
    static Animation Animated(GameObject go, params AnimationClip[] clips)
    {
        Animation animation = go.AddComponent<Animation>();
        foreach (AnimationClip clip in clips) animation.AddClip(clip, clip.name);
        animation.clip = clips[0];
        return animation;
    }

    void Scene()
    {
        var scene = new ServiceScene();
        GameObject menu = scene.Object("menu camera", new Vector3(0f, 10f, -10f));
        var cameras = new System.Collections.Generic.List<kCameraControl>();
        menu.AddComponent<Camera>();
        cameras.Add(menu.AddComponent<kCameraControl>());
        GameObject root = scene.Object("Main Template", Vector3.zero);
        LogicControl control = Child(root, "logicControl").AddComponent<LogicControl>();
        control.scores = new Scores();
        GameObject logic = Child(root, "logicRace");
        // Kept inactive while its fields are filled, then reactivated once everything is wired.
        logic.SetActive(false);
        race = logic.AddComponent<RaceLogicCircusMaximus>();
        race.menuCamera = menu.GetComponent<Camera>();
        race.infoWindow = Child(root, "raceInfoWindow").AddComponent<RaceInfoWindowCircusMaximus>();
        race.animDelfinClips = new[] { Clip("lap1", 1f), Clip("lap2", 1f), Clip("lap3", 1f) };
        race.animDelfin = Animated(Child(root, "delfin"), race.animDelfinClips);
        race.kocsiStop = Clip("kocsiStop", 0f);
        race.kocsiStart = Clip("kocsiStart", 0f);
        race.loStop = Clip("loStop", 0f);
        race.loStart = Clip("loStart", 0f);
        race.animOstorStop = Clip("ostorStop", 0f);
        race.animOstorStart = Clip("ostorStart", 0f);
        // Four whip clips; the whipped horse's index selects one, e.g. horse 1 plays csapas1.
        race.animOstorCsapas = Enumerable.Range(0, 4).Select(i => Clip("csapas" + i, 0.5f)).ToArray();
        // The start sign runs for 4 s, which covers the countdown before the carts start.
        race.animatedSignStart = Clip("signStart", 4f);
        race.animatedSignWin = Clip("signWin", 1f);
        race.animatedSignLoose = Clip("signLoose", 1f);
        race.animatedSign = Child(root, "sign");
        Animated(Child(race.animatedSign, "board"), race.animatedSignStart, race.animatedSignWin, race.animatedSignLoose);
        race.animatedSignWinSounds = new[] { Child(root, "cheer").AddComponent<AudioSource>() };
        race.animatedSignLooseSounds = new[] { Child(root, "boo").AddComponent<AudioSource>() };
        race.ostorSound = Child(root, "whip").AddComponent<AudioSource>();
        race.ostorSound.clip = AudioClip.Create("whip", 44100, 1, 44100, false);
        race.horseCollider = Child(root, "horse collider");
        Child(race.horseCollider, "hit").AddComponent<BoxCollider>();
        // The horse hit box is parked far below the scene, out of the way of clicks and triggers.
        race.horseCollider.transform.position = new Vector3(0f, -100f, 0f);
        race.carts = new CartRaceData[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject cart = Child(root, "cart" + i);
            GameObject view = scene.Object("cart camera " + i, new Vector3(i, 2f, -5f));
            view.AddComponent<Camera>();
            cameras.Add(view.AddComponent<kCameraOrbit>());
            GameObject track = Child(cart, "track");
            Child(track, "dust").AddComponent<ParticleSystem>();
            // The hull sits under the animated track, so it follows the cart's run.
            bodies[i] = Child(Child(track, "body"), "hull");
            bodies[i].AddComponent<BoxCollider>();
            GameObject horses = Child(cart, "horses");
            for (int h = 0; h < 4; h++)
            {
                SkinnedMeshRenderer horse = Child(horses, "horse_mesh" + h).AddComponent<SkinnedMeshRenderer>();
                // White is the resting colour. The whip test checks that a horse needing attention
                // turns from white and turns back after the whip.
                horse.sharedMaterial = new Material((Shader)null) { color = Color.white };
            }
            GameObject click = Child(cart, "pick");
            click.AddComponent<MeshRenderer>();
            // Each cart runs a 20 s clip, long enough that the run times set to 10 and 12 later
            // stay inside it.
            race.carts[i] = new CartRaceData
            {
                animation = Animated(track, Clip("run", 20f)),
                animKocsi = Animated(Child(cart, "kocsi"), race.kocsiStop, race.kocsiStart),
                animLo = Animated(horses, race.loStop, race.loStart, Clip("vagta", 1f), Clip("stop", 1f)),
                animOstor = Animated(Child(cart, "ostor"), new[] { race.animOstorStop, race.animOstorStart }.Concat(race.animOstorCsapas).ToArray()),
                sound = cart.AddComponent<AudioSource>(),
                menuClickObject = click.AddComponent<BoxCollider>(),
                camera = view.GetComponent<Camera>(),
                desiredSpeed = 1f,
            };
        }
        // The menu camera comes first, then one orbit camera per cart.
        scene.cameraManager.cameras = cameras.ToArray();
        finish = Child(root, "finish").AddComponent<RaceEndLineTriggerCircusMaximus>();
        control.logics = new Logic[] { race };
        logic.SetActive(true);
        scene.Start();
        // Enters logics[0], the race, which brings up its menu.
        control.DoEnterLogic(0, true, false);
    }

    /// <summary>Picks cart 1 from the menu and runs frames until the race has started.</summary>
    void StartRace()
    {
        // Picking by the menu collider makes cart 1 the player's cart and parents the start sign
        // to that cart's camera.
        race.DoClick(race.carts[1].menuClickObject);
        Assert.Equal(1, race.playerIndex);
        Assert.True(race.startSignsAnimation);
        Assert.Same(race.carts[1].camera.transform, race.animatedSign.transform.parent);
        // Steps one frame at a time, at most 600 frames, until both carts report running.
        for (int i = 0; i < 600 && !race.carts.All(c => c.running); i++) Frames(1);
        Assert.True(race.carts.All(c => c.running));
    }

    // ---- the race as its project's bundle holds it ----

    static JsonObject Obj(string name, JsonArray components, params JsonNode[] children) =>
        new JsonObject { ["name"] = name, ["components"] = components ?? new JsonArray(), ["children"] = new JsonArray(children) };

    /// <summary>A clip as the Clip helper makes it, in the bundle: its object's x from 0 to 1 over its length.</summary>
    static JsonObject ClipJson(string name, float length) => length > 0f
        ? new JsonObject { ["name"] = name, ["curves"] = new JsonArray(new JsonObject { ["type"] = "Transform", ["property"] = "localPosition.x",
            ["keys"] = new JsonArray(Key(0f, 0f, 1f / length), Key(length, 1f, 1f / length)) }) }
        : new JsonObject { ["name"] = name };

    /// <summary>
    /// A JsonNode can belong to only one parent, so every clip is deep-cloned for both the default
    /// clip and the clip list.
    /// </summary>
    static JsonObject AnimatedJson(params JsonObject[] clips) =>
        Fields("Animation", new JsonObject { ["clip"] = clips[0].DeepClone(), ["clips"] = new JsonArray(clips.Select(c => c.DeepClone()).ToArray()) });

    /// <summary>
    /// The cart's run: 3.5 laps in 10 s round a circle of the radius about (0, -50, 0), from just past the finish
    /// line (angle 0) on, its keys every 16th of a lap with the circle's tangents.
    /// </summary>
    static JsonObject Run(float radius)
    {
        // 3.5 laps in 10 s give an angular speed of 3.5 × 2π / 10 ≈ 2.20 rad/s. The start angle of
        // 0.2 rad puts the cart just past the finish line.
        const float length = 10f, start = 0.2f;
        float speed = 3.5f * 2f * Mathf.PI / length;
        var x = new JsonArray();
        var z = new JsonArray();
        // 57 keys cover 56 segments, i.e. 16 per lap over 3.5 laps.
        for (int i = 0; i <= 56; i++)
        {
            // For example, i = 0 gives t = 0 and angle 0.2. With radius 10 the cart starts at x ≈
            // 9.80, z ≈ 1.99.
            float t = i * length / 56f, angle = start + speed * t;
            // Each key's slope is the derivative of the circle, d(r·cos θ)/dt = −r·sin θ·speed, so
            // the path stays round between keys.
            x.Add(Key(t, radius * (float)System.Math.Cos(angle), -radius * (float)System.Math.Sin(angle) * speed));
            z.Add(Key(t, radius * (float)System.Math.Sin(angle), radius * (float)System.Math.Cos(angle) * speed));
        }
        return new JsonObject { ["name"] = "run", ["curves"] = new JsonArray(
            new JsonObject { ["type"] = "Transform", ["property"] = "localPosition.x", ["keys"] = x },
            new JsonObject { ["type"] = "Transform", ["property"] = "localPosition.z", ["keys"] = z }) };
    }

    /// <summary>
    /// The race of two carts in a project: its logic with the clips of its carts, signs and finish-line counter,
    /// each cart's run round its lane (radius 10 and 12), a hull on a kinematic rigidbody riding it, four horses, a
    /// click box in front of the main (menu) camera that tells the logic it was clicked, the cart's camera; the
    /// finish line a trigger across both lanes at angle 0. Cart 0 starts slow (it speeds up as it goes).
    /// </summary>
    static JsonObject RaceProject(RunningProject project)
    {
        JsonObject[] csapas = Enumerable.Range(0, 4).Select(i => ClipJson("csapas" + i, 0.5f)).ToArray();
        JsonObject[] laps = { ClipJson("lap1", 1f), ClipJson("lap2", 1f), ClipJson("lap3", 1f) };
        JsonObject[] sign = { ClipJson("signStart", 4f), ClipJson("signWin", 1f), ClipJson("signLoose", 1f) };
        JsonObject kocsiStop = ClipJson("kocsiStop", 0f), kocsiStart = ClipJson("kocsiStart", 0f), loStop = ClipJson("loStop", 0f), loStart = ClipJson("loStart", 0f);
        JsonObject ostorStop = ClipJson("ostorStop", 0f), ostorStart = ClipJson("ostorStart", 0f);
        var carts = new JsonArray();
        var children = new List<JsonNode>();
        for (int i = 0; i < 2; i++)
        {
            // Cart paths are used both to build the objects and as references in the logic's cart
            // list.
            string cart = "race/cart" + i;
            // Registers the cart camera with the project. The camera starts disabled, as the next
            // line sets.
            project.Cameras.Add("race/cart camera " + i);
            children.Add(Obj("cart camera " + i, new JsonArray(At(i, 2f, -5f), new JsonObject { ["type"] = "Camera", ["enabled"] = false }, "kCameraOrbit")));
            // The pick box sits at z = 10 with x −2 or +2, so each cart has its own target in
            // front of the main camera.
            children.Add(Obj("cart" + i, new JsonArray("AudioSource"),
                Obj("track", new JsonArray(At(0f, -50f, 0f), AnimatedJson(Run(10f + 2f * i))), Obj("dust", new JsonArray("ParticleSystem")),
                    Obj("body", new JsonArray(Fields("Rigidbody", new JsonObject { ["isKinematic"] = true })), Obj("hull", new JsonArray("BoxCollider")))),
                Obj("horses", new JsonArray(AnimatedJson(loStop, loStart, ClipJson("vagta", 1f), ClipJson("stop", 1f))),
                    Enumerable.Range(0, 4).Select(h => (JsonNode)Obj("horse_mesh" + h, new JsonArray(Fields("SkinnedMeshRenderer", new JsonObject { ["sharedMaterials"] = new JsonArray("horse") })))).ToArray()),
                Obj("kocsi", new JsonArray(AnimatedJson(kocsiStop, kocsiStart))),
                Obj("ostor", new JsonArray(AnimatedJson(new[] { ostorStop, ostorStart }.Concat(csapas).ToArray()))),
                Obj("pick", new JsonArray(At(4f * i - 2f, 0f, 10f), "MeshRenderer", "BoxCollider",
                    Fields("ColliderClickHandler", new JsonObject { ["onClickEvents"] = new JsonArray(new JsonObject { ["gameObject"] = "race/logicRace", ["functionName"] = "DoClick", ["gameObjectParameters"] = new JsonArray(cart + "/pick") }) })))));
            // Cart 0's desired speed is 0.2 against cart 1's 1, so the picked cart 1 should lead.
            carts.Add(new JsonObject
            {
                ["animation"] = cart + "/track", ["animKocsi"] = cart + "/kocsi", ["animLo"] = cart + "/horses", ["animOstor"] = cart + "/ostor",
                ["sound"] = cart, ["menuClickObject"] = cart + "/pick", ["camera"] = "race/cart camera " + i, ["desiredSpeed"] = i == 0 ? 0.2f : 1f,
            });
        }
        children.Add(Obj("logicRace", new JsonArray(Fields("RaceLogicCircusMaximus", new JsonObject
        {
            ["menuCamera"] = "Main Camera", ["infoWindow"] = "race/raceInfoWindow", ["animDelfin"] = "race/delfin", ["animDelfinClips"] = new JsonArray(laps.Select(c => c.DeepClone()).ToArray()),
            ["kocsiStop"] = kocsiStop.DeepClone(), ["kocsiStart"] = kocsiStart.DeepClone(), ["loStop"] = loStop.DeepClone(), ["loStart"] = loStart.DeepClone(),
            ["animOstorStop"] = ostorStop.DeepClone(), ["animOstorStart"] = ostorStart.DeepClone(), ["animOstorCsapas"] = new JsonArray(csapas.Select(c => c.DeepClone()).ToArray()),
            ["animatedSign"] = "race/sign", ["animatedSignStart"] = sign[0].DeepClone(), ["animatedSignWin"] = sign[1].DeepClone(), ["animatedSignLoose"] = sign[2].DeepClone(),
            ["animatedSignWinSounds"] = new JsonArray("race/cheer"), ["animatedSignLooseSounds"] = new JsonArray("race/boo"), ["ostorSound"] = "race/whip",
            ["horseCollider"] = "race/horse collider", ["carts"] = carts,
        }))));
        children.Add(Obj("raceInfoWindow", new JsonArray("RaceInfoWindowCircusMaximus")));
        children.Add(Obj("delfin", new JsonArray(AnimatedJson(laps))));
        children.Add(Obj("sign", null, Obj("board", new JsonArray(AnimatedJson(sign)))));
        foreach (string sound in new[] { "cheer", "boo", "whip" }) children.Add(Obj(sound, new JsonArray("AudioSource")));
        children.Add(Obj("horse collider", new JsonArray(At(0f, -100f, 0f)), Obj("hit", new JsonArray("BoxCollider"))));
        // The trigger is centred at x = 11, 50 units below the origin like the tracks, and is 6
        // wide. It spans x 8 to 14 and so covers both lanes, at radius 10 and 12, at angle 0.
        children.Add(Obj("finish", new JsonArray(At(11f, -50f, 0f),
            Fields("BoxCollider", new JsonObject { ["isTrigger"] = true, ["size"] = V(6f, 2f, 1f) }), "RaceEndLineTriggerCircusMaximus")));
        return RunningProject.Game("race", new JsonArray("race/logicRace"), children.ToArray());
    }

    [Fact]
    public void ProjectsCartPickedByClickRunsItsClipRoundTheTrackAndTheFinishLineCountsItsLapsToAWin()
    {
        var project = new RunningProject();
        project.objects.Add(RaceProject(project));
        project.Start();
        race = Object.FindObjectOfType<RaceLogicCircusMaximus>();
        // Waits up to 60 frames for the race's info window before clicking.
        Assert.True(FramesUntil(() => race.infoWindow.enabled, 60));

        Camera menu = race.menuCamera;
        // Projects cart 1's pick box to screen space and clicks there, through the
        // ColliderClickHandler that sends DoClick.
        ClickAt(menu.WorldToScreenPoint(race.carts[1].menuClickObject.transform.position));
        Assert.Equal(1, race.playerIndex);
        Transform cart = race.carts[1].animation.transform;
        Assert.True(FramesUntil(() => race.endLineReach == 1, 900));
        // At the first finish line, cart 1 is on its own lane: 10 + 2 × 1 = 12 from the track
        // centre, to one decimal.
        Assert.Equal(12f, new Vector2(cart.localPosition.x, cart.localPosition.z).magnitude, 1);
        Assert.True(FramesUntil(() => race.animateWin || race.animateLoose, 900));

        // Three finish-line passes end the race. The picked cart, faster than cart 0, wins.
        Assert.Equal(3, race.endLineReach);
        Assert.True(race.animateWin);
        Assert.Same(race.animatedSignWin, race.animatedSign.GetComponentInChildren<Animation>().clip);
    }

    [Fact]
    public void PickedCartStartsAfterTheCountdownAndWinsWhenFurthestAtTheLastFinishLine()
    {
        Scene();
        // −1 means no cart has been picked yet.
        Assert.Equal(-1, race.playerIndex);
        Assert.Equal(4, race.carts[1].horses.Length);
        Assert.All(race.carts[1].horses, h => Assert.NotNull(h.GetComponentInChildren<Collider>()));

        StartRace();
        Assert.True(race.carts.All(c => c.animation.isPlaying));
        Animation sign = race.animatedSign.GetComponentInChildren<Animation>();
        Assert.Same(race.animatedSignStart, sign.clip);

        // Cart 0 is not the picked cart, so its crossing leaves the count at 0.
        finish.OnTriggerEnter(bodies[0].GetComponent<Collider>());
        Assert.Equal(0, race.endLineReach);
        finish.OnTriggerEnter(bodies[1].GetComponent<Collider>());
        // Two crossings by cart 1 count 2, and the lap display moves to its second clip (index 1).
        finish.OnTriggerEnter(bodies[1].GetComponent<Collider>());
        Assert.Equal(2, race.endLineReach);
        Assert.Same(race.animDelfinClips[1], race.animDelfin.clip);
        // Run times set just before the third crossing: the picked cart at 12 s is further along
        // than cart 0 at 10 s, so it wins.
        race.carts[0].animation["run"].time = 10f;
        race.carts[1].animation["run"].time = 12f;
        finish.OnTriggerEnter(bodies[1].GetComponent<Collider>());

        Assert.True(race.animateWin);
        Assert.False(race.animateLoose);
        Assert.Same(race.animatedSignWin, sign.clip);
    }

    [Fact]
    public void CartBehindAtTheLastFinishLineLoses()
    {
        Scene();
        StartRace();
        // Reversed times, so the picked cart is behind at the third crossing and loses.
        race.carts[0].animation["run"].time = 12f;
        race.carts[1].animation["run"].time = 10f;

        for (int i = 0; i < 3; i++) finish.OnTriggerEnter(bodies[1].GetComponent<Collider>());

        Assert.True(race.animateLoose);
        Assert.Same(race.animatedSignLoose, race.animatedSign.GetComponentInChildren<Animation>().clip);
    }

    [Fact]
    public void ClickOnTheFlashingHorseWhipsItAndBoostsTheCart()
    {
        Scene();
        StartRace();
        // Only horse 1 is due for attention now; the others are never due.
        race.horseAttentionTimes = new[] { float.PositiveInfinity, Time.time, float.PositiveInfinity, float.PositiveInfinity };
        race.gameSuccessRate = 0f;
        Frames(2);
        Assert.True(race.horseAttentionNeeded[1]);
        GameObject horse = race.carts[1].horses[1];
        Assert.NotEqual(Color.white, horse.GetComponent<Renderer>().material.color);

        // Clicking a horse that needs no attention leaves horse 1 waiting.
        race.DoClick(race.carts[1].horses[0].GetComponentInChildren<Collider>());
        Assert.True(race.horseAttentionNeeded[1]);
        // Whipping horse 1 plays the matching whip clip, csapas1, and the whip sound.
        race.DoClick(horse.GetComponentInChildren<Collider>());
        Assert.Same(race.animOstorCsapas[1], race.carts[1].animOstor.clip);
        Assert.True(race.ostorSound.isPlaying);
        Frames(50);

        // Starting from 0, the success rate rises by exactly one speedBoost, and the horse's
        // attention and colour are cleared.
        Assert.Equal(race.speedBoost, race.gameSuccessRate);
        Assert.False(race.horseAttentionNeeded[1]);
        Assert.Equal(Color.white, horse.GetComponent<Renderer>().material.color);
    }
}
