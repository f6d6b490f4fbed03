/*
 * Gives every derived behaviour lazily cached shortcuts to shared scene objects and a per-object
 * clock. Each shortcut property looks its component up by GameObject name on first use and keeps
 * the result, so later reads cost nothing; the scene must contain objects named AppLogic,
 * Backdrop, Board, TrackingLight and HelpText for the matching property to work. The local time
 * properties read a FlexibleTime on the same GameObject when one exists and fall back to the
 * global Unity time otherwise.
 */
using UnityEngine;

public class BaseBehavior : MonoBehaviour {

	/// <summary>
	/// These caches are filled on first access; Unity's overloaded null check makes a destroyed
	/// cached component compare equal to null, so the next access looks it up again.
	/// </summary>
	AppLogic cachedAppLogic;
	MusicManager cachedMusicManager;
    AudioClipManager cachedAudioClipManager;
    GlobalFader cachedFader;
    Backdrop cachedBackdrop;
    Board cachedBoard;
    TargetTracker cachedTrackingLight;
    TextMesh cachedHelpText;
    FlexibleTime cachedFlexibleTime;


	//CONVENIENT MEMBERS
	public AppLogic appLogic {
		get 
		{
			if(cachedAppLogic == null)
			{
				cachedAppLogic = GameObject.Find("AppLogic").GetComponent<AppLogic>();
			}
			return cachedAppLogic;
		}
	}

	public MusicManager musicManager {
		get 
		{
			if(cachedMusicManager == null)
			{
				cachedMusicManager = GameObject.Find("AppLogic").GetComponent<MusicManager>();
			}
			return cachedMusicManager;
		}
	}

	public AudioClipManager audioClipManager {
		get 
		{
			if(cachedAudioClipManager == null)
			{
				cachedAudioClipManager = GameObject.Find("AppLogic").GetComponent<AudioClipManager>();
			}
			return cachedAudioClipManager;
		}
	}

	public GlobalFader fader {
		get
		{
			if(cachedFader == null)
			{
				cachedFader = GameObject.Find("AppLogic").GetComponent<GlobalFader>();
			}
			return cachedFader;
		}
	}

    public Backdrop backdrop {
        get
        {
            if(cachedBackdrop == null)
            {
                cachedBackdrop = GameObject.Find("Backdrop").GetComponent<Backdrop>();
            }
            return cachedBackdrop;
        }
    }

    public Board board {
        get
        {
            if (cachedBoard == null) {
                cachedBoard = GameObject.Find("Board").GetComponent<Board>();
            }
            return cachedBoard;
        }
    }

    public TargetTracker trackingLight
    {
        get
        {
            if (cachedTrackingLight == null)
            {
                cachedTrackingLight = GameObject.Find("TrackingLight").GetComponent<TargetTracker>();
            }
            return cachedTrackingLight;
        }
    }

    public TextMesh helpText
    {
        get
        {
            if (cachedHelpText == null)
            {
                cachedHelpText = GameObject.Find("HelpText").GetComponent<TextMesh>();
            }
            return cachedHelpText;
        }
    }

    protected FlexibleTime flexibleTime
    {
        get
        {
            // The flag stops repeated GetComponent calls on objects without a FlexibleTime: the
            // result, even null, is kept until ResetFlexibleTimeState clears both fields.
            if (cachedFlexibleTime == null && !flexTimeChecked)
            {
                cachedFlexibleTime = gameObject.GetComponent<FlexibleTime>();
                flexTimeChecked = true;
            }
            return cachedFlexibleTime;
        }
    }
    private bool flexTimeChecked = false;

    /// <summary>
    /// Forces the next flexibleTime read to search the GameObject again, which is needed once a
    /// FlexibleTime is added after the first read.
    /// </summary>
    protected void ResetFlexibleTimeState()
    {
        flexTimeChecked = false;
        cachedFlexibleTime = null;
    }

    protected float localTimeScale {
        get
        {
            if (flexibleTime != null)
            {
                return flexibleTime.effectiveTimeScale;
            }
            else
            {
                return 1;
            }
        }
    }

    protected float localDeltaTime
    {
        get
        {
            if (flexibleTime != null)
            {
                // This value is already scaled: a FlexibleTime whose effective scale is 0.5 turns
                // a 0.02 s frame into 0.01 s.
                return flexibleTime.localDeltaTime;
            }
            else
            {
                return Time.deltaTime;
            }
        }
    }

    protected float localFixedDeltaTime
    {
        get
        {
            if (flexibleTime != null)
            {
                return flexibleTime.localFixedDeltaTime;
            }
            else
            {
                return Time.fixedDeltaTime;
            }
        }
    }
}
