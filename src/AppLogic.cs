using UnityEngine;

public class AppLogic : BaseBehavior {

    
    public AppState appState {
        get { return AppState.GetInstance(); }
    }

    //the instance of this class that will remain after scene transitions
    private static AppLogic instance;

    //how the game looks and feels
    public float masterFlexibleTimeScale = 1;

    //lifecycle methods
    private void Awake()
    {
        //general flags
        Input.simulateMouseWithTouches = true;

        //screen orientation
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = true;
        Screen.orientation = ScreenOrientation.AutoRotation;

        //dont run more than one maestro
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else {
            DestroyImmediate(gameObject);
        }
    }

    //the game state and survivability
    public bool isPaused
    {
        get { return Time.timeScale == 0; }
        set { if (value) { Time.timeScale = 0; } else { Time.timeScale = 1; } }
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
