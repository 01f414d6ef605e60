/*
 * Loads each bundle path from a downloaded list in turn through RenderPlayer and posts to Slack
 * whether it came alive. Once the list is loaded, Update starts a load whenever readyToLoadBundle
 * is set. A bundle is reported dead if runningTime seconds pass before OnReady reports it alive.
 * Both paths go through CleanUp, which advances currentBundle and stops after the last entry.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class AutoSceneSwitchOpenSceneTest : MonoBehaviour
{
	public float runningTime = 2f;
	public string sceneListURL;
	private float tempTime;
	private bool readyToLoadBundle = true;
	private string[] bundles;
	private int currentBundle = 0;
	private bool stopSceneSwitch = false;
	private bool isSceneListLoaded;
	/// <summary>
	/// Number of results collected into one Slack message before it is posted.
	/// </summary>
	private int mergeLimit = 10;
	private int mergeCount = 0;
	private string textData = "";

	public virtual void Awake(){
		StartCoroutine( LoadSceneList() );
	}

	public virtual IEnumerator LoadSceneList() {

		string url = sceneListURL;
		// Start a download of the given URL
		Debug.Log ("downloading from : " + sceneListURL );
		WWW www = new WWW( url );

		// Wait for download to complete
		yield return www;

		// Empty entries, such as one left by a trailing newline, are dropped.
		bundles = www.text.Split(new char[] { "\n"[0] }, System.StringSplitOptions.RemoveEmptyEntries);
		currentBundle = 0;
		tempTime = Time.time;
		isSceneListLoaded = true;
	}

	public virtual void Update () {
		if (!stopSceneSwitch && isSceneListLoaded) {
			if (readyToLoadBundle) {
				RenderPlayer.renderPlayer.ClearRunningScene();
				StartCoroutine(LoadNewScene());
			}
			if(Time.time > tempTime + runningTime) {
				StartCoroutine(ReportToSlack(bundles[currentBundle], false));
				CleanUp();
			}
		}
	}

	public virtual IEnumerator LoadNewScene() {
		tempTime = Time.time;
		readyToLoadBundle = false;

		yield return Resources.UnloadUnusedAssets();

		// Each list line is trimmed and loses its first character, then is appended to the bundle
		// path and wrapped in a JSON object under bundleUrl.
		StartCoroutine(RenderPlayer.renderPlayer.LoadBundleFromTelriLia("{\"bundleUrl\":\"" + RenderPlayer.renderPlayer.GetBundlePath() + "/" + bundles[currentBundle].Trim().Substring(1) + "\"}"));
	}

	public virtual void CleanUp() {
		tempTime = Time.time;
		readyToLoadBundle = true;

		currentBundle++;

		if (currentBundle > bundles.Length - 1) {
			stopSceneSwitch = true;
			// With mergeLimit at 0, ReportToSlack adds no line and mergeCount >= 0 holds, so
			// whatever text is still collected gets posted.
			mergeLimit = 0;
			StartCoroutine(ReportToSlack("", false));
		}
	}

	public virtual void OnReady () {
		StartCoroutine(ReportToSlack(bundles[currentBundle], true));
		CleanUp();
	}

	public virtual IEnumerator SaveScreenshot(){

		yield return new WaitForSeconds(2);

		// The file name is the entry without its first character, with slashes turned into
		// underscores: "/a/b" becomes "a_b".
		ScreenCapture.CaptureScreenshot( bundles[currentBundle].Substring(1).Replace("/","_") );
	}

	public virtual IEnumerator ReportToSlack(string b, bool r) {

		string url = "https://slack.com/api/chat.postMessage";

		WWWForm d = new WWWForm();
		d.AddField("token", "SLACK_BOT_TOKEN_PLACEHOLDER");
		d.AddField("channel", "autotests");
		d.AddField("as_user", "true");

		if(mergeLimit > 0) {
			if (r) {
				textData += "Good news! Scene at path: " + b + " is Alive! (platform: " + Application.platform + ")\n";
			}
			else {
				textData += "!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!\nBAD NEWS! Scene at path: " + b + " is Dead! (platform: " + Application.platform + ")\n!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!\n";
			}
			mergeCount++;
		}

		// With the limit of 10, the tenth result posts all ten lines at once, then the buffer and
		// count reset.
		if (mergeCount >= mergeLimit) {
			d.AddField("text", textData);
			mergeCount = 0;
			textData = "";

			WWW w = new WWW(url, d);
			yield return w;
		}
	}

}
