/*
 * While scanning is enabled, checks the render camera's texture for QR codes every half second and
 * sends the first decoded text to targetObject as ScanQR. That send stops scanning until
 * ScanEnabledOn runs again. Enabling the component restarts scanning after one second.
 */
using UnityEngine;
using System.Collections;
using ZXing;
using ZXing.QrCode;

public class QRCodeReader : MonoBehaviour
{
	public GameObject targetObject;

	bool startShowMessage = false;
	bool isShowing = false;

	string textMessage;

    bool isScanEnabled = false;

    bool renderToCamera;
    public Camera thisCamera;
    public EasyAR.RenderCameraBehaviour renderCam;

	void Start()
    {
        if (thisCamera.targetTexture == null)
        {
            // Falls back to a render texture loaded from Resources when the camera has no target
            // texture.
            thisCamera.targetTexture = Resources.Load("render_texture") as RenderTexture;
        }
        renderCam = GetComponent<EasyAR.RenderCameraBehaviour>();
        InvokeRepeating("RecognizeQR",0.5f,0.5f);
	}
    public void ScanEnabledOn()
    {
        isScanEnabled = true;
        renderToCamera = true;
    }
    public void ScanEnabledOff()
    {
        isScanEnabled = false;
        renderToCamera = false;
    }
    public void OnEnable()
    {
        renderToCamera = true;
        StartCoroutine(RestartQRScan());
    }
    public IEnumerator RestartQRScan()
    {
        yield return new WaitForSeconds(1);
        ScanEnabledOn();
    }

    void Update()
    {
        // The camera is rendered manually each frame while scanning or rendering is requested.
        if (isScanEnabled || renderToCamera)
        {
            this.transform.GetComponent<Camera>().Render();
        }
    }
    void RecognizeQR()
    {
        if (isScanEnabled)
        {
            BarcodeReader reader = new BarcodeReader();
            reader.AutoRotate = false;
            reader.TryHarder = false;
            

            try
            {
                // Decodes raw pixels from renderCam.tex2d. Any exception, including from a missing
                // texture, is swallowed, so the repeating invoke keeps running.
                var result = reader.Decode(renderCam.tex2d.GetPixels32(), renderCam.tex2d.width, renderCam.tex2d.height);
                if (result != null)
                {
                    textMessage = result.Text;
                    // Without a targetObject, the text is stored and scanning continues.
                    if (targetObject != null)
                    {
                        isScanEnabled = false;
                        targetObject.SendMessage("ScanQR", textMessage);
                    }
                }
            }
            catch
            {
            }
        }
    }

	IEnumerator ShowMessage(){
		isShowing = true;
		yield return new WaitForSeconds(2);
		isShowing = false;
	}

	/// <summary>
	/// Once startShowMessage is set, textMessage is shown in a box for two seconds.
	/// </summary>
	void OnGUI(){
		if(startShowMessage){			
			if(isShowing == false){
				StartCoroutine(ShowMessage());
			}			
			startShowMessage = false;
		}
		if(isShowing == true){		
			GUI.Box(new Rect(10, Screen.height/2, Screen.width-20, 30), textMessage);
		}
	}
}
