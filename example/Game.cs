// The start: does the host's part. Builds the game's scene in code, as loading the Unity scene would, and runs frames from typed commands.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Game {
	/// <summary>
	/// Order matters: Player returns the first of these found active under GameRoot/Player, and
	/// Main accepts only these names as its first argument.
	/// </summary>
	public static readonly string[] Players = { "PlayerXH", "PlayerMD", "PlayerBF", "PlayerIM", "PlayerZZ", "PlayerG" };
	const string Usage = "commands: hold N | free N | tap | press NAME | key Escape|Home";
	/// <summary>
	/// One shared texture for the first three food boxes of every road piece that has food.
	/// </summary>
	static Texture Yuan = new Texture { name = "yuan" };

	static void Main (string[] args) {
		// At most two arguments are checked and any more are ignored: the first must be one of
		// Players and the second exactly 0 or 1, so "PlayerMD 2" prints the usage and ends.
		if ((args.Length > 0 && !Players.Contains (args [0])) || (args.Length > 1 && args [1] != "0" && args [1] != "1")) {
			Console.WriteLine ("usage: dotnet run --project example -- [" + string.Join ("|", Players) + "] [0|1]");
			return;
		}
		//as the menu scene saved them
		PlayerPrefs.SetString ("PlayerName", args.Length > 0 ? args [0] : "PlayerXH");
		// int.Parse cannot fail here, since the check above lets only "0" or "1" through.
		PlayerPrefs.SetInt ("Music", args.Length > 1 ? int.Parse (args [1]) : 1);
		// The preferences are set before the scene exists, and one step runs before the first
		// screen, because scripts get Awake and Start only inside Engine.Step.
		Build ();
		Engine.Step ();
		Console.WriteLine (Screen ());
		string line;
		// Runs until standard input ends; each line prints either the resulting screen or the
		// usage.
		while ((line = Console.ReadLine ()) != null) {
			Console.WriteLine (Command (line));
		}
	}

	// one command: what the screen shows after it, or the usage
	public static string Command (string line) {
		// Empty entries are dropped, so extra spaces are allowed, and a blank line has no words
		// and gets the usage.
		string[] w = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		int n;
		KeyCode key;
		// held keeps its value after the command and carries into later steps; a count of zero or
		// less runs no step and only reports the screen, and GetMouseButtonDown is true only on
		// the first step where held turns from false to true.
		if (w.Length == 2 && (w [0] == "hold" || w [0] == "free") && int.TryParse (w [1], out n)) {
			Input.held = w [0] == "hold";
			for (int i = 0; i < n; i++) {
				Engine.Step ();
			}
		} else if (w.Length == 1 && w [0] == "tap") {
			// Held for one step and released for the next, so scripts see a single press through
			// GetMouseButtonDown on the first step, and the frame count advances by two.
			Input.held = true;
			Engine.Step ();
			Input.held = false;
			Engine.Step ();
		} else if (w.Length == 2 && w [0] == "press") {
			//NGUI sends the tapped button to Control
			GameObject button = GameObject.Find (w [1]);
			if (button == null) {
				return "no button " + w [1] + " shown";
			}
			// The button object itself is the message value that Control's OnPress receives, and
			// one step then runs so its results appear in the printed screen.
			GameObject.Find ("UI Root").SendMessage ("OnPress", button);
			Engine.Step ();
		} else if (w.Length == 2 && w [0] == "key" && Enum.TryParse (w [1], out key)) {
			Input.keys.Add (key);
			Engine.Step ();
		} else {
			return Usage;
		}
		return Screen ();
	}

	public static GameObject Player () {
		// Null when no player object is active, and Screen then fails on it.
		return Players.Select (p => GameObject.Find ("GameRoot/Player/" + p)).FirstOrDefault (p => p != null);
	}

	public static string Screen () {
		// Once a level has been loaded, loadedLevel is 0 or more and the built scene has been
		// unloaded, so only the step and the level index are reported; Build sets the index back
		// to -1.
		if (Application.loadedLevel >= 0) {
			return "step " + Engine.frame + " level " + Application.loadedLevel;
		}
		Transform player = Player ().transform;
		// Names the active ones among these without their first path part, so "UI Root/TryAgain"
		// becomes "TryAgain".
		string shown = string.Join (",", new[] { "GameRoot/ShowTip", "UI Root/Ready", "UI Root/TryAgain", "UI Root/ShowSpecial" }
			.Where (p => GameObject.Find (p) != null).Select (p => p.Substring (p.IndexOf ('/') + 1)));
		GameObject special = GameObject.Find ("UI Root/ShowSpecial/SpecialScore");
		GameObject score = GameObject.Find ("UI Root/ScoreText");
		Color bg = GameObject.Find ("BackGround").GetComponent<UITexture> ().color;
		// y has no decimals and scale has two; the face reads Dead whenever Action/Happy is
		// inactive, and fps is the text drawn through GUI.TextField this step, or empty if nothing
		// was drawn.
		return "step " + Engine.frame + " " + player.name + " y " + player.localPosition.y.ToString ("F0") + " scale " + player.localScale.x.ToString ("F2")
			+ " face " + (player.Find ("Action/Happy").gameObject.active ? "Happy" : "Dead")
			+ " anim " + player.Find ("PlayerSpine").GetComponent<SkeletonAnimation> ().state.animation + " score " + PlayData.Score
			+ (score != null ? " text " + score.GetComponent<UILabel> ().text : "") + " shown " + shown
			+ (special != null ? "(" + special.GetComponent<UILabel> ().text + ")" : "")
			+ " camera " + GameObject.Find ("Camera").transform.localPosition.y.ToString ("F0")
			+ " bg " + bg.r.ToString ("F2") + "," + bg.g.ToString ("F2") + "," + bg.b.ToString ("F2") + " fps " + GUI.text;
	}

	/// <summary>
	/// With a null parent the object is a root; x and y are local to the parent.
	/// </summary>
	static GameObject Make (string name, GameObject parent, float x = 0, float y = 0) {
		GameObject g = new GameObject (name);
		if (parent != null) {
			g.transform.parent = parent.transform;
		}
		g.transform.localPosition = new Vector3 (x, y, 0);
		return g;
	}

	static T Add<T> (string name, GameObject parent) where T : Component, new() {
		return Make (name, parent).AddComponent<T> ();
	}

	/// <summary>
	/// An inactive root used as a prototype: Find does not return it and its scripts do not awake,
	/// so the scripts that need it are handed it directly.
	/// </summary>
	static GameObject Template (string name) {
		GameObject g = Make (name, null);
		g.SetActive (false);
		return g;
	}

	static GameObject Spine (string name, GameObject parent) {
		GameObject g = Make (name, parent);
		g.AddComponent<Renderer> ();
		g.AddComponent<SkeletonAnimation> ();
		return g;
	}

	static GameObject Box (string name, GameObject parent, string tag, float x, float y, float width, float height) {
		GameObject g = Make (name, parent, x, y);
		g.tag = tag;
		// The size is the full width and height of a box centred on the object, as
		// Collider.Overlaps uses it.
		g.AddComponent<Collider> ().size = new Vector3 (width, height, 0);
		return g;
	}

	// a road piece: where the next one starts, its sides two levels down, its food (the last one special), CheckPlayer
	static GameObject Piece (string name, float length, Texture special) {
		GameObject piece = Template (name);
		piece.AddComponent<CheckPlayer> ();
		Make ("Position", piece, 0, length);
		GameObject sides = Make ("Sides", piece);
		// For a 400-long piece each side sits at x -110 or 110 and spans y 0 to 400.
		Box ("Left", sides, "Side", -110, length / 2, 20, length);
		Box ("Right", sides, "Side", 110, length / 2, 20, length);
		for (int i = 0; special != null && i < 4; i++) {
			// Food lies at y 50, 150, 250 and 350; only Food3 gets the special texture, and a
			// piece with no special (Floor_0) gets no food at all.
			Box ("Food" + i, piece, "Stuff", 0, 50 + 100 * i, 20, 20).AddComponent<UITexture> ().mainTexture = i < 3 ? Yuan : special;
		}
		return piece;
	}

	static AudioPlayer.AudioSet Sound (string name, bool music) {
		// Music loops with a 60-second clip; a 0.1-second sound stays isPlaying for about 6 steps
		// of 1/60 s.
		return new AudioPlayer.AudioSet { clip = new AudioClip { name = name, length = music ? 60 : 0.1f }, loop = music, playOnAwake = music };
	}

	// the game scene, with the names the scripts look up
	public static void Build () {
		// Unloading first lets Build be called again for a fresh scene; loadedLevel -1 marks the
		// built scene for Screen, and held is reset so no press carries over.
		Engine.Unload ();
		Application.loadedLevel = -1;
		Input.held = false;
		// Control gets all 15 textures, while the road pieces take only the first seven, one each,
		// by their index in roads.
		Texture[] specials = Enumerable.Range (0, 15).Select (i => new Texture { name = "special" + i }).ToArray ();

		GameObject ui = Make ("UI Root", null);
		Control control = ui.AddComponent<Control> ();
		GameObject tryAgain = Make ("TryAgain", ui);
		GameObject icons = Make ("Player", tryAgain);
		foreach (string p in Players) {
			Make (p, icons);
		}
		Make ("TryButton", tryAgain);
		Make ("CloseTry", tryAgain);
		GameObject showSpecial = Make ("ShowSpecial", ui);
		Add<UITexture> ("Special", showSpecial);
		Add<UILabel> ("SpecialScore", showSpecial);
		control.TryAgain = tryAgain.transform;
		control.Tip = tryAgain;
		control.Special = specials;
		control.ShowSpecial = showSpecial.transform;
		control.ScoreText = Add<UILabel> ("ScoreText", ui);
		control.Ready = Spine ("Ready", ui).transform;

		GameObject music = Make ("Music", null);
		music.AddComponent<Music> ();
		AudioPlayer audio = music.AddComponent<AudioPlayer> ();
		audio.sounds = new[] { "button", "eat", "combo", "dead" }.Select (s => Sound (s, false)).ToList ();
		audio.musics = new List<AudioPlayer.AudioSet> { Sound ("bgm", true) };

		GameObject camera = Make ("Camera", null);
		camera.AddComponent<CameraFollow> ();
		camera.AddComponent<FPS> ();
		GameObject background = Make ("BackGround", null);
		background.AddComponent<UITexture> ();
		// Eight colours; for example i = 0 gives 0.10,0.90,0.25 and i = 1 gives 0.20,0.80,0.75,
		// with blue alternating between 0.25 and 0.75.
		background.AddComponent<ColorChange> ().backColor = Enumerable.Range (0, 8).Select (i => new Color (0.1f + i / 10f, 0.9f - i / 10f, 0.25f + i % 2 * 0.5f)).ToArray ();

		GameObject root = Make ("GameRoot", null);
		GameObject players = Make ("Player", root);
		control.Player = players.transform;
		GameObject floor = Make ("floor", root), line = Make ("line", root);
		GameObject linePosition = Make ("linePosition", root, 130, 2000);
		linePosition.transform.rotation = new Quaternion (0, 0, 0.1f, 1);
		GameObject showTip = Spine ("ShowTip", root);
		GameObject alpha = Make ("Alpha", root);
		alpha.AddComponent<UITexture> ();
		alpha.AddComponent<AnimatedAlpha> ();

		//Road0: 2 pieces, Road1: 3, Road2: 2, named "Road<kind>_<lane>"
		GameObject start = Piece ("Floor_0", 2400, null);
		List<GameObject> roads = new List<GameObject> ();
		// Seven pieces in all, so roads holds Road0 at 0-1, Road1 at 2-4 and Road2 at 5-6, the
		// ranges taken below.
		int[] lanes = { 2, 3, 2 };
		for (int kind = 0; kind < 3; kind++) {
			for (int lane = 0; lane < lanes [kind]; lane++) {
				roads.Add (Piece ("Road" + kind + "_" + lane, 400, specials [roads.Count]));
			}
		}
		GameObject combo = Template ("Combo");
		combo.AddComponent<Renderer> ();
		combo.AddComponent<CheckPlayer> ();
		GameObject[] lines = { Template ("LineL"), Template ("LineR") };

		// Every character gets its own GameLogic, but all of them share the same tip, alpha,
		// floor, line, background and road objects.
		foreach (string name in Players) {
			GameObject player = Make (name, players);
			// A 100 by 100 box, which meets the food and side boxes through the engine's trigger
			// check.
			player.AddComponent<Collider> ().size = new Vector3 (100, 100, 0);
			Spine ("PlayerSpine", player);
			GameObject action = Make ("Action", player);
			Make ("Happy", action);
			Make ("Dead", action);
			GameLogic logic = player.AddComponent<GameLogic> ();
			logic.ShowTip = showTip;
			logic.Alpha = alpha.transform;
			logic.Floor [0] = start;
			logic.floor = floor;
			logic.Line = lines;
			logic.line = line;
			logic.linePosition = linePosition;
			// Chained assignment: both speeds are 0.02.
			logic.SpeedUp = logic.SpeedDown = 0.02f;
			logic.SpeedPlay = 10;
			logic.BackGround = background;
			logic.Ready = control.Ready;
			logic.Road0 = roads.GetRange (0, 2).ToArray ();
			logic.Road1 = roads.GetRange (2, 3).ToArray ();
			logic.Road2 = roads.GetRange (5, 2).ToArray ();
			logic.ComboPritical = combo;
		}
	}
}
