/*
 * Tests toolkit behaviours in small scenes built straight on the engine, without starting the
 * game. Each test calls Engine.Reset, creates its objects inside Engine.Build and keeps them in
 * captured locals. It then moves time with Engine.Step for one frame or Player.Wait for a span.
 * Recorder collects the messages it hears, so tests can compare their order.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Hears the messages that the toolkit sends.
public class Recorder : BaseBehavior {
	public readonly List<string> heard = new List<string>();
	void OnNewAnimatorState(AnimationManager.AnimatorStateChangeArgs args) { heard.Add("state " + args.layer); }
	void OnEnteredTag(AnimationManager.TagChangeArgs args) { heard.Add("enter " + args.tag); }
	void OnExitedTag(AnimationManager.TagChangeArgs args) { heard.Add("exit " + args.tag); }
	void OnPing(object arg) { heard.Add(name + " " + arg); }
}

// Builds objects the way a scene holds them.
static class Scene {
	/// <summary>
	/// The music object gets two child channels named MusicChannel0 and MusicChannel1, which
	/// Channel finds again by name.
	/// </summary>
	public static MusicManager Music() {
		Engine.Reset();
		MusicManager music = null;
		Engine.Build(() => {
			GameObject go = Scenes.Make("Music");
			music = go.AddComponent<MusicManager>();
			music.tracks = new List<MusicManager.MusicTrack> {
				new MusicManager.MusicTrack { name = "A", clip = Scenes.Clip("A", 1) },
				new MusicManager.MusicTrack { name = "B", clip = Scenes.Clip("B", 1) },
			};
			Scenes.Make("MusicChannel0", go).AddComponent<AudioSource>();
			Scenes.Make("MusicChannel1", go).AddComponent<AudioSource>();
		});
		return music;
	}

	public static AudioSource Channel(int i) { return GameObject.Find("MusicChannel" + i).GetComponent<AudioSource>(); }
}

public class ToolkitTests {
	[Fact]
	public void MusicManagerPlaysFadesAndCrossFades() {
		MusicManager music = Scene.Music();
		music.PlayTrack("A");
		// An unknown track name changes nothing, so A keeps playing.
		music.PlayTrack("Z");
		Assert.Equal("A", music.currentTrackName);
		Assert.True(Scene.Channel(0).isPlaying);
		music.Pause();
		Assert.False(Scene.Channel(0).isPlaying);
		music.Play();
		// Fading in B over 1 from 0 puts channel 0 at about half volume after 0.5.
		music.StopAndFadeIn("B", 1, 0);
		Assert.Equal(0, Scene.Channel(0).volume);
		Player.Wait(0.5f);
		Assert.InRange(Scene.Channel(0).volume, 0.45f, 0.55f);
		Player.Wait(1);
		// The cross fade moves to channel 1. At 0.5 both channels sit near half volume, and after
		// 1.1 in all only channel 1 still plays.
		music.CrossFadeTo("A", 1, 0);
		Player.Wait(0.5f);
		Assert.InRange(Scene.Channel(0).volume, 0.45f, 0.55f);
		Assert.InRange(Scene.Channel(1).volume, 0.45f, 0.55f);
		Assert.Equal("A", music.currentTrackName);
		Player.Wait(0.6f);
		Assert.False(Scene.Channel(0).isPlaying);
		Assert.True(Scene.Channel(1).isPlaying);
		// The master volume caps the channel, so full volume now reads 0.3.
		music.masterVolume = 0.3f;
		Player.Wait(0.1f);
		Assert.Equal(0.3f, Scene.Channel(1).volume);
		music.FadeOut(1);
		Player.Wait(1.1f);
		Assert.False(Scene.Channel(1).isPlaying);
		Assert.Equal(string.Empty, music.currentTrackName);
		music.PlayTrack("B", 0.5f);
		Assert.Equal(0.3f, Scene.Channel(1).volume);
		music.FadeOut(1);
		Player.Wait(0.5f);
		// Playing a track halfway through a fade out ends the fade, so the volume is back at 0.3
		// one unit later.
		music.PlayTrack("A");
		Player.Wait(1);
		Assert.Equal(0.3f, Scene.Channel(1).volume);
		music.Stop();
		Assert.False(Scene.Channel(1).isPlaying);
	}

	[Fact]
	public void AudioClipManagerPlaysCatalogSoundsAndRemovesThemWhenDone() {
		Engine.Reset();
		AudioClipManager sounds = null;
		Camera camera = null;
		Engine.Build(() => {
			sounds = Scenes.Make("Sounds").AddComponent<AudioClipManager>();
			// Passing true lets Activator use a non-public constructor.
			var entry = (AudioClipManager.AudioClipCatalogEntry)System.Activator.CreateInstance(typeof(AudioClipManager.AudioClipCatalogEntry), true);
			entry.name = "Ding";
			entry.clip = Scenes.Clip("Ding", 1);
			entry.volume = 0.5f;
			entry.playAtCamera = entry.attachToCamera = false;
			entry.location = new Vector3(1, 2, 3);
			sounds.catalog = new List<AudioClipManager.AudioClipCatalogEntry> { entry };
			camera = Scenes.Make("Main Camera").AddComponent<Camera>();
		});
		// Without a position the source goes to the entry's location under the manager's
		// transform. A true last argument parents it to the camera instead.
		AudioSource ding = sounds.Play("Ding");
		Assert.Equal(0.5f, ding.volume);
		Assert.Equal(new Vector3(1, 2, 3), ding.transform.position);
		Assert.True(ding.transform.parent == sounds.transform);
		Assert.Equal(new Vector3(4, 5, 6), sounds.Play("Ding", new Vector3(4, 5, 6)).transform.position);
		Assert.True(sounds.Play("Ding", Vector3.zero, true).transform.parent == camera.transform);
		// The source played with pitch 2 is gone between 0.4 and 0.6, while the first Ding still
		// exists.
		AudioSource fast = sounds.Play("Ding", 0.8f, 2f, Vector3.zero, true);
		Assert.Equal(0.8f, fast.volume);
		Assert.True(fast.transform.parent == camera.transform);
		Player.Wait(0.4f);
		Assert.True(fast);
		Player.Wait(0.2f);
		Assert.False(fast);
		Assert.True(ding);
		StringWriter log = new StringWriter();
		// The console is swapped for a local writer so the missing-name message can be checked.
		System.Console.SetOut(log);
		Assert.Null(sounds.Play("Nope", 1));
		Assert.Contains("requested clip name 'Nope' not found", log.ToString());
	}

	[Fact]
	public void AnimationManagerReportsStatesAndTimesParameters() {
		Engine.Reset();
		Animator animator = null;
		AnimationManager manager = null;
		Recorder recorder = null;
		Engine.Build(() => {
			GameObject go = Scenes.Make("Hero");
			animator = go.AddComponent<Animator>();
			animator.SetState(1, "Calm", "");
			manager = go.AddComponent<AnimationManager>();
			manager.notifyOnAllStateChanges = true;
			manager.notifyOnTags = new[] { "Attack" };
			recorder = go.AddComponent<Recorder>();
		});
		// One step first lets the manager take in the starting states, and the messages this sends
		// are then cleared.
		Engine.Step();
		recorder.heard.Clear();
		animator.SetState(0, "Swing", "Attack");
		Engine.Step();
		// A change on layer 0 into a tagged state reports the state change before the tag entry.
		Assert.Equal(new[] { "state 0", "enter Attack" }, recorder.heard);
		Assert.True(manager.IsCurrentlyInTag("Attack"));
		// Calm is current on layer 1, so IsCurrentlyInState looks beyond layer 0.
		Assert.True(manager.IsCurrentlyInState("Calm"));
		Assert.False(manager.IsCurrentlyInState("Idle"));
		animator.SetState(0, "Idle", "");
		Engine.Step();
		// Index 2 holds the second state change, so the tag exit is the fourth message.
		Assert.Equal("exit Attack", recorder.heard[3]);

		// The trigger appears as a bool set on the next step and is cleared again within 0.05.
		manager.TriggerAnimation("Jump");
		Engine.Step();
		Assert.True(animator.GetBool("Jump"));
		Player.Wait(0.05f);
		Assert.False(animator.GetBool("Jump"));
		manager.SetFlag("Run");
		manager.SetFlagTo("Hide", true);
		manager.ClearFlag("Hide");
		Assert.True(animator.GetBool("Run"));
		Assert.False(animator.GetBool("Hide"));
		manager.SetValue("Speed", 2);
		// BumpValue adds 1 at once, taking 2 to 3, and takes it off again after 0.5. So a value
		// set to 5 in the meantime reads 4 at 0.6.
		manager.BumpValue("Speed", 0.5f, 1);
		Assert.Equal(3, animator.GetFloat("Speed"));
		manager.SetValue("Speed", 5);
		Player.Wait(0.6f);
		Assert.Equal(4, animator.GetFloat("Speed"));
		manager.DisableAnimation();
		Assert.False(animator.enabled);
		manager.EnableAnimation();
		Assert.True(animator.enabled);
		manager.ResetAnimationLayerWeights();
		Assert.Equal(1, animator.GetLayerWeight(1));
	}

	[Fact]
	public void AppStateKeepsSettingsByCategoryAndId() {
		// Writing the same id twice keeps the last value, and a missing id gives an empty string.
		// The default is used only when no entry exists, not when the stored value is empty.
		AppState state = AppState.GetInstance();
		state.PutSetting("audio", "volume", "0.5");
		state.PutSetting("audio", "volume", "0.7");
		Assert.Equal("0.7", state.GetSetting("audio", "volume"));
		Assert.Equal(string.Empty, state.GetSetting("audio", "pitch"));
		state.PutSetting("audio", "empty", "");
		Assert.Equal("", state.GetSettingOrUseDefault("audio", "empty", "x"));
		state.DeleteSetting("audio", "volume");
		Assert.Equal("1", state.GetSettingOrUseDefault("audio", "volume", "1"));
	}

	[Fact]
	public void FlexibleTimeChainsLocalMasterAndParentScales() {
		Engine.Reset();
		AppLogic app = null;
		FlexibleTime child = null;
		Engine.Build(() => {
			app = Scenes.Make("AppLogic").AddComponent<AppLogic>();
			GameObject parent = Scenes.Make("Parent");
			// Scales multiply down the chain: 0.5 × 0.5 gives a quarter of the frame time. A
			// master scale of 2 brings it back to the full frame time, fixed steps included.
			parent.AddComponent<FlexibleTime>().localTimeScale = 0.5f;
			child = Scenes.Make("Child", parent).AddComponent<FlexibleTime>();
			child.localTimeScale = 0.5f;
		});
		Engine.Step();
		Assert.Equal(Time.deltaTime * 0.25f, child.localDeltaTime);
		app.masterFlexibleTimeScale = 2;
		Engine.Step();
		Assert.Equal(Time.deltaTime, child.localDeltaTime);
		Assert.Equal(Time.fixedDeltaTime, child.localFixedDeltaTime);
	}

	[Fact]
	public void BehaviorListSendsToEachOrToMatchingAndRemoves() {
		Engine.Reset();
		BehaviorList<Recorder> list = new BehaviorList<Recorder>();
		Engine.Build(() => {
			foreach (string name in new[] { "a", "b", "c" }) list.Add(Scenes.Make(name).AddComponent<Recorder>());
		});
		Recorder a = list[0], b = list[1], c = list[2];
		// Worked through: all three hear 1 and only b hears 2. Then a hears 3 and is removed, and
		// finally b and c hear 4 and the list is emptied.
		list.SendMessageToEach("OnPing", 1);
		list.SendMessageToMatching("OnPing", 2, r => r.name == "b");
		list.SendMessageToMatchingAndRemove("OnPing", 3, r => r.name == "a");
		Assert.Equal(new[] { b, c }, list);
		list.SendMessageToEachAndRemove("OnPing", 4);
		Assert.Empty(list);
		Assert.Equal(new[] { "a 1", "a 3" }, a.heard);
		Assert.Equal(new[] { "b 1", "b 2", "b 4" }, b.heard);
		Assert.Equal(new[] { "c 1", "c 4" }, c.heard);
	}

	[Fact]
	public void TextureOverlayZoneFadesItsOverlayAsATriggerEntersAndLeaves() {
		Engine.Reset();
		GameObject visitor = null;
		TextureOverlayZone overlay = null;
		Engine.Build(() => {
			GameObject zone = Scenes.Make("Zone");
			// The visitor starts at the origin inside the trigger zone, so the overlay is drawn
			// fully opaque after a second, while the texture's half-transparent pixel keeps its
			// own alpha.
			zone.AddComponent<Collider>().isTrigger = true;
			overlay = zone.AddComponent<TextureOverlayZone>();
			overlay.overlayTexture = new Texture2D(2, 2);
			overlay.overlayTexture.SetPixels(new[] { Color.white, new Color(1, 1, 1, 0.5f), Color.white, Color.white });
			overlay.fadeDuration = 0.5f;
			visitor = Scenes.Make("Visitor");
			visitor.AddComponent<Collider>();
			visitor.AddComponent<TextureOverlayZoneTrigger>();
		});
		Player.Wait(1);
		Assert.Equal(1, GUI.drawn[0].a);
		Assert.Equal(0.5f, overlay.overlayTexture.GetPixels()[1].a);
		// At x = 5 the visitor is outside the zone and the overlay fades to 0. Back inside, a fade
		// of 0.5 is about half done at 0.25.
		visitor.transform.position = new Vector3(5, 0, 0);
		Player.Wait(1);
		Assert.Equal(0, GUI.drawn[0].a);
		visitor.transform.position = new Vector3(0.5f, 0, 0);
		Player.Wait(0.25f);
		Assert.InRange(GUI.drawn[0].a, 0.4f, 0.6f);
		Player.Wait(0.5f);
		Assert.Equal(1, GUI.drawn[0].a);
		Assert.Equal(-1000, GUI.depth);
	}
}
