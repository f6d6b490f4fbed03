/*
 * Draws a full-screen tinted overlay whose colour and opacity ease toward targets set by the Fade
 * and Set methods. Update moves opacity, and each colour channel, by localDeltaTime divided by
 * fadeDuration per frame, so a full 0 to 1 fade with a duration of 2 takes 2 seconds at time scale
 * 1. OnGUI paints the result by rewriting a single-pixel texture and stretching it over the
 * screen.
 */
using UnityEngine;

public class GlobalFader : BaseBehavior {

    /// <summary>
    /// Provides a global fader that stays between scene changes
    /// since OnGUI does not.
    /// </summary>

    //how thick the edges should be
    private const int BLEED = 10;

    protected float opacity;
    public float currentOpacity {
        get { return opacity; }
        // This jumps to the clamped value, but targetOpacity is left alone, so Update then fades
        // back toward it unless the two match.
        set { SetOpacityImmediately(value); }
    }


    protected float targetOpacity;
    protected float fadeDuration = 1; //second
    public float currentFadeDuration {
        get { return fadeDuration; }
        set { fadeDuration = value; }
    }

    protected Color color = Color.black;
    protected Color targetColor = Color.black;
    public Color currentColor {
        get { return color; }
        set { SetColorImmediately(value); }
    }

    Texture2D faderTexture;

    public void SetOpacityImmediately(float newLevel) {
        opacity = Mathf.Clamp(newLevel, 0, 1);
    }

    public void SetColorImmediately(Color c) {
        targetColor = c;
        color = c;
    }

    public void FadeTo(Color c, float level, float duration) {
        targetColor = c;
        FadeTo(level, duration);
    }

    public void FadeTo(float newLevel, float duration) {
        fadeDuration = duration;
        targetOpacity = Mathf.Clamp(newLevel, 0, 1);
    }

    public void FadeIn(float duration) {
        fadeDuration = duration;
        targetOpacity = 0;
    }

    /// <summary>
    /// This keeps whatever fadeDuration the last call set.
    /// </summary>
    public void FadeIn() {
        targetOpacity = 0;
    }

    public void FadeOut(float duration) {
        fadeDuration = duration;
        targetOpacity = 1;
    }

    public void FadeOut() {
        targetOpacity = 1;
    }

    void Awake()
    {
        faderTexture = new Texture2D(1, 1);
        faderTexture.filterMode = FilterMode.Point;
        faderTexture.wrapMode = TextureWrapMode.Repeat;
    }

	// Update is called once per frame
	void Update () {
        //color
        if(targetColor != color)
        {
            color.r = Mathf.MoveTowards(color.r, targetColor.r, localDeltaTime / fadeDuration);
            color.g = Mathf.MoveTowards(color.g, targetColor.g, localDeltaTime / fadeDuration);
            color.b = Mathf.MoveTowards(color.b, targetColor.b, localDeltaTime / fadeDuration);
        }

        //opacity
        if (opacity != targetOpacity)
        {
            // Snaps to the target once within 0.01 instead of taking further small steps.
            if (Mathf.Abs(opacity - targetOpacity) < 0.01f) {
                opacity = targetOpacity;
            }
            else
            {
                opacity = Mathf.MoveTowards(opacity, targetOpacity, localDeltaTime / fadeDuration);
            }
        }
	}

    

    void OnGUI()
    {
        //only render if we are able to see it
        if (opacity > 0)
        {
            // The overlay's alpha comes from opacity alone; the colour's own alpha is ignored.
            faderTexture.SetPixel(0, 0, new Color(color.r, color.g, color.b, opacity));
            faderTexture.Apply();

            GUI.depth = -1;
            // BLEED extends the rectangle 10 pixels past every screen edge; depth -1 draws it in
            // front of OnGUI layers with a higher depth.
            GUI.DrawTexture(new Rect(-BLEED, -BLEED, Screen.width + BLEED*2, Screen.height + BLEED*2), faderTexture, ScaleMode.StretchToFill);
        }
        
    }
}
