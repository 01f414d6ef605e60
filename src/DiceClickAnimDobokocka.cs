/*
 * Drives a click-to-roll die. A click that hits any collider while kamera is active advances to
 * the next material set, shows one randomly chosen result face object, switches to kameraAnim and
 * starts PlayAnim. PlayAnim plays the die animation, waits waitTime seconds and then fades back to
 * kamera. The new materials are applied only when kameraAnim reports a fade-out. A control button
 * click resets the material set and cancels any pending return.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class DiceClickAnimDobokocka : MonoBehaviour
{
    [HideInInspector] public string additionalProperties;

    public kCameraControl kamera, kameraAnim;
    public GameObject dobokocka;
    public Animation kockaAnim;
    public DiceMaterials[] materials;

    public kCustomWindow windowFeladat;
    public string buttonName;
    public GameObject[] dobasok = new GameObject[6];
    private bool mouseDown;
    private bool wait;
    public float waitTime=3;
    private int diceIndex;
    private Ray ray;

    public virtual void Start()
    {
        // Begins with material set 0, so materials needs at least one entry.
        Reset(0);
    }

    public virtual void Reset(int id)
    {
        diceIndex = id;
        ChangeMaterials(diceIndex);
    }

    public virtual IEnumerator PlayAnim(int id)
    {
        k.control.SetRotatingVisible(false);
        k.animations.Rewind(kockaAnim.gameObject.name);
        k.animations.Play(kockaAnim.gameObject.name);

        // wait marks a roll in progress; OnControlButtonClick clears it so the delayed switch back
        // is skipped.
        wait = true;

        yield return new WaitForSeconds(waitTime);

        if(wait)
        {
            k.cameraManager.Switch(k.cameraManager.GetCameraIndex(kamera), FadingMethod.Texture);
            k.control.SetRotatingVisible(true);
            diceIndex = id;
        }

        yield break;
    }

    public virtual void ChooseRandomDice()
    {
        int i = 0;
        // Integer Random.Range excludes the upper bound, so this gives 0 to 5, one value for each
        // of the six result objects.
        int randomDice = Random.Range(0, 6);
        for (; i < dobasok.Length; i++)
        {
            if (i == randomDice)
            {
                dobasok[i].GetComponent<Renderer>().enabled = true;
            }
            else
            {
                dobasok[i].GetComponent<Renderer>().enabled = false;
            }
        }
    }

    public virtual void ChangeMaterials(int id)
    {
        int i = 0;
        // Requires materials[id] to exist; Reset(2) needs at least three sets.
        dobokocka.GetComponent<Renderer>().materials = materials[id].diceMaterials;
        for (; i < dobasok.Length; i++)
        {
            dobasok[i].GetComponent<Renderer>().materials = materials[id].diceMaterials;
        }
    }

    public virtual void Update()
    {
        if (k.cameraManager.GetCurrentCamera() == kamera)
        {
            // mouseDown makes each press trigger once, because it is cleared only after Fire1 is
            // released.
            if (Input.GetButton("Fire1") && !mouseDown)
            {
                mouseDown = true;
                ray = k.cameraManager.GetCurrentCamera().GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
                // Any collider within 100 units counts as a hit on the die.
                if (Physics.Raycast(ray, 100))
                {
                    // Cycles through the material sets, for example index 2 with 3 sets becomes 0.
                    diceIndex = (diceIndex + 1) % materials.Length;
                    ChooseRandomDice();

                    k.cameraManager.Switch(k.cameraManager.GetCameraIndex(kameraAnim));
                    StartCoroutine("PlayAnim", diceIndex);
                }
            }
            if (!Input.GetButton("Fire1"))
            {
                mouseDown = false;
            }
        }
    }

    public virtual void OnCameraFadedOut(object[] _params)
    {
        // Materials are swapped at the fade-out of the animation camera, so the change happens off
        // screen.
        if ((_params[0] as kCameraControl) == kameraAnim)
        {
            ChangeMaterials(diceIndex);
        }
    }

    public virtual void OnControlButtonClick(object[] _params)
    {
        if ((_params[0] as ControlButtonStruct).id == buttonName)
        {
            // The button named buttonName selects set 0, and any other button selects set 2.
            Reset(0);
        }
        else
        {
            Reset(2);
        }
        // Clearing wait and stopping coroutines cancels a roll that is waiting to switch back.
        wait = false;
        StopAllCoroutines();
    }

}
