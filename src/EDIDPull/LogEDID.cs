/*
 * On wake-up, logs each screen from EDIDUtil.GetEDID as width, height and diagonal in inches with
 * its manufacturer ID; the public fields keep the last screen's values.
 */
using UnityEngine;

namespace EDIDPull
{
    public class LogEDID : MonoBehaviour
    {
        [HideInInspector]
        public string additionalProperties;

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        void Awake()
        {
            foreach (ScreenInformation si in EDIDPull.EDIDUtil.GetEDID())
            {
                // Centimetres to inches, e.g. 50.8 cm gives 20.
                h = float.Parse(si.HorizontalScreenSizeCM) / 2.54f;
                v = float.Parse(si.VerticalScreenSizeCM) / 2.54f;
                d = Mathf.Sqrt(h * h + v * v);
                i = si.ManufacturerID;

                Debug.Log(i + ": " + h + " x " + v + " (" + d + ")");
            }
        }
        public float h;
        public float v;
        public float d;
        public string i;
    }
}
