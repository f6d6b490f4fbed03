/*
 * Draws overlayTexture over the whole screen and fades its alpha to 1 or 0 as an object carrying
 * TextureOverlayZoneTrigger enters or leaves this trigger. Fading rewrites the texture's pixels
 * from the alpha values saved in Awake.
 */
using UnityEngine;

public class TextureOverlayZone : BaseBehavior {
	
	public Texture2D overlayTexture;
	private Rect coordinates = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
	
	private float targetAlpha = 1.0f;
	private float currentAlpha;
	public float fadeDuration = 1.0f;
	private Color[] originalPixels;
	
	void Awake () {
		originalPixels = overlayTexture.GetPixels();
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if (currentAlpha != targetAlpha) {
			// Steps of localDeltaTime / fadeDuration make a full fade last fadeDuration seconds;
			// currentAlpha starts at 0, so the overlay fades in first.
			currentAlpha = Mathf.MoveTowards(currentAlpha, targetAlpha, localDeltaTime / fadeDuration);
			Color[] pix = overlayTexture.GetPixels();
			for (int i = 0; i < pix.Length; i++) {
				pix[i].a = originalPixels[i].a * currentAlpha;
			}
			overlayTexture.SetPixels(pix);
			overlayTexture.Apply();
		}
	}
	
	void OnGUI () {
		// The rectangle spills 20 pixels past each screen edge, and depth -1000 puts it in front
		// of other GUI.
		Rect coords = new Rect(-20, -20, Screen.width+40, Screen.height+40);
		GUI.depth = -1000;
		GUI.DrawTextureWithTexCoords(coords, overlayTexture, coordinates);
	}

	protected void OnTriggerEnter (Collider other) {
		TextureOverlayZoneTrigger o = other.gameObject.GetComponentInChildren<TextureOverlayZoneTrigger>();
		if (o != null) {
			targetAlpha = 1.0f;
		}
	}
	
	protected void OnTriggerExit (Collider other) {
		TextureOverlayZoneTrigger o = other.gameObject.GetComponentInChildren<TextureOverlayZoneTrigger>();
		if (o != null) {
			targetAlpha = 0.0f;
		}
	}
}
