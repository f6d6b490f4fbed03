/*
 * Runs the scene's Title, Puzzle and Ending flow. State changes go through SwitchToState, which
 * runs LeaveState and then EnterState as coroutines that fade FadeMover texts, change the backdrop
 * and turn the board and picker on or off. The changing flag tells SwitchToState when each step
 * has finished, and locked blocks title clicks in the meantime. Puzzles run from 1 to 20, and the
 * highest one reached is kept in PlayerPrefs under MaxPuzzleReached.
 */
using UnityEngine;
using System.Collections;

public class MainSceneLogic : BaseSceneLogic {
	
	public enum SceneState {
		Startup = 0,
		Title = 1,
		Puzzle = 2,
		Ending = 3
	}
	
	#region Public Attributes
	
	public bool debugKeysEnabled = false;
	
	public Picker picker;
	
	#endregion
	
	#region Protected Attributes
	
	protected SceneState state = SceneState.Startup;
	
	protected FadeMover title, photoCredit, gameCredits, sampleCredits, clickPrompt;
	protected FadeMover puzzleNumber;
	protected FadeMover ending1, ending2, ending3, ending4;
	
	protected bool locked = false;
	protected bool changing = false;
	
	protected int currentPuzzle = 1;
	protected int maxPuzzleReached = 1;
	
	#endregion
	
	#region Initialization
	
	void Awake () {
		state = SceneState.Startup;
		
		// Each object is looked up by name once. The scene must contain all of them, each with a
		// FadeMover, or GetComponent is called on a null result and throws.
		title = GameObject.Find("Title").GetComponent<FadeMover>();
		photoCredit = GameObject.Find("PhotoCredit").GetComponent<FadeMover>();
		gameCredits = GameObject.Find("GameCredits").GetComponent<FadeMover>();
		sampleCredits = GameObject.Find("SampleCredits").GetComponent<FadeMover>();
		clickPrompt = GameObject.Find("ClickPrompt").GetComponent<FadeMover>();
		puzzleNumber = GameObject.Find("PuzzleNumber").GetComponent<FadeMover>();
		ending1 = GameObject.Find("EndingText1").GetComponent<FadeMover>();
		ending2 = GameObject.Find("EndingText2").GetComponent<FadeMover>();
		ending3 = GameObject.Find("EndingText3").GetComponent<FadeMover>();
		ending4 = GameObject.Find("EndingText4").GetComponent<FadeMover>();
	}
	
	// Use this for initialization
	void Start () {
		StartCoroutine(MusicLoop());
		StartCoroutine(SwitchToState(SceneState.Title));
		
		// Saved progress defaults to 1 on first run and unlocks that many picker items.
		maxPuzzleReached = PlayerPrefs.GetInt("MaxPuzzleReached", 1);
		picker.maxReached = maxPuzzleReached;
	}
	
	#endregion
	
	#region Properties
	
	public SceneState CurrentState {
		get { return state; }
		// Assigning starts a transition; state itself changes only after the leave step finishes.
		set { StartCoroutine(SwitchToState(value)); }
	}
	
	#endregion
	
	#region Loop
	
	// Update is called once per frame
	void Update () {
	
		//////////////////////////
		// Save progress
		//////////////////////////
		if (currentPuzzle > maxPuzzleReached) {
			// Progress is written only when the current puzzle passes the stored maximum, so going
			// back to earlier puzzles keeps the saved value.
			maxPuzzleReached = currentPuzzle;
			PlayerPrefs.SetInt("MaxPuzzleReached", maxPuzzleReached);
		}
	
		switch (state) {
		case SceneState.Title:
			if (Input.GetMouseButtonDown(0)) {
				// Clicks while a transition is running are ignored.
				if (locked) {
	    			return;
				}
				StartCoroutine(SwitchToState(SceneState.Puzzle));
			}
			break;
		case SceneState.Puzzle:
			if (debugKeysEnabled) {
				if (Input.GetKeyDown(KeyCode.KeypadPlus)) {
					// The debug keys move currentPuzzle by one before switching; keypad 0 acts as
					// a solve and keypad * jumps to the ending.
					StartCoroutine(SwitchPuzzle(++currentPuzzle));
				}
				if (Input.GetKeyDown(KeyCode.KeypadMinus)) {
					StartCoroutine(SwitchPuzzle(--currentPuzzle));
				}
				
				if (Input.GetKeyDown(KeyCode.Keypad0)) {
					OnPuzzleSolved();
				}
				
				if (Input.GetKeyDown(KeyCode.KeypadMultiply)) {
					StartCoroutine(SwitchToState(SceneState.Ending));
				}
			}
			break;
		}
	}
	
	#endregion
	
	#region Music Worker
	
	protected IEnumerator MusicLoop () {
		// Alternates tracks A and B, each followed by 10 to 30 seconds of silence.
		while(true) {
			musicManager.PlayTrack("A");
			yield return new WaitForSeconds(musicManager.currentTrack.clip.length);
			musicManager.Stop();
			yield return new WaitForSeconds(Random.Range(10.0f, 30.0f));

			musicManager.PlayTrack("B");
			yield return new WaitForSeconds(musicManager.currentTrack.clip.length);
			musicManager.Stop();
			yield return new WaitForSeconds(Random.Range(10.0f, 30.0f));
		}
	}
	
	#endregion
	
	#region State Workers

	protected IEnumerator SwitchToState (SceneState newState) {
		locked = true;
		Debug.Log("Switching from " + state + " to " + newState);
		
		Debug.Log("Leaving " + state);
		// StartCoroutine runs LeaveState up to its first yield straight away, so changing is
		// already set when the wait below begins.
		StartCoroutine(LeaveState (state));
		while(changing) {
			yield return null;
		}
		Debug.Log("Completed leave state");
		
		state = newState;
		Debug.Log("Entering " + state);
		StartCoroutine(EnterState (state));
		while(changing) {
			yield return null;
		}
		Debug.Log("Completed enter state");
		
		locked = false;
	}
	
	/// <summary>
	/// Every entry shows the photo credit after 4 seconds. changing stays true until the whole
	/// timed sequence, including its waits, has run, so SwitchToState holds locked across it; for
	/// example, entering Title keeps clicks blocked for about 4 seconds.
	/// </summary>
	protected IEnumerator EnterState (SceneState state) {
		changing = true;
		StartCoroutine(SetPhotoCreditVisible(true, 4.0f));
		switch (state) {
		case SceneState.Title:
			helpText.text = string.Empty;
			puzzleNumber.targetVisibility = 0.0f;
			backdrop.SwitchTo("light1");
			StartCoroutine(SetTitleScreenVisible(true, 2.0f));
			yield return new WaitForSeconds(4.0f);
			clickPrompt.targetVisibility = 1.0f;
			break;
		case SceneState.Puzzle:
			backdrop.SwitchToRandom();
			clickPrompt.targetVisibility = 0.0f;
			yield return new WaitForSeconds(3.0f);
			picker.Show();
			
			board.IsActive = true;
			// The board and picker get the puzzle only after the 3-second backdrop change.
			board.LoadPuzzle(currentPuzzle);
			picker.CurrentPuzzle = currentPuzzle;
			puzzleNumber.GetComponent<TextMesh>().text = string.Format("Challenge {0} of 20", currentPuzzle);
			puzzleNumber.targetVisibility = 1.0f;
			break;
		case SceneState.Ending:
			puzzleNumber.targetVisibility = 0.0f;
			clickPrompt.targetVisibility = 0.0f;
			
			board.IsActive = false;
			backdrop.SwitchTo("light1");
			yield return new WaitForSeconds(3.0f);
			title.targetVisibility = 1.0f;
			helpText.text = "A Game by Jordan Sample - Music by Casey Example - games.example/puzzle";
			
			// The ending texts fade in one second apart.
			ending1.targetVisibility = 1.0f;
			yield return new WaitForSeconds(1.0f);
			ending2.targetVisibility = 1.0f;
			yield return new WaitForSeconds(1.0f);
			ending3.targetVisibility = 1.0f;
			yield return new WaitForSeconds(1.0f);
			ending4.targetVisibility = 1.0f;
			break;
		}
		yield return null;
		changing = false;
	}
	
	protected IEnumerator LeaveState (SceneState state) {
		changing = true;
		
		// A delay of 0 hides the photo credit in this frame without waiting.
		StartCoroutine(SetPhotoCreditVisible(false, 0));
		switch (state) {
		case SceneState.Title:
			StartCoroutine(SetTitleScreenVisible(false, 0.0f));
			break;
		case SceneState.Puzzle:
			picker.Hide();
			board.IsActive = false;
			break;
		case SceneState.Ending:
			ending1.targetVisibility = 0.0f;
			ending2.targetVisibility = 0.0f;
			ending3.targetVisibility = 0.0f;
			ending4.targetVisibility = 0.0f;
			break;
		}
		// changing is cleared before the first yield, so the leave step ends at once and the fades
		// it started carry on during the enter step.
		changing = false;
		yield return null;
	}
	
	#endregion
	
	/// <summary>
	/// Sent by CheatListener; unlocks all 20 picker items. Update saves only when currentPuzzle
	/// exceeds maxPuzzleReached, so this raise is not written to PlayerPrefs.
	/// </summary>
	protected void OnPuzzleCheat () {
		audioClipManager.Play("Bell1");
		maxPuzzleReached = 20;
		picker.maxReached = 20;
	}
	
	protected void OnPuzzleSolved () {
		// Puzzles 1 to 19 advance to the next one; solving puzzle 20 starts the ending.
		if (currentPuzzle < 20) {
			StartCoroutine(SwitchPuzzle(++currentPuzzle));
		}
		else {
			Debug.Log("going to ending");
			StartCoroutine(SwitchToState(SceneState.Ending));
		}
	}
	
	/// <summary>
	/// Entry point for the picker's item clicks.
	/// </summary>
	public void SwitchToPuzzle (int newPuzzle) {
		StartCoroutine(SwitchPuzzle(newPuzzle));
	}
	
	protected IEnumerator SwitchPuzzle (int newPuzzle) {
		currentPuzzle = newPuzzle;
		backdrop.SwitchToRandom();
		
		// The board stays inactive for the 3 seconds the backdrop takes to change, and is
		// reactivated once the new puzzle is loaded.
		board.IsActive = false;
		yield return new WaitForSeconds(3.0f);
		puzzleNumber.GetComponent<TextMesh>().text = string.Format("Challenge {0} of 20", newPuzzle);
		puzzleNumber.targetVisibility = 1.0f;
		
		board.LoadPuzzle(newPuzzle);
		// Setting CurrentPuzzle also raises the picker's maxReached if the new number is higher.
		picker.CurrentPuzzle = newPuzzle;
		board.IsActive = true;
	}
	
	protected IEnumerator SetPhotoCreditVisible (bool visible, float delay) {
		if (delay > 0)
			yield return new WaitForSeconds(delay);
		float vis = visible ? 1 : 0;
		photoCredit.targetVisibility = vis;
	}	
	
	protected IEnumerator SetTitleScreenVisible (bool visible, float delay) {
		if (delay > 0)
			yield return new WaitForSeconds(delay);
		float vis = visible ? 1 : 0;
		title.targetVisibility = vis;
		gameCredits.targetVisibility = vis;
		sampleCredits.targetVisibility = vis;
	}
}
