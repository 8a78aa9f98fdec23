/*
 * Saves a numbered screenshot on every fixed step.
 */
using UnityEngine;

public class ScreenshotRecorder : MonoBehaviour {

	public string prefix = "screenshot";
	int scrID = 1;
	public float timeScale = 1;

	void Start () {
		// The fixed step follows game time, so changing timeScale changes how many frames are
		// saved per real second.
		Time.timeScale = timeScale;
	}

	void FixedUpdate () {
		// D4 pads the counter, so the first file is "screenshot0001.png".
		ScreenCapture.CaptureScreenshot(prefix + scrID.ToString("D4") + ".png");
		scrID++;
	}
}
