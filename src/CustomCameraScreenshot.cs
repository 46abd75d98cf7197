/*
 * CaptureTexture only sets a flag. On the next LateUpdate, a logo copy is placed under canvas, cam
 * renders into a resWidth by resHeight texture, and the result is wrapped in a center-pivoted
 * sprite. That sprite is passed to DataPlaceholder and hasSavedPicture is set.
 */
using UnityEngine;

public class CustomCameraScreenshot : Singleton<CustomCameraScreenshot>
{

	public GameObject logo;
	public Transform canvas;
	public Camera cam;
	public int resWidth = 256;
	public int resHeight = 256;
	bool shouldCapture = false;

	public bool hasSavedPicture = false;

	public void CaptureTexture () {
		shouldCapture = true;
	}
	
	void LateUpdate () {
		if (shouldCapture) {
			GameObject tempLogo = Instantiate (logo, canvas);
			tempLogo.transform.localScale = new Vector3 (1, 1, 1);

			Texture2D screenshotTexture = InvokeTakeScreenshot ();
			Sprite screenshotSprite = Sprite.Create (screenshotTexture, new Rect (0.0f, 0.0f, screenshotTexture.width, screenshotTexture.height), new Vector2 (0.5f, 0.5f));

			DataPlaceholder.Instance.SetRenderedAirportLogo (screenshotSprite);

			hasSavedPicture = true;
			shouldCapture = false;
		}
	}

	Texture2D InvokeTakeScreenshot () {
		// The render texture has a 24-bit depth buffer. After reading, the camera target and
		// RenderTexture.active are reset to null and the texture is destroyed.
		RenderTexture rt = new RenderTexture (resWidth, resHeight, 24);
		cam.targetTexture = rt;
		Texture2D screenShot = new Texture2D (resWidth, resHeight, TextureFormat.ARGB32 ,true);
		cam.Render ();
		RenderTexture.active = rt;
		// ReadPixels reads from RenderTexture.active, so that must be assigned before this call.
		screenShot.ReadPixels (new Rect (0, 0, resWidth, resHeight), 0, 0, true);
		screenShot.Apply (true);
		cam.targetTexture = null;
		RenderTexture.active = null;
		Destroy (rt);

		return screenShot;
	}
}
