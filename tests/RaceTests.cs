using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Chariot race (Circus Maximus): the race logic with two carts (their run along the track as an animation,
/// the cart, horse and whip animations, the horses), the start sign, the finish-line laps and the menu and
/// cart cameras, under a running service. A click on a cart in the menu picks it; after the camera flight
/// and the sign's three-second countdown the carts start; a click on a flashing horse whips it for a speed
/// boost; at the last finish line the cart furthest along wins.
/// </summary>
public class RaceTests : PlayerWorld
{
    RaceLogicCircusMaximus race;
    RaceEndLineTriggerCircusMaximus finish;
    GameObject[] bodies = new GameObject[2];

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static AnimationClip Clip(string name, float length)
    {
        var clip = new AnimationClip { name = name };
        if (length > 0f) clip.SetCurve("", typeof(Transform), "localPosition.x", AnimationCurve.Linear(0f, 0f, length, 1f));
        return clip;
    }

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
        race.animOstorCsapas = Enumerable.Range(0, 4).Select(i => Clip("csapas" + i, 0.5f)).ToArray();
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
            bodies[i] = Child(Child(track, "body"), "hull");
            bodies[i].AddComponent<BoxCollider>();
            GameObject horses = Child(cart, "horses");
            for (int h = 0; h < 4; h++)
            {
                SkinnedMeshRenderer horse = Child(horses, "horse_mesh" + h).AddComponent<SkinnedMeshRenderer>();
                horse.sharedMaterial = new Material((Shader)null) { color = Color.white };
            }
            GameObject click = Child(cart, "pick");
            click.AddComponent<MeshRenderer>();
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
        scene.cameraManager.cameras = cameras.ToArray();
        finish = Child(root, "finish").AddComponent<RaceEndLineTriggerCircusMaximus>();
        control.logics = new Logic[] { race };
        logic.SetActive(true);
        scene.Start();
        control.DoEnterLogic(0, true, false);
    }

    /// <summary>Picks cart 1 from the menu and runs frames until the race has started.</summary>
    void StartRace()
    {
        race.DoClick(race.carts[1].menuClickObject);
        Assert.Equal(1, race.playerIndex);
        Assert.True(race.startSignsAnimation);
        Assert.Same(race.carts[1].camera.transform, race.animatedSign.transform.parent);
        for (int i = 0; i < 600 && !race.carts.All(c => c.running); i++) Frames(1);
        Assert.True(race.carts.All(c => c.running));
    }

    [Fact]
    public void PickedCartStartsAfterTheCountdownAndWinsWhenFurthestAtTheLastFinishLine()
    {
        Scene();
        Assert.Equal(-1, race.playerIndex);
        Assert.Equal(4, race.carts[1].horses.Length);
        Assert.All(race.carts[1].horses, h => Assert.NotNull(h.GetComponentInChildren<Collider>()));

        StartRace();
        Assert.True(race.carts.All(c => c.animation.isPlaying));
        Animation sign = race.animatedSign.GetComponentInChildren<Animation>();
        Assert.Same(race.animatedSignStart, sign.clip);

        finish.OnTriggerEnter(bodies[0].GetComponent<Collider>());
        Assert.Equal(0, race.endLineReach);
        finish.OnTriggerEnter(bodies[1].GetComponent<Collider>());
        finish.OnTriggerEnter(bodies[1].GetComponent<Collider>());
        Assert.Equal(2, race.endLineReach);
        Assert.Same(race.animDelfinClips[1], race.animDelfin.clip);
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
        race.horseAttentionTimes = new[] { float.PositiveInfinity, Time.time, float.PositiveInfinity, float.PositiveInfinity };
        race.gameSuccessRate = 0f;
        Frames(2);
        Assert.True(race.horseAttentionNeeded[1]);
        GameObject horse = race.carts[1].horses[1];
        Assert.NotEqual(Color.white, horse.GetComponent<Renderer>().material.color);

        race.DoClick(race.carts[1].horses[0].GetComponentInChildren<Collider>());
        Assert.True(race.horseAttentionNeeded[1]);
        race.DoClick(horse.GetComponentInChildren<Collider>());
        Assert.Same(race.animOstorCsapas[1], race.carts[1].animOstor.clip);
        Assert.True(race.ostorSound.isPlaying);
        Frames(50);

        Assert.Equal(race.speedBoost, race.gameSuccessRate);
        Assert.False(race.horseAttentionNeeded[1]);
        Assert.Equal(Color.white, horse.GetComponent<Renderer>().material.color);
    }
}
