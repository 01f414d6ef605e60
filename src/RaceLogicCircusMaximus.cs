/*
 * Runs a race between the carts in carts. Entering or continuing the logic shows a cart-choice
 * screen on menuCamera. A click on a cart's menuClickObject makes it the player cart and arms the
 * start sign, and Update then starts every cart after a small random delay. Each frame Update
 * moves each running cart's path animation speed from its desiredSpeed toward its endSpeed, and
 * for the player cart adds gameSuccessRateAprox; that bonus drains while a horse is flagged in
 * horseAttentionNeeded and returns after the player clicks the flagged horse. Awake must run
 * first, because it builds each cart's horses and horseColors arrays that the click and tint code
 * index. The public flags startRace, stopRace, playerSelect and debugEnd are only polled in
 * Update, so setting them from outside acts on the next Update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

[Serializable]
public class RaceLogicCircusMaximus : Logic
{
    /// <summary>
    /// Upper bound for gameSuccessRate, and the value it is reset to at race start and after a
    /// flagged horse is clicked; Update clamps gameSuccessRate between -0.25 and this.
    /// </summary>
    public float speedBoost = 0.05f;

    /// <summary>
    /// Target value for the player's speed bonus; it is pulled toward -1 while any player horse is
    /// flagged and the cart is running.
    /// </summary>
    public float gameSuccessRate = 1f;

    /// <summary>
    /// Smoothed copy of gameSuccessRate, eased at 2.5 times deltaTime per frame; this, not the
    /// target, is added to the player cart's speed and widens its camera by 30 degrees per unit.
    /// </summary>
    public float gameSuccessRateAprox = 1f;

    /// <summary>
    /// Lerp factor toward -1 while a horse is flagged; at 0.5 and 60 frames per second each frame
    /// closes about 0.8 percent of the gap.
    /// </summary>
    public float gameSuccesRateDropSpeed = 0.5f;

    /// <summary>
    /// Index into carts of the player's cart, or -1 when none is chosen; every per-player block
    /// checks it against carts.Length first.
    /// </summary>
    public int playerIndex = -1;

    /// <summary>
    /// One flag per horse of the player cart, resized at race start; a true entry tints that horse
    /// and drains gameSuccessRate.
    /// </summary>
    public bool[] horseAttentionNeeded = new bool[0];

    /// <summary>
    /// Time.time at which each horse becomes flagged; PositiveInfinity means never, and each
    /// scheduling pass leaves at most one finite entry.
    /// </summary>
    public float[] horseAttentionTimes = new float[0];

    /// <summary>
    /// Lower and upper bounds, in seconds, of the random delay before the next horse is flagged.
    /// </summary>
    public float horseAttentionIntervalMin = 4f;

    public float horseAttentionIntervalMax = 10f;

    /// <summary>
    /// Seconds added to Time.time to give raceStartTime when a cart is picked.
    /// </summary>
    public float raceCountDownTime = 3f;

    public float[] difficultyBoostSpeeds;

    public bool[] difficulty;

    public CartRaceData[] carts = new CartRaceData[0];

    public float raceStartTime;

    public float randomStableSoundIntervalMin = 2f;

    public float randomStableSoundIntervalMax = 6f;

    public int randomStableSoundIndex;

    /// <summary>
    /// Time.time after which a standing cart may play its standingSound; it is shared by all carts.
    /// </summary>
    public float randomStableSoundTime;

    public AnimationClip animOstorStop;

    public AnimationClip animOstorStart;

    public AnimationClip[] animOstorCsapas;

    public GameObject animatedSign;

    public AnimationClip animatedSignStart;

    public AnimationClip animatedSignWin;

    public AnimationClip animatedSignLoose;

    public AudioSource[] animatedSignWinSounds;

    public AudioSource[] animatedSignLooseSounds;

    public Light animatedSignLight;

    /// <summary>
    /// Set when a cart is chosen; Update then plays the start sign once the camera stops flying
    /// and, after 3 seconds of sign time, sets startRace.
    /// </summary>
    public bool startSignsAnimation;

    public bool animateWin;

    public bool animateLoose;

    /// <summary>
    /// When set, the next Update passes the player cart's Rigidbody collider to EndLineEnter as a
    /// finish-line crossing, then clears it.
    /// </summary>
    public bool debugEnd;

    public bool sounds;

    public AudioSource ostorSound;

    /// <summary>
    /// Set by a click on a flagged horse; Update restores gameSuccessRate and clears all horse
    /// flags once ostorSound has stopped or played past 0.7 seconds.
    /// </summary>
    private bool ostorozas;

    public AnimationClip kocsiStart;

    public AnimationClip kocsiStop;

    public AnimationClip loStart;

    public AnimationClip loStop;

    public bool startRace;

    public bool stopRace;

    public bool playerSelect;

    public Animation animDelfin;

    public AnimationClip[] animDelfinClips;

    public GameObject endLine;

    /// <summary>
    /// Player finish-line crossings since race start; with four animDelfinClips, crossings 0 to 2
    /// play clips 0 to 2 backwards, and crossing 3 or later decides the result.
    /// </summary>
    public int endLineReach;

    public Camera menuCamera;

    public RaceInfoWindowCircusMaximus infoWindow;

    /// <summary>
    /// Cap on each running cart's sound volume, which otherwise follows its path animation speed.
    /// </summary>
    public float maxVolume = 1f;

    public GameObject horseCollider;

    private Animation thisSignAnim;

    /// <summary>
    /// Read from carts[0].camera in Awake; the base for the player camera's field of view.
    /// </summary>
    private float defaultPlayerFOV = 50f;

    private float currentPlayerFOV = 50f;

    /// <summary>
    /// Entering and continuing both lead to PlayerSelect, and exiting resets the race.
    /// </summary>
    public override void DoEnterLogic(bool needReset)
    {
        base.DoEnterLogic(needReset);
        PlayerSelect();
    }

    public override void DoExitLogic(bool needReset)
    {
        base.DoExitLogic(needReset);
        ResetRace();
    }

    public override void DoContinueLogic()
    {
        base.DoContinueLogic();
        PlayerSelect();
    }

    public override void DoGetCurrentQuestion()
    {
        base.DoGetCurrentQuestion();
    }

    public override void DoStartCurrentQuestion()
    {
        base.DoStartCurrentQuestion();
    }

    public override void Start()
    {
        base.Start();
    }

    public override void ResetLogic()
    {
        base.ResetLogic();
    }

    public override void ResetData()
    {
        base.ResetData();
    }

    public override void ResetWindows()
    {
        base.ResetWindows();
    }

    /// <summary>
    /// Cancels pending coroutines such as delayed cart starts and sounds, clears the player choice,
    /// resets carts and signs, and switches to menuCamera unless it is already current, then shows
    /// infoWindow.
    /// </summary>
    public virtual void PlayerSelect()
    {
        StopAllCoroutines();
        playerIndex = -1;
        ResetRace();
        ResetSigns();
        if (k.cameraManager.GetCurrentCamera().GetComponent<Camera>() != menuCamera)
        {
            k.cameraManager.Switch(menuCamera.gameObject.name);
        }
        infoWindow.Show();
    }

    public virtual void SetRaceVolume(float to)
    {
        maxVolume = to;
    }

    /// <summary>
    /// Takes the clicked GameObject from the first parameter and forwards its Collider; a missing
    /// object or one without a Collider is ignored.
    /// </summary>
    public virtual void DoClick(object[] _params)
    {
        GameObject clickedObject = _params[0] as GameObject;
        if ((bool)clickedObject && (bool)clickedObject.GetComponent<Collider>())
        {
            DoClick(clickedObject.GetComponent<Collider>());
        }
    }

    /// <summary>
    /// While menuCamera is current, a collider matching a cart's menuClickObject makes that cart
    /// the player's and moves the camera to it. After that, with a valid player, a click on a
    /// flagged horse of the player cart schedules the next flagged horse and switches animOstor to
    /// the matching clip.
    /// </summary>
    public virtual void DoClick(Collider collider)
    {
        int index = 0;
        int horseIndex = 0;
        if (k.cameraManager.GetCurrentCamera().GetComponent<Camera>() == menuCamera)
        {
            index = 0;
            for (; index < carts.Length; index++)
            {
                if (carts[index].menuClickObject == collider)
                {
                    playerIndex = index;
                    ((kCameraOrbit)carts[index].camera.GetComponent<kCameraControl>()).animatedTarget = false;
                    k.cameraManager.Match(carts[index].camera.name, true);
                    raceStartTime = Time.time + raceCountDownTime;
                    startSignsAnimation = true;
                    infoWindow.Hide();
                    // The sign is parented to the chosen cart's camera and left on its start clip
                    // at time 0 with speed 0, so it stays still until Update releases it.
                    animatedSign.transform.parent = carts[playerIndex].camera.transform;
                    animatedSign.transform.localPosition = new Vector3(0f, 0f, 0f);
                    animatedSign.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
                    Animation componentInChildren = animatedSign.GetComponentInChildren<Animation>();
                    componentInChildren.clip = animatedSignStart;
                    componentInChildren.Play();
                    componentInChildren[componentInChildren.clip.name].time = 0f;
                    componentInChildren[componentInChildren.clip.name].speed = 0f;
                    startRace = false;
                }
            }
        }
        if (playerIndex <= -1 || playerIndex >= carts.Length)
        {
            return;
        }
        index = 0;
        for (; index < horseAttentionNeeded.Length; index++)
        {
            // Matches when the clicked collider's grandparent transform is this horse's mesh
            // object, under which Awake attached the horseCollider copies.
            if (collider.transform.parent.parent == carts[playerIndex].horses[index].transform && horseAttentionNeeded[index])
            {
                // Integer Random.Range excludes its upper bound, so this picks 0 to 3; every other
                // horse gets PositiveInfinity.
                int nextFlashingHorse = UnityEngine.Random.Range(0, 4);
                horseIndex = 0;
                while (horseIndex < horseAttentionNeeded.Length)
                {
                    if (horseIndex == nextFlashingHorse)
                    {
                        horseAttentionTimes[horseIndex] = Time.time + UnityEngine.Random.Range(horseAttentionIntervalMin, horseAttentionIntervalMax);
                    }
                    else
                    {
                        horseAttentionTimes[horseIndex] = float.PositiveInfinity;
                    }
                    horseIndex++;
                }
                // Only a change of clip restarts the clip and plays ostorSound, so another click
                // while the same clip is set replays neither.
                if (carts[playerIndex].animOstor.clip != animOstorCsapas[index])
                {
                    ostorSound.Play();
                    carts[playerIndex].animOstor.clip = animOstorCsapas[index];
                    carts[playerIndex].animOstor.Play();
                }
                // The bonus itself comes back later in Update, once ostorSound has progressed.
                ostorozas = true;
            }
        }
    }

    /// <summary>
    /// Clears every ParticleSystem under the scene object verseny_pivot; does nothing if that
    /// object is not found.
    /// </summary>
    public virtual void ResetParticles()
    {
        GameObject racePivot = GameObject.Find("verseny_pivot");
        if (!racePivot)
        {
            return;
        }
        Component[] componentsInChildren = racePivot.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < componentsInChildren.Length; i++)
        {
            ((ParticleSystem)componentsInChildren[i]).Clear();
        }
    }

    /// <summary>
    /// Puts carts back at the start: stops them, snaps their clips to the stop state with zero
    /// fade, rewinds and freezes each path animation at time 0, and restores the horse colours
    /// saved in Awake.
    /// </summary>
    public virtual void ResetRace()
    {
        startRace = false;
        ResetParticles();
        raceStartTime = 0f;
        animDelfin.clip = animDelfinClips[0];
        // Time set to the clip length with speed 0 holds animDelfin on the last frame of its first
        // clip.
        animDelfin[animDelfin.clip.name].time = animDelfin[animDelfin.clip.name].length;
        animDelfin[animDelfin.clip.name].speed = 0f;
        animDelfin.Play();
        for (int i = 0; i < carts.Length; i++)
        {
            StopCart(carts[i]);
            carts[i].animKocsi.CrossFade(kocsiStop.name, 0f);
            carts[i].animLo.CrossFade(loStop.name, 0f);
            carts[i].animOstor.CrossFade(animOstorStop.name, 0f);
            carts[i].animation[carts[i].animation.clip.name].time = 0f;
            carts[i].animation[carts[i].animation.clip.name].speed = 0f;
            for (int j = 0; j < carts[i].horses.Length; j++)
            {
                carts[i].horses[j].GetComponent<Renderer>().material.color = carts[i].horseColors[j];
            }
        }
        infoWindow.Hide();
    }

    /// <summary>
    /// Sample applies time 0 at once, so the sign shows its first pose even while nothing is
    /// playing.
    /// </summary>
    public virtual void ResetSigns()
    {
        startSignsAnimation = false;
        animateWin = false;
        animateLoose = false;
        Animation componentInChildren = animatedSign.GetComponentInChildren<Animation>();
        componentInChildren[componentInChildren.clip.name].time = 0f;
        componentInChildren.Sample();
    }

    /// <summary>
    /// Rebuilds each cart's horses and horseColors from scratch, so a cart with no child whose name
    /// contains horse_mesh ends up with empty arrays.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        // Three difficulty slots with only the middle one set.
        difficulty = new bool[3];
        difficulty[1] = true;
        endLineReach = 0;
        animDelfin.clip = animDelfinClips[0];
        animDelfin[animDelfin.clip.name].time = animDelfin[animDelfin.clip.name].length;
        animDelfin[animDelfin.clip.name].speed = 0f;
        animDelfin.Play();
        // Reads carts[0], so carts must not be empty here.
        defaultPlayerFOV = carts[0].camera.fieldOfView;
        for (int i = 0; i < carts.Length; i++)
        {
            carts[i].sound.Stop();
            ((Component)carts[i].menuClickObject).GetComponent<Renderer>().enabled = false;
            carts[i].animKocsi.clip = kocsiStop;
            carts[i].animLo.clip = loStop;
            carts[i].animOstor.clip = animOstorStop;
            carts[i].animOstor.Play();
            carts[i].animKocsi.Play();
            carts[i].animLo.Play();
            ((Component)carts[i].animation).GetComponentInChildren<ParticleSystem>().Stop();
            carts[i].animation[carts[i].animation.clip.name].speed = 0f;
            carts[i].sound.volume = 0f;
            // endSpeed mirrors desiredSpeed around 1: desiredSpeed 0.8 gives 1.2, so a cart that
            // starts slow finishes fast.
            carts[i].endSpeed = 1f + (1f - carts[i].desiredSpeed);
            carts[i].standing = true;
            playerIndex = -1;
            carts[i].horses = new GameObject[0];
            carts[i].horseColors = new Color[0];
            Component[] componentsInChildren = ((Component)carts[i].animLo).gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
            for (int j = 0; j < componentsInChildren.Length; j++)
            {
                SkinnedMeshRenderer skinnedMeshRenderer = (SkinnedMeshRenderer)(object)componentsInChildren[j];
                if (skinnedMeshRenderer.gameObject.name.IndexOf("horse_mesh") > -1)
                {
                    GameObject colliderObject = UnityEngine.Object.Instantiate(horseCollider);
                    colliderObject.transform.parent = ((Component)skinnedMeshRenderer).transform;
                    colliderObject.transform.localPosition = Vector3.zero;
                    colliderObject.transform.localRotation = Quaternion.identity;
                    // Concat then ToArray appends one element to each array, keeping horses and
                    // horseColors index-aligned; the saved colour is what later undoes the flag
                    // tint.
                    carts[i].horses = carts[i].horses.Concat(new GameObject[1] { ((Component)skinnedMeshRenderer).gameObject }).ToArray();
                    carts[i].horseColors = carts[i].horseColors.Concat(new Color[1] { ((Renderer)skinnedMeshRenderer).material.color }).ToArray();
                }
            }
        }
    }

    /// <summary>
    /// Full stop driven by the stopRace flag: clears the selection and flags, resets carts and
    /// signs, and cancels coroutines.
    /// </summary>
    public virtual void StopRace()
    {
        playerIndex = -1;
        startRace = false;
        playerSelect = false;
        ResetRace();
        ResetSigns();
        StopAllCoroutines();
    }

    /// <summary>
    /// Only sets startRace, which Update acts on once the camera is not flying; playerIndex is
    /// cleared, so this race has no player cart.
    /// </summary>
    public virtual void StartRace()
    {
        StopAllCoroutines();
        playerIndex = -1;
        startRace = true;
    }

    /// <summary>
    /// Clearing both flags hands the cart to Update's coast-down branch, which sets standing again
    /// once speed falls below 0.01.
    /// </summary>
    public virtual void StopCart(CartRaceData cart)
    {
        cart.standing = false;
        cart.running = false;
    }

    /// <summary>
    /// Starts the cart at once through the coroutine overload.
    /// </summary>
    public virtual void StartCart(CartRaceData cart)
    {
        StartCoroutine(StartCart(cart, 0f));
    }

    /// <summary>
    /// After wait seconds, plays the path animation and sound, fades the other clips into their
    /// start state over 0.6 seconds and marks the cart running; Update then sets its speed each
    /// frame. animLo must hold a state named vagta.
    /// </summary>
    public virtual IEnumerator StartCart(CartRaceData cart, float wait)
    {
        yield return new WaitForSeconds(wait);
        cart.animation.Play();
        if ((bool)cart.sound)
        {
            cart.sound.Play();
        }
        if ((bool)cart.standingSound)
        {
            cart.standingSound.Stop();
        }
        cart.animKocsi.CrossFade(kocsiStart.name, 0.6f);
        cart.animLo.CrossFade(loStart.name, 0.6f);
        cart.animOstor.CrossFade(animOstorStart.name, 0.6f);
        cart.animLo["vagta"].speed = 1f;
        ((Component)cart.animation).GetComponentInChildren<ParticleSystem>().Play();
        cart.running = true;
        cart.standing = false;
    }

    /// <summary>
    /// Acts only on a collider whose grandparent is the player cart's path animation object, so
    /// other carts' crossings don't count; a collider without a parent or grandparent ends the
    /// loop.
    /// </summary>
    public virtual void EndLineEnter(Collider collider)
    {
        for (int i = 0; i < carts.Length; i++)
        {
            if (!collider.transform.parent || !collider.transform.parent.parent)
            {
                break;
            }
            if (!(((Component)carts[i].animation).gameObject == ((Component)collider.transform.parent.parent).gameObject) || i != playerIndex)
            {
                continue;
            }
            if (endLineReach > -1)
            {
                if (endLineReach < animDelfinClips.Length - 1)
                {
                    animDelfin.clip = animDelfinClips[endLineReach];
                    animDelfin[animDelfin.clip.name].time = animDelfin[animDelfin.clip.name].length;
                    animDelfin[animDelfin.clip.name].speed = -1f;
                    animDelfin.Play();
                }
                else
                {
                    // The winner is the cart furthest along its path animation by time over
                    // length; on a tie the lower index wins, since only a strictly greater value
                    // replaces the lead.
                    float bestProgress = 0f;
                    int winnerIndex = 0;
                    for (int j = 0; j < carts.Length; j++)
                    {
                        if (carts[j].animation[carts[j].animation.clip.name].time / carts[j].animation[carts[j].animation.clip.name].length > bestProgress)
                        {
                            bestProgress = carts[j].animation[carts[j].animation.clip.name].time / carts[j].animation[carts[j].animation.clip.name].length;
                            winnerIndex = j;
                        }
                    }
                    if (winnerIndex == playerIndex)
                    {
                        animateWin = true;
                    }
                    else
                    {
                        animateLoose = true;
                    }
                    if (playerIndex > -1 && playerIndex < carts.Length && (animateWin || animateLoose))
                    {
                        Animation componentInChildren = animatedSign.GetComponentInChildren<Animation>();
                        // The sign may still be frozen at speed 0 from the start, so it is
                        // released before the result clip plays.
                        if (componentInChildren[componentInChildren.clip.name].speed == 0f)
                        {
                            componentInChildren[componentInChildren.clip.name].speed = 1f;
                        }
                        if (animateWin)
                        {
                            componentInChildren.clip = animatedSignWin;
                            // Each sound starts after its own random delay through PlaySound; a
                            // random index from 0 to Length - 1 picks it.
                            StartCoroutine(PlaySound(animatedSignWinSounds[Mathf.FloorToInt(UnityEngine.Random.Range(0, animatedSignWinSounds.Length))], UnityEngine.Random.Range(0f, 0.5f)));
                        }
                        else
                        {
                            componentInChildren.clip = animatedSignLoose;
                            StartCoroutine(PlaySound(animatedSignWinSounds[Mathf.FloorToInt(UnityEngine.Random.Range(0, animatedSignWinSounds.Length))], UnityEngine.Random.Range(0f, 0.25f)));
                            StartCoroutine(PlaySound(animatedSignLooseSounds[Mathf.FloorToInt(UnityEngine.Random.Range(0, animatedSignLooseSounds.Length))], UnityEngine.Random.Range(0f, 0.5f)));
                        }
                        componentInChildren.Play();
                        componentInChildren[componentInChildren.clip.name].time = 0f;
                    }
                }
            }
            endLineReach++;
        }
    }

    /// <summary>
    /// Plays sound after wait seconds; StopAllCoroutines in PlayerSelect, StopRace or StartRace
    /// cancels it if still waiting.
    /// </summary>
    public virtual IEnumerator PlaySound(AudioSource sound, float wait)
    {
        yield return new WaitForSeconds(wait);
        sound.Play();
    }

    public override void Update()
    {
        int horseIndex = 0;
        base.Update();
        if (playerSelect)
        {
            PlayerSelect();
            playerSelect = false;
        }
        int index = 0;
        if (ostorozas)
        {
            // Once ostorSound has stopped or passed 0.7 seconds, the bonus is restored and every
            // horse flag is cleared together.
            if (!ostorSound.isPlaying || (ostorSound.isPlaying && ostorSound.time > 0.7f))
            {
                gameSuccessRate = speedBoost;
                ostorozas = false;
                index = 0;
                while (index < horseAttentionNeeded.Length)
                {
                    horseAttentionNeeded[index] = false;
                    index++;
                }
            }
        }
        if (playerIndex > -1 && playerIndex < carts.Length)
        {
            // With a default of 50 degrees, a bonus of 0.05 targets 51.5 degrees and -0.25 targets
            // 42.5.
            currentPlayerFOV = defaultPlayerFOV + gameSuccessRateAprox * 30f;
            // Lerp by deltaTime moves the camera part of the way each frame instead of snapping.
            carts[playerIndex].camera.fieldOfView = Mathf.Lerp(carts[playerIndex].camera.fieldOfView, currentPlayerFOV, Time.deltaTime);
            // Whenever animOstor has stopped, it restarts with the start or stop clip that matches
            // whether the cart is running.
            if (!carts[playerIndex].animOstor.isPlaying)
            {
                if (carts[playerIndex].running)
                {
                    carts[playerIndex].animOstor.clip = animOstorStart;
                }
                else
                {
                    carts[playerIndex].animOstor.clip = animOstorStop;
                }
                carts[playerIndex].animOstor.Play();
            }
            if (debugEnd)
            {
                EndLineEnter(((Component)((Component)carts[playerIndex].animation).gameObject.GetComponentInChildren<Rigidbody>()).GetComponent<Collider>());
                debugEnd = false;
            }
            thisSignAnim = animatedSign.GetComponentInChildren<Animation>();
            // The sign waits while the camera is still flying to the cart, then is released from
            // speed 0 and replayed from time 0 if idle.
            if (startSignsAnimation && !k.cameraManager.GetCurrentCamera().IsFlying())
            {
                if (thisSignAnim[thisSignAnim.clip.name].speed == 0f)
                {
                    thisSignAnim[thisSignAnim.clip.name].speed = 1f;
                }
                if (!thisSignAnim.isPlaying)
                {
                    thisSignAnim.Play();
                    thisSignAnim[thisSignAnim.clip.name].time = 0f;
                }
            }
            // Three seconds into the sign clip, the race start is requested and the sign logic
            // stops.
            if (thisSignAnim[thisSignAnim.clip.name].time > 3f && startSignsAnimation)
            {
                startRace = true;
                startSignsAnimation = false;
            }
        }
        // Race start: resets carts, restores the bonus, sizes the horse flags to the player cart's
        // horse count, gives every cart a random endSpeedOffset used only by non-player carts, and
        // starts each cart after up to 0.5 seconds.
        if (startRace && !playerSelect && !k.cameraManager.GetCurrentCamera().IsFlying())
        {
            ResetRace();
            gameSuccessRate = speedBoost;
            endLineReach = 0;
            animDelfin.clip = animDelfinClips[0];
            animDelfin.Play();
            index = 0;
            while (index < carts.Length)
            {
                carts[index].desiredSpeedAprox = 0f;
                if (index == playerIndex)
                {
                    horseAttentionNeeded = new bool[carts[index].horses.Length];
                    horseAttentionTimes = new float[carts[index].horses.Length];
                }
                carts[index].endSpeedOffset = UnityEngine.Random.Range(-0.1f, 0.1f);
                (carts[index].camera.GetComponent<kCameraControl>() as kCameraOrbit).animatedTarget = true;
                carts[index].animation[carts[index].animation.clip.name].speed = 0f;
                carts[index].animLo["vagta"].speed = 0f;
                StartCoroutine(StartCart(carts[index], UnityEngine.Random.Range(0f, 0.5f)));
                index++;
            }
            int nextFlashingHorse = UnityEngine.Random.Range(0, 4);
            horseIndex = 0;
            while (horseIndex < horseAttentionNeeded.Length)
            {
                if (horseIndex == nextFlashingHorse)
                {
                    horseAttentionTimes[horseIndex] = Time.time + UnityEngine.Random.Range(horseAttentionIntervalMin, horseAttentionIntervalMax);
                }
                else
                {
                    horseAttentionTimes[horseIndex] = float.PositiveInfinity;
                }
                horseIndex++;
            }
            startRace = false;
        }
        if (stopRace)
        {
            StopRace();
            stopRace = false;
        }
        // Clamping keeps gameSuccessRate between -0.25 and speedBoost; the drain toward -1 below
        // can push it under -0.25 until the next frame's clamp.
        gameSuccessRateAprox = Mathf.Lerp(gameSuccessRateAprox, gameSuccessRate, Time.deltaTime * 2.5f);
        if (gameSuccessRate > speedBoost)
        {
            gameSuccessRate = speedBoost;
        }
        if (gameSuccessRate < -0.25f)
        {
            gameSuccessRate = -0.25f;
        }
        if (playerIndex > -1 && playerIndex < carts.Length)
        {
            bool anyHorseFlashing = false;
            index = 0;
            while (index < horseAttentionTimes.Length)
            {
                // A horse becomes flagged once its scheduled time has passed; a flag tints the
                // horse and drains the bonus only while the player cart is running.
                if (horseAttentionTimes[index] < Time.time)
                {
                    horseAttentionNeeded[index] = true;
                }
                if (horseAttentionNeeded[index] && carts[playerIndex].running)
                {
                    anyHorseFlashing = true;
                    // Multiplying the saved colour by (1.7, 0.8, 0.8) reddens it; the else branch
                    // puts back the saved colour each frame.
                    carts[playerIndex].horses[index].GetComponent<Renderer>().material.color = carts[playerIndex].horseColors[index] * new Color(1.7f, 0.8f, 0.8f);
                }
                else
                {
                    carts[playerIndex].horses[index].GetComponent<Renderer>().material.color = carts[playerIndex].horseColors[index];
                }
                index++;
            }
            if (anyHorseFlashing)
            {
                gameSuccessRate = Mathf.Lerp(gameSuccessRate, -1f, Time.deltaTime * gameSuccesRateDropSpeed);
            }
        }
        index = 0;
        while (index < carts.Length)
        {
            // A cart marked both running and standing gets a new start coroutine, and standing is
            // cleared so it starts only once.
            if (carts[index].running && carts[index].standing)
            {
                StartCart(carts[index]);
                carts[index].standing = false;
            }
            if (carts[index].running)
            {
                carts[index].desiredSpeedAprox = Mathf.Lerp(carts[index].desiredSpeedAprox, carts[index].desiredSpeed, Time.deltaTime * 2f);
                // Speed blends from the smoothed desiredSpeed toward endSpeed by carts[0]'s path
                // progress, then adds the player bonus. For desiredSpeedAprox 0.8, endSpeed 1.2
                // and carts[0] halfway, this gives 1.0, and the player with a 0.05 bonus runs at
                // 1.05.
                carts[index].animation[carts[index].animation.clip.name].speed = Mathf.Lerp(carts[index].desiredSpeedAprox, carts[index].endSpeed + ((index == playerIndex) ? 0f : carts[index].endSpeedOffset), carts[0].animation[carts[0].animation.clip.name].time / carts[0].animation[carts[0].animation.clip.name].length) + ((index == playerIndex) ? gameSuccessRateAprox : 0f);
                carts[index].animProgressPercent = Mathf.FloorToInt(carts[index].animation[carts[index].animation.clip.name].time / carts[index].animation[carts[index].animation.clip.name].length * 100f);
                // Volume follows speed but never goes above maxVolume.
                carts[index].sound.volume = Mathf.Min(maxVolume, carts[index].animation[carts[index].animation.clip.name].speed);
                carts[index].animLo["vagta"].speed = Mathf.Lerp(carts[index].animLo["vagta"].speed, carts[index].animation[carts[index].animation.clip.name].speed, Time.deltaTime);
            }
            else
            {
                // A stopped cart coasts down: from 0.3 up, speed eases toward 0 at rate 2.5 with
                // vagta at twice the speed, capped at 1; between 0.01 and 0.3 the stop clips fade
                // in, sound mutes and decay is faster; below 0.01 speed is zeroed and the cart is
                // marked standing.
                if (!carts[index].standing)
                {
                    ((Component)carts[index].animation).GetComponentInChildren<ParticleSystem>().Stop();
                    if (carts[index].animation[carts[index].animation.clip.name].speed < 0.3f && carts[index].animation[carts[index].animation.clip.name].speed > 0.01f)
                    {
                        carts[index].animKocsi.CrossFade(kocsiStop.name, 0.6f);
                        carts[index].animLo.CrossFade(loStop.name, 0.6f);
                        carts[index].animOstor.CrossFade(animOstorStop.name, 0.6f);
                        carts[index].animLo["stop"].speed = 1f;
                        carts[index].sound.volume = 0f;
                        carts[index].animation[carts[index].animation.clip.name].speed = Mathf.Lerp(carts[index].animation[carts[index].animation.clip.name].speed, 0f, Time.deltaTime * 5f);
                    }
                    else if (carts[index].animation[carts[index].animation.clip.name].speed < 0.01f)
                    {
                        carts[index].standing = true;
                        carts[index].animation[carts[index].animation.clip.name].speed = 0f;
                    }
                    else
                    {
                        carts[index].animation[carts[index].animation.clip.name].speed = Mathf.Lerp(carts[index].animation[carts[index].animation.clip.name].speed, 0f, Time.deltaTime * 2.5f);
                        carts[index].animLo["vagta"].speed = Mathf.Clamp(carts[index].animation[carts[index].animation.clip.name].speed * 2f, 0f, 1f);
                    }
                }
                else
                {
                    carts[index].sound.Stop();
                }
                if ((bool)carts[index].standingSound)
                {
                    if (carts[index].standingSound.isPlaying)
                    {
                        Debug.DrawLine(((Component)carts[index].standingSound).transform.position, ((Component)carts[index].standingSound).transform.position + Vector3.up, Color.red);
                        // Fades the standing sound after 3 seconds of play: at 3.5 seconds the
                        // volume is 0.5, reaching 0 at 4 seconds.
                        carts[index].standingSound.volume = 1f - Mathf.Max(0f, carts[index].standingSound.time - 3f);
                    }
                    // Up to carts.Length * 3 random picks look for a standing cart; if none is
                    // found the last pick stays and the standing check below skips playing. The
                    // shared timer lets at most one stable sound start per interval.
                    if (randomStableSoundTime < Time.time)
                    {
                        for (int i = 0; i < carts.Length * 3; i++)
                        {
                            randomStableSoundIndex = UnityEngine.Random.Range(0, carts.Length);
                            if (carts[randomStableSoundIndex].standing)
                            {
                                break;
                            }
                        }
                        if ((bool)carts[randomStableSoundIndex].standingSound && carts[randomStableSoundIndex].standing && !carts[randomStableSoundIndex].standingSound.isPlaying)
                        {
                            carts[randomStableSoundIndex].standingSound.Play();
                        }
                        randomStableSoundTime = Time.time + UnityEngine.Random.Range(randomStableSoundIntervalMin, randomStableSoundIntervalMax);
                    }
                }
            }
            // A cart within one second of its path clip's end is stopped, which hands it to the
            // coast-down branch on later frames.
            if (carts[index].animation[carts[index].animation.clip.name].time >= carts[index].animation[carts[index].animation.clip.name].length - 1f)
            {
                StopCart(carts[index]);
            }
            index++;
        }
    }
}
