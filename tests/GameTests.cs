/*
 * Drives the game through Game.Build and text commands sent to Game.Command, then checks the scene
 * by object path, Spine animation name, audio state and PlayData.Score. Each test begins with
 * Start, which resets shared static state (preferences file, billing answer, random seed) and runs
 * one Engine.Step so the built scripts get Awake, Start and a first Update. The helpers turn
 * repeated commands into runs, bounded waits and deaths. Some tests set game fields directly
 * (Control, ColorChange, AudioPlayer) to reach cases that play would reach only by chance.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// one test for each thing the game does, through the scene the start builds, then the rules those rest on
public class GameTests {
	/// <summary>
	/// A null player leaves PlayerName unset, and StartShowsTheChosenCharacterAndTheTip expects
	/// PlayerXH then.
	/// </summary>
	static void Start (string player = "PlayerXH", int music = 1) {
		// Each start gets a fresh empty file from GetTempFileName;
		// BackOrHomeKeySavesThePreferences expects the values set here to reach it only on a back
		// or home key.
		PlayerPrefs.path = Path.GetTempFileName ();
		if (player != null) {
			PlayerPrefs.SetString ("PlayerName", player);
		}
		PlayerPrefs.SetInt ("Music", music);
		// Billing.paid is static and TryAgainRunsOnOnlyWhenPaid sets it true, so it must be
		// cleared or later tests would see every payment answered success.
		com.unity3d.player.Billing.paid = false;
		// A fixed seed gives every UnityEngine.Random.Range call the same sequence each run, so
		// food and road layouts, and the tap counts that the KeepUntil waits need, repeat.
		Random.InitState (1);
		Game.Build ();
		Engine.Step ();
	}

	/// <summary>
	/// Returns Game.Command's reply; CloseTryGoesBackToTheMenu expects it to begin with step.
	/// </summary>
	static string Do (string command) {
		return Game.Command (command);
	}

	static bool Shown (string path) {
		return GameObject.Find (path) != null;
	}

	static Transform Player { get { return Game.Player ().transform; } }
	static string Animation (string path) { return GameObject.Find (path).GetComponent<SkeletonAnimation> ().state.animation; }
	static bool Playing (string path) { return GameObject.Find ("Music/" + path).GetComponent<AudioSource> ().isPlaying; }
	/// <summary>
	/// Counts objects tagged Stuff that are inactive themselves but still in the engine's list, so
	/// food destroyed outright is not counted as eaten.
	/// </summary>
	static int Eaten () { return Engine.objects.Count (g => g.tag == "Stuff" && !g.activeSelf); }

	// after the tip, a tap starts the run; taps in turns keep the bubble's size
	static void Run (int taps) {
		Do ("free 60");
		Keep (taps);
	}

	static void Keep (int taps) {
		for (int i = 0; i < taps; i++) {
			Do ("tap");
		}
	}

	static void KeepUntil (System.Func<bool> done) {
		// The 500-tap cap makes a condition that never comes true fail the assert below instead of
		// looping forever.
		for (int i = 0; i < 500 && !done (); i++) {
			Do ("tap");
		}
		Assert.True (done ());
	}

	// runs into the start piece's sides, or shrinks to nothing
	static void Die (bool bySide) {
		// Stops as soon as the Happy face is gone; 400 steps bounds it if death never comes.
		for (int i = 0; i < 400 && Shown ("GameRoot/Player/PlayerXH/Action/Happy"); i++) {
			Do (bySide ? "hold 1" : "free 1");
		}
	}

	[Fact]
	public void StartShowsTheChosenCharacterAndTheTip () {
		Start ("PlayerMD");
		// Exactly one of Game.Players may be shown, the one chosen by the preference.
		Assert.Equal (new[] { "PlayerMD" }, Game.Players.Where (p => Shown ("GameRoot/Player/" + p)));
		Assert.Equal ("tip", Animation ("GameRoot/ShowTip"));
		// Engine.Send prints a script's exception as its type name and message instead of
		// throwing, so capturing the console is how a failure inside the scripts shows up here.
		TextWriter output = System.Console.Out;
		StringWriter console = new StringWriter ();
		System.Console.SetOut (console);
		Start (null);
		Assert.Equal ("PlayerXH", Game.Player ().name);
		Run (5);
		System.Console.SetOut (output);
		Assert.DoesNotContain ("Exception", console.ToString ());
	}

	[Fact]
	public void TapAfterTheTipRunsUpTheRoad () {
		Start ();
		Do ("tap");
		// One tap during the tip leaves the player at its starting height of 2300.
		Assert.Equal (2300, Player.localPosition.y);
		Run (100);
		Assert.False (Shown ("GameRoot/ShowTip"));
		Assert.Equal (4300, Player.localPosition.y, 1);
		// The camera follows 40 units above the player.
		Assert.Equal (Player.localPosition.y + 40, GameObject.Find ("Camera").transform.localPosition.y, 1);
		Transform floor = GameObject.Find ("GameRoot/floor").transform;
		// Pieces behind the player are removed while new ones are added more than 1000 units
		// ahead.
		Assert.NotEqual ("Floor_0", floor.GetChild (0).name);
		Assert.True (floor.GetChild (floor.childCount - 1).localPosition.y > Player.localPosition.y + 1000);
		Assert.Contains (GameObject.Find ("GameRoot/line").transform.children, l => l.localPosition.y > 3140);
	}

	[Fact]
	public void HoldGrowsFreeShrinks () {
		Start ();
		Run (1);
		Do ("hold 30");
		// The asserted sizes put ten free steps 0.07 below the held size.
		Assert.Equal (1.21f, Player.localScale.x, 3);
		Assert.True (GameObject.Find ("GameRoot/Alpha").GetComponent<UITexture> ().color.a > 0);
		Do ("free 10");
		Assert.Equal (1.14f, Player.localScale.x, 3);
	}

	[Fact]
	public void FoodScoresAndSixInARowMakeACombo () {
		Start ();
		Run (1);
		KeepUntil (() => PlayData.Score == 1);
		Assert.Equal (1, Eaten ());
		Assert.True (Playing ("Sound/eat"));
		Assert.Equal ("XHR_Stand", Animation ("GameRoot/Player/PlayerXH/PlayerSpine"));
		KeepUntil (() => Eaten () == 6);
		// One more step is needed before the sixth bite shows as the combo.
		Do ("tap");
		Assert.Equal ("XHR_Happy", Animation ("GameRoot/Player/PlayerXH/PlayerSpine"));
		Assert.True (Shown ("GameRoot/Player/Combo"));
		Assert.True (Playing ("Sound/combo"));
	}

	[Fact]
	public void SpecialFoodShowsItsBonusForOneSecond () {
		Start ();
		Run (1);
		int before = 0;
		KeepUntil (() => {
			bool shown = Shown ("UI Root/ShowSpecial");
			// Holds the score from the last step before the bonus appeared, so the difference
			// below is the bonus alone.
			before = shown ? before : PlayData.Score;
			return shown;
		});
		Assert.Equal (before + int.Parse (GameObject.Find ("UI Root/ShowSpecial/SpecialScore").GetComponent<UILabel> ().text), PlayData.Score);
		// At Time.deltaTime of 1/60 s one second is 60 steps: the bonus is still shown after 57
		// more and gone after 60.
		Do ("free 57");
		Assert.True (Shown ("UI Root/ShowSpecial"));
		Do ("free 3");
		Assert.False (Shown ("UI Root/ShowSpecial"));
	}

	[Fact]
	public void DeathBySideOrShrinkingShowsTheTryAgainPanel () {
		foreach (bool bySide in new[] { true, false }) {
			Start ();
			Run (1);
			Die (bySide);
			Assert.True (Shown ("GameRoot/Player/PlayerXH/Action/Dead"));
			Assert.Equal ("XHR_Scale", Animation ("GameRoot/Player/PlayerXH/PlayerSpine"));
			Do ("free 1");
			Assert.True (Playing ("Sound/dead"));
			// The panel is missing after 47 steps from death and present after 49.
			Do ("free 46");
			Assert.False (Shown ("UI Root/TryAgain"));
			Do ("free 2");
			Assert.True (Shown ("UI Root/TryAgain"));
			Assert.Equal (new[] { "PlayerXH" }, Game.Players.Where (p => Shown ("UI Root/TryAgain/Player/" + p)));
			Assert.True (Shown ("GameRoot/Player/PlayerXH/Action/Dead"));
		}
	}

	[Fact]
	public void OverTwoHundredStepsWithoutFoodLooksSad () {
		Start ();
		Run (1);
		Do ("hold 60");
		Do ("free 137");
		Assert.True (Shown ("GameRoot/Player/PlayerXH/Action/Happy"));
		Do ("free 3");
		Assert.True (Shown ("GameRoot/Player/PlayerXH/Action/Dead"));
		Do ("hold 40");
		// Holding 40 steps reaches food, and eating it brings back the Happy face.
		Assert.Equal (1, PlayData.Score);
		Assert.True (Shown ("GameRoot/Player/PlayerXH/Action/Happy"));
	}

	[Fact]
	public void ScoreTextShownWhileRunningHiddenOnTryAgain () {
		Start ();
		Run (1);
		Assert.Equal ("0", GameObject.Find ("UI Root/ScoreText").GetComponent<UILabel> ().text);
		Die (true);
		Do ("free 50");
		Assert.False (Shown ("UI Root/ScoreText"));
	}

	[Fact]
	public void TryAgainRunsOnOnlyWhenPaid () {
		foreach (bool bySide in new[] { true, false }) {
			Start ();
			Run (1);
			Die (bySide);
			Do ("free 49");
			// With Billing.paid false, GameActivity.Pay sends fail as PayResult, so the panel must
			// stay and neither Ready nor Music.TRY may start.
			Do ("press TryButton");
			Assert.True (Shown ("UI Root/TryAgain"));
			Assert.False (Shown ("UI Root/Ready") || Music.TRY);
			com.unity3d.player.Billing.paid = true;
			Do ("press TryButton");
			Assert.False (Shown ("UI Root/TryAgain"));
			Assert.Equal ("321", Animation ("UI Root/Ready"));
			// A side death revives at size 1 and a shrink death at 0.5.
			Assert.Equal (bySide ? 1 : 0.5f, Player.localScale.x);
			Do ("tap");
			float y = Player.localPosition.y;
			Do ("free 60");
			Assert.False (Shown ("UI Root/Ready"));
			// During the 321 countdown the player does not move until the next tap.
			Assert.Equal (y, Player.localPosition.y);
			Do ("tap");
			Assert.True (Player.localPosition.y > y);
			Assert.True (Shown ("GameRoot/Player/PlayerXH/Action/Happy"));
		}
	}

	[Fact]
	public void CloseTryGoesBackToTheMenu () {
		Start ();
		Run (1);
		Die (false);
		Do ("free 49");
		Assert.StartsWith ("step", Do ("press CloseTry"));
		Do ("free 10");
		// LoadLevelAsync only records the level; Engine.Step unloads the scene and sets
		// loadedLevel at the end of a step, which clears every object, so UI Root is gone.
		Assert.Equal (-1, Application.loadedLevel);
		Do ("free 3");
		Assert.Equal (0, Application.loadedLevel);
		Assert.False (Shown ("UI Root"));
	}

	[Fact]
	public void BackOrHomeKeySavesThePreferences () {
		foreach (string key in new[] { "Escape", "Home" }) {
			Start ("PlayerBF");
			Assert.DoesNotContain ("PlayerBF", File.ReadAllText (PlayerPrefs.path));
			// Input.keys is cleared at the end of every step, so the key counts for one step only.
			Do ("key " + key);
			Assert.Contains ("PlayerName\tPlayerBF", File.ReadAllLines (PlayerPrefs.path));
		}
	}

	[Fact]
	public void SoundPlaysOnlyWhenMusicIsOn () {
		Start ();
		Assert.True (Playing ("Music/bgm"));
		Start ("PlayerXH", 0);
		Assert.False (Playing ("Music/bgm"));
		Run (1);
		KeepUntil (() => PlayData.Score == 1);
		Assert.False (Playing ("Sound/eat"));
	}

	[Fact]
	public void BackgroundMovesStepByStepToANewColour () {
		Start ();
		// With Start's own step this reaches frame 400; the next three steps each give a distinct
		// colour, with g moving 0.02 per step (0.04 over two).
		Do ("free 399");
		Color first = GameObject.Find ("BackGround").GetComponent<UITexture> ().color;
		List<Color> seen = new List<Color> ();
		for (int i = 0; i < 3; i++) {
			Do ("free 1");
			seen.Add (GameObject.Find ("BackGround").GetComponent<UITexture> ().color);
		}
		Assert.Equal (3, seen.Distinct ().Count ());
		Assert.DoesNotContain (first, seen);
		Assert.Equal (0.04f, System.Math.Abs (seen [2].g - seen [0].g), 3);
		//a change that ends, then the next one moves step by step too
		Start ();
		ColorChange change = GameObject.Find ("BackGround").GetComponent<ColorChange> ();
		Color start = GameObject.Find ("BackGround").GetComponent<UITexture> ().color;
		// Eight copies of one colour make the target the same whichever entry the change picks.
		change.backColor = Enumerable.Repeat (new Color (start.r, start.g + 0.02f, start.b), 8).ToArray ();
		Do ("free 401");
		change.backColor = Enumerable.Repeat (new Color (start.r, 0, start.b), 8).ToArray ();
		Do ("free 404");
		// The end value is five 0.02 moves, 0.1 in all, from the first target toward g of 0.
		Assert.Equal (start.g + 0.02f - 0.1f, GameObject.Find ("BackGround").GetComponent<UITexture> ().color.g, 3);
	}

	[Fact]
	public void FpsTextShown () {
		Start ();
		Do ("free 30");
		// GUI.text is cleared before OnGUI in every step, so this is the latest frame's rate: 1 /
		// (1/60 s) shows as 60.00.
		Assert.Equal ("60.00", GUI.text);
	}

	[Fact]
	public void EachRoadFollowsTheLaneOfTheOneBefore () {
		Start ();
		Run (1);
		Transform floor = GameObject.Find ("GameRoot/floor").transform;
		List<Transform> seen = new List<Transform> ();
		List<int> scores = new List<int> ();
		for (int i = 0; i < 1600; i++) {
			// Alternating hold and free keeps the bubble's size steady while it runs.
			Do (i % 2 == 0 ? "hold 1" : "free 1");
			foreach (Transform piece in floor.children.Where (c => !seen.Contains (c))) {
				seen.Add (piece);
				scores.Add (PlayData.Score);
			}
		}
		Assert.StartsWith ("Road0_", seen [1].name);
		for (int i = 2; i < seen.Count; i++) {
			// Names are RoadK_L: index 4 is the kind digit and 6 the lane digit. The next kind
			// equals the lane, one more after kind 2: Road0_1 leads to Road1_x, Road2_1 to
			// Road2_x.
			int kind = seen [i - 1].name [4] - '0', lane = seen [i - 1].name [6] - '0';
			Assert.Equal (kind == 2 ? lane + 1 : lane, seen [i].name [4] - '0');
			// scores holds the score when each piece first appeared; Road1_2 may come only from 20
			// on.
			Assert.True (seen [i].name != "Road1_2" || scores [i] >= 20);
		}
		Assert.Contains (seen, p => p.name == "Road1_2");
		Assert.Contains (seen, p => p.name.StartsWith ("Road2_"));
	}

	[Fact]
	public void SpecialBonusIsFourForTheFirstTwiceItsIndexAfter () {
		Start ();
		foreach ((int index, int bonus) in new[] { (0, 4), (14, 28) }) {
			int before = PlayData.Score;
			Control.specialName = "special" + index;
			Control.ISSPECIAL = true;
			// One step is enough for the flags to turn into the bonus: 4 for special0, 2 × 14 = 28
			// for special14.
			Engine.Step ();
			Assert.Equal (before + bonus, PlayData.Score);
			Assert.Equal (bonus.ToString (), GameObject.Find ("UI Root/ShowSpecial/SpecialScore").GetComponent<UILabel> ().text);
		}
	}

	[Fact]
	public void ComboBreaksAfterFiftyStepsWithoutFood () {
		Start ();
		Run (1);
		KeepUntil (() => Eaten () == 5);
		// Removing the food within 600 units ahead makes the gap before the sixth bite too long
		// for a combo.
		foreach (GameObject food in Engine.objects.Where (g => g.tag == "Stuff" && g.activeInHierarchy && g.transform.position.y < Player.localPosition.y + 600)) {
			Object.Destroy (food);
		}
		KeepUntil (() => Eaten () == 6);
		Do ("tap");
		Assert.Equal ("XHR_Stand", Animation ("GameRoot/Player/PlayerXH/PlayerSpine"));
		Assert.False (Shown ("GameRoot/Player/Combo"));
	}

	[Fact]
	public void AudioPlayerKeepsIdsInBoundsAndScalesVolume () {
		Start ();
		AudioPlayer audio = AudioPlayer.instance;
		// Ids 4 and -1 are out of range and must be ignored like the other bad ids, leaving only
		// bgm playing.
		audio.playSound (4);
		audio.playSound (-1);
		audio.pauseMusic (1);
		audio.destroySound (4);
		Assert.Equal (new[] { "bgm" }, Engine.objects.Select (g => g.GetComponent<AudioSource> ()).Where (a => a != null && a.isPlaying).Select (a => a.clip.name));
		audio.sounds [1].volume = 0.8f;
		audio.setSoundVolume (0.5f);
		audio.setMusicVolume (0.2f);
		// A sound's volume is its own times the sound volume: 0.8 × 0.5 = 0.4.
		Assert.Equal (0.4f, GameObject.Find ("Music/Sound/eat").GetComponent<AudioSource> ().volume);
		Assert.Equal (0.2f, GameObject.Find ("Music/Music/bgm").GetComponent<AudioSource> ().volume);
		audio.pauseMusic (0);
		Assert.False (Playing ("Music/bgm"));
		audio.playMusic (0);
		Assert.True (Playing ("Music/bgm"));
		audio.playSound (1);
		audio.stopSound (1);
		Assert.False (Playing ("Sound/eat"));
		audio.destroyMusic (0);
		audio.destroySound (1);
		// The destroyed sources leave the engine at the end of the step; the calls after it must
		// not throw on ids whose objects are gone.
		Engine.Step ();
		Assert.False (Shown ("Music/Music/bgm") || Shown ("Music/Sound/eat"));
		audio.playMusic (0);
		audio.playSound (1);
	}
}
