/*
 * Drives a player object that climbs an endless, randomly built road: holding the mouse grows it,
 * releasing shrinks it, touching a "Side" collider or shrinking to zero ends the run, and touching
 * "Stuff" builds a combo and the score. Start resets the fields, places the first segment, stacks
 * 20 pairs of line clones and plays a tip animation whose completion sets FinishTip. After that, a
 * click in Update starts the run. Each running frame moves the player up, recycles lines, appends
 * road, and updates scale and the combo and idle counters. Static flags on Control (AGAIN, DEAD,
 * ISSPECIAL) and PlayData.Score carry restart, death and pickup results to and from other code.
 */
using UnityEngine;
using Spine;

public class GameLogic : MonoBehaviour {

	public GameObject ShowTip;
	public Transform Alpha;
	public GameObject[] Floor = new GameObject[1];
	public GameObject floor;

	/// <summary>
	/// Line[0] is the left-line template and Line[1] the right one; both must be set for
	/// initLineRoad to clone them.
	/// </summary>
	public GameObject[] Line = new GameObject[2];
	public GameObject line;
	/// <summary>
	/// Gives the first right line's position and rotation; the left lines mirror its x and its
	/// rotation's z.
	/// </summary>
	public GameObject linePosition;

	private float PlayerScale;
	/// <summary>
	/// Counts recycled line pairs modulo 20, so index CheckLineNum-1 is the pair most recently
	/// moved to the top.
	/// </summary>
	private int CheckLineNum;

	private bool GAMERUN;
	private bool Crash;
	public float SpeedUp;
	public float SpeedDown;
	/// <summary>
	/// Pushed into AnimatedAlpha on Alpha, and only changed while PlayerScale is above 1.
	/// </summary>
	private float alpha;
	public float SpeedPlay;

	public GameObject BackGround;

	private GameObject[] Road = new GameObject[4];

	private int Combo;
	/// <summary>
	/// Frames counted while Combo is above zero; it goes back to 0 when a pickup arrives within 50
	/// frames.
	/// </summary>
	private int comboTime;
	private int lastCombo;

	/// <summary>
	/// Static gate for the first click, set only by the Complete callbacks of the tip and countdown
	/// animations.
	/// </summary>
	public static bool FinishTip = false;

	public Transform Ready;

	// Road0-Left Right;
	public GameObject[] Road0 = new GameObject[2];
	// Road1-Left Middle Right
	public GameObject[] Road1 = new GameObject[3];
	// Road2-Left Right
	public GameObject[] Road2 = new GameObject[2];

	/// <summary>
	/// Ring of 20 right and left line clones, recycled from below the player to above it.
	/// </summary>
	private GameObject[] LineR = new GameObject[20];
	private GameObject[] LineL = new GameObject[20];

	private int RoadNum;

	public GameObject ComboPritical;

	/// <summary>
	/// Frames run since the last pickup; OnTriggerEnter and BubbleDead reset it.
	/// </summary>
	private int FoodNum;

	private string eyeAction;

	/// <summary>
	/// NextRoad picks the group (0 to 2) the next segment comes from. DeadRoad sets the restart
	/// scale: 1 gives 1.0, anything else gives 0.5.
	/// </summary>
	private int NextRoad, DeadRoad;

	private void ShowCombo(){
		GameObject combo = getCloneCombo (ComboPritical);
		// Sorting order 6 draws the effect above the Spine objects, which use 5.
		combo.renderer.sortingOrder = 6;
	}
	void Start () {
		Debug.Log ("Game");
		initData ();
		transform.localPosition = new Vector3 (0, 2300, 0);
		transform.localScale = new Vector3 (PlayerScale, PlayerScale, PlayerScale);

		Alpha.gameObject.GetComponent<AnimatedAlpha> ().alpha = alpha;

		PlayerHappy (true);

		// With no segment under floor, one is cloned at the player's start; otherwise the existing
		// last child is the anchor. RoadNum becomes 1 either way, which enables CheckRoadDistance.
		if (floor.transform.childCount == 0) {
			Road [0] = getCloneFloor (Floor [0]);	
			Road [0].transform.localPosition = transform.localPosition;
			RoadNum++;
		} else {
			RoadNum++;
			Debug.Log ("Have Something");
		}
		
		NextRoad = 0;

		initLineRoad ();

		FinishTip = false;



		ShowStartGameTip ();

		eyeAction = CheckActionName ();
		string action = eyeAction + "_Stand";
		ShowPlayerSpine (transform.Find("PlayerSpine").gameObject, action, true);
	}

	private string CheckActionName(){
		string Action = null;
		// Maps the name's suffix after its sixth character to a Spine animation prefix. An
		// unmatched suffix returns null, and later concatenation yields plain "_Stand". Names
		// shorter than six characters throw.
		switch (transform.name.Substring(6)) {
		case "XH":
			Action = "XHR";
			break;
		case "MD":
			Action = "MGDZ";
			break;
		case "BF":
			Action = "BFX";
			break;
		case "IM":
			Action = "GTX";
			break;
		case "ZZ":
			Action = "ZZX";
			break;
		case "G":
			Action = "LJR";
			break;
		}
		return Action;
	}

	private void ShowPlayerSpine(GameObject eye, string action, bool loop){
		SkeletonAnimation showEye = eye.GetComponent<SkeletonAnimation> ();
		showEye.renderer.sortingOrder = 5;
		// The reset, clear and setup-pose steps drop any running animation before track 0 plays,
		// so a one-shot clip starts from its first frame.
		showEye.Reset ();
		showEye.state.ClearTracks ();
		showEye.skeleton.SetToSetupPose ();
		showEye.state.SetAnimation (0, action, loop);
	}

	private void ShowStartGameTip(){
		SkeletonAnimation showTip = ShowTip.GetComponent<SkeletonAnimation> ();
		showTip.renderer.sortingOrder = 5;
		showTip.Reset ();
		showTip.state.ClearTracks ();
		showTip.skeleton.SetToSetupPose ();
		showTip.state.SetAnimation (0, "tip", false);
		// Completion of the tip clip is the only thing that allows the first click in Update.
		showTip.state.Complete += delegate(Spine.AnimationState state, int trackIndex, int loopCount) {	
			FinishTip = true;
		};
	}

	private void RestartGame(){
		alpha = 0.0f;
		// ScaleDown sets DeadRoad to 2, so a player that shrank to death restarts at half scale.
		if (DeadRoad == 1) {
			PlayerScale = 1.0f;
		} else {
			PlayerScale = 0.5f;
		}
		Combo = 0;
		comboTime = 0;
		lastCombo = 0;
		transform.localScale = new Vector3 (PlayerScale, PlayerScale, PlayerScale);
		Alpha.gameObject.GetComponent<AnimatedAlpha> ().alpha = alpha;
		PlayerHappy (true);

		SkeletonAnimation showReady = Ready.GetComponent<SkeletonAnimation> ();
		showReady.renderer.sortingOrder = 5;
		showReady.Reset ();
		showReady.state.ClearTracks ();
		showReady.skeleton.SetToSetupPose ();
		showReady.state.SetAnimation (0, "321", false);
		// The countdown's end returns the flags to idle so the next click starts a run, and it
		// hides the countdown object.
		showReady.state.Complete += delegate(Spine.AnimationState state, int trackIndex, int loopCount) {	
			GAMERUN = false;
			Crash = false;
			FinishTip = true;
			Ready.gameObject.SetActive(false);
		};
		eyeAction = CheckActionName ();
		string action = eyeAction + "_Stand";
		ShowPlayerSpine (transform.Find("PlayerSpine").gameObject, action, true);
	}

	private void PlayerHappy(bool happy){
		// Exactly one of the two face children is active at a time.
		transform.Find ("Action/Happy").gameObject.SetActive (happy);
		transform.Find ("Action/Dead").gameObject.SetActive (!happy);
	}

	private void initData(){
		NextRoad = 0;
		RoadNum = 0;
		ShowTip.gameObject.SetActive (true);
		GAMERUN = false;
		Crash = false;
		alpha = 0;
		PlayerScale = 1;
		CheckLineNum = 0;
		Combo = 0;
		comboTime = 0;
		lastCombo = 0;
		FoodNum = 0;
		for (int i = 0; i < Road.Length; i++) {
			Road [i] = null;
		}

		for (int i = 0; i < LineR.Length; i++) {
			LineR [i] = null;
			LineL [i] = null;
		}
	}

	/// <summary>
	/// Stacks pairs 60 units apart. For example, linePosition (200,0,0) gives right lines at
	/// (200,0,0), (200,60,0) and so on, and left lines at (-200,0,0), (-200,60,0) and so on.
	/// </summary>
	private void initLineRoad(){
		for (int i = 0; i < LineR.Length; i++) {
			if (Line[0] != null && Line[1] != null) {
				LineR [i] = getCloneLine (Line [1], true);
				LineL [i] = getCloneLine (Line [0], false);
			}
			if(i == 0){
				LineR [i].transform.localPosition = linePosition.transform.localPosition;
				LineL [i].transform.localPosition = new Vector3 (-linePosition.transform.localPosition.x, linePosition.transform.localPosition.y, linePosition.transform.localPosition.z);
			}else{
				LineR [i].transform.localPosition=LineR[i-1].transform.localPosition+new Vector3(0,60,0);
				LineL [i].transform.localPosition=LineL[i-1].transform.localPosition+new Vector3(0,60,0);
			}
		}
	}

	private GameObject getCloneCombo(GameObject target){
		GameObject clone = (GameObject)Instantiate (target);
		clone.SetActive (true);
		// The parent is the player's parent, so later changes to the player's scale and movement
		// don't carry over to the effect; the scale is copied once.
		clone.transform.parent = transform.parent;
		clone.transform.localPosition = transform.localPosition + new Vector3 (0, 500, 0);
		clone.transform.localScale = transform.localScale;
		clone.name = target.name;
		return clone;
	}

	//general floor;
	private GameObject getCloneFloor(GameObject target){
		// The clone takes floor's own local position; callers that place segments override it.
		GameObject clone = (GameObject)Instantiate (target);
		clone.SetActive (true);
		clone.transform.parent = floor.transform;
		clone.transform.localPosition = floor.transform.localPosition;
		clone.transform.localScale = floor.transform.localScale;
		clone.name = target.name;
		return clone;
	}

	// general line;
	private GameObject getCloneLine(GameObject target, bool rotate){
		GameObject clone = (GameObject)Instantiate (target);
		clone.SetActive (true);
		clone.transform.parent = line.transform;
		clone.transform.localPosition = line.transform.localPosition;
		if(rotate){
			clone.transform.rotation = linePosition.transform.rotation;
		}else{
			// With only a z rotation, negating the quaternion's z component gives the opposite
			// angle, mirroring the right line.
			clone.transform.rotation = new Quaternion(linePosition.transform.rotation.x, linePosition.transform.rotation.y, -linePosition.transform.rotation.z, linePosition.transform.rotation.w);
		}
		clone.transform.localScale = floor.transform.localScale;
		clone.name = target.name;
		return clone;
	}

	// check clone line distance
	private void CheckLineShow(){
		for (int i = 0; i < LineR.Length; i++) {
			// Only the left line's distance is tested, and Vector2.Distance ignores z. A pair is
			// moved once it is more than 600 units away and below the player.
			if(LineR[i] != null && LineL[i] != null && (Vector2.Distance(transform.localPosition,  LineL [i].transform.localPosition) > 600)){
				// show next line
				if(transform.localPosition.y > LineL[i].transform.localPosition.y){
					// Once all 20 pairs have been moved, index 19 is the top pair. For example,
					// the first recycled pair (0) goes 60 above pair 19, and the next (1) goes
					// above pair 0.
					if(CheckLineNum == 0){
						LineL [i].transform.localPosition = LineL [LineL.Length - 1].transform.localPosition + new Vector3 (0, 60, 0);
						LineR [i].transform.localPosition = LineR [LineR.Length - 1].transform.localPosition + new Vector3 (0, 60, 0);
					}else{
						LineL [i].transform.localPosition = LineL [CheckLineNum-1].transform.localPosition + new Vector3 (0, 60, 0);
						LineR [i].transform.localPosition = LineR [CheckLineNum-1].transform.localPosition + new Vector3 (0, 60, 0);
					}
					CheckLineNum++;
					if(CheckLineNum == LineL.Length){
						CheckLineNum = 0;
					}
				}
			}
		}
	}

	// check clone road distance
	private void CheckRoadDistance(){
		if(RoadNum >0){
			int child = floor.transform.childCount;
			// child is read before cloning, so child-1 still names the previous last segment after
			// the new clone is appended. At most one segment is added per frame.
			if(Vector2.Distance(floor.transform.GetChild(child-1).localPosition, transform.localPosition) < 1000){
				GameObject RoadClone = null;
				if( NextRoad == 0){
					// Groups chain by side: NextRoad becomes the chosen index, except for Road2,
					// where index 0 or 1 gives 1 or 2. Below a score of 20, Road1's third piece is
					// never picked.
					int RoadNext = Random.Range(0, 2);
					RoadClone = getCloneFloor(Road0[RoadNext]);
					NextRoad = RoadNext;
				}else if(NextRoad == 1){
					int RoadNext = Random.Range(0, 3);
					if(PlayData.Score < 20){
						RoadNext = Random.Range(0, 2);
					}
					RoadClone = getCloneFloor(Road1[RoadNext]);
					NextRoad = RoadNext;
				}else if(NextRoad == 2){
					int RoadNext = Random.Range(0, 2);
					RoadClone = getCloneFloor(Road2[RoadNext]);
					NextRoad = RoadNext + 1;
				}
				RoadNum ++;
				// Each segment's "Position" child marks where the following segment begins,
				// relative to it.
				RoadClone.transform.localPosition = floor.transform.GetChild(child-1).localPosition + floor.transform.GetChild(child-1).Find("Position").localPosition;
			} 
		}
	}

	void Update () {
		// Starting needs all of these: idle, not crashed, no pending restart, and the tip
		// finished.
		if(Input.GetMouseButtonDown(0) && !GAMERUN && !Crash && !Control.AGAIN && FinishTip){
			GAMERUN = true;
			ShowTip.gameObject.SetActive(false);
		}

		if(Control.AGAIN){
			Control.AGAIN = false;
			Control.DEAD = false;
			RestartGame();
		}

		if(GAMERUN){
			// Moves a fixed SpeedPlay per frame in world space, so speed depends on frame rate.
			transform.position = new Vector3(transform.position.x, transform.position.y + SpeedPlay, transform.position.z);
			CheckLineShow();
			CheckRoadDistance();
			FoodNum++;
		}
		//press mouse -> player grows; mouse up -> player shrinks;
		if(GAMERUN && !Input.GetMouseButton(0)){
			ScaleDown();
		}
		if(Input.GetMouseButton(0) && GAMERUN){
			ScaleUp();
		}
		// get combo show action
		if(Combo > 0){
			comboTime++;
			if(lastCombo == 0){
				lastCombo = Combo;
			}else if(Combo > lastCombo && comboTime < 50){
				lastCombo = Combo;
				comboTime = 0;
				// show happy action
				if(Combo % 6 == 0){
					Debug.Log("Show====");
					ShowCombo();
					string action = eyeAction + "_Happy";
					ShowPlayerSpine (transform.Find("PlayerSpine").gameObject, action, false);
					if(PlayData.Music > 0){
						AudioPlayer.instance.playSound(2);
					}
				}
			}else if(Combo > lastCombo && comboTime >= 50){
				Combo = 0;
				lastCombo = Combo;
				comboTime = 0;
				string action = eyeAction + "_Stand";
				ShowPlayerSpine (transform.Find("PlayerSpine").gameObject, action, true);
			}
		}
		// don't get stuff show dead
		if(FoodNum > 0 && FoodNum > 200){
			PlayerHappy(false);
		}else if(FoodNum > 0 && FoodNum > 300 && FoodNum < 400){
			PlayerHappy(true);
			FoodNum = 0;
		}else if(FoodNum < 200 && !Crash){
			PlayerHappy(true);
		}
	}

	private void ScaleDown(){
		// Lerp with t 0.35 toward PlayerScale - SpeedDown subtracts 0.35×SpeedDown each frame; for
		// example, a SpeedDown of 0.02 subtracts 0.007.
		PlayerScale = Mathf.Lerp(PlayerScale, PlayerScale - SpeedDown, 0.35f);
		if(PlayerScale <= 0){
			PlayerScale = 0;
			DeadRoad = 2;
			BubbleDead();
		}
		if(PlayerScale - 1 > 0){
			// Alpha moves 20% toward (scale - 0.5)/2; for example, at scale 1.5 the target is 0.5.
			// It is floored at 0.
			alpha = Mathf.Lerp(alpha, (PlayerScale - 0.5f)/2, 0.2f);
			if(alpha <= 0){
				alpha = 0;
			}
			Alpha.gameObject.GetComponent<AnimatedAlpha> ().alpha = alpha;
		}
		transform.localScale = new Vector3 (PlayerScale, PlayerScale, PlayerScale);
	}

	private void ScaleUp(){
		// Adds 0.35×SpeedUp each frame with no upper limit on scale; alpha is capped at 1, which
		// is its target at scale 2.5.
		PlayerScale = Mathf.Lerp(PlayerScale, PlayerScale + SpeedUp, 0.35f);
		if(PlayerScale - 1 > 0){
			alpha = Mathf.Lerp(alpha, (PlayerScale - 0.5f)/2, 0.2f);
			if(alpha >= 1){
				alpha = 1;
			}
			Alpha.gameObject.GetComponent<AnimatedAlpha> ().alpha = alpha;
		}
		transform.localScale = new Vector3 (PlayerScale, PlayerScale, PlayerScale);
	}

	private void BubbleDead(){
		FoodNum = 0;
		Combo = 0;
		comboTime = 0;
		Crash = true;
		GAMERUN = false;
		PlayerHappy (false);
		string action = eyeAction + "_Scale";
		ShowPlayerSpine (transform.Find("PlayerSpine").gameObject, action, false);
		// Control.DEAD carries the death outward; Crash blocks restarting by click until the
		// countdown clears it.
		Control.DEAD = true;
	}

	private void CheckDeadRoad(GameObject dead){
		// The segment's name decides the result: characters from index 6 on when the player is
		// above the segment, otherwise the character at index 4. "0" or "1" gives 1, and anything
		// else gives 2.
		if (transform.localPosition.y > dead.transform.localPosition.y) {
			if (dead.name.Substring (6).Equals ("0") || dead.name.Substring (6).Equals ("1")) {
				DeadRoad = 1;
			} else {
				DeadRoad = 2;
			}
		}else{
			if (dead.name.Substring (4, 1).Equals ("0") || dead.name.Substring (4, 1).Equals ("1")) {
				DeadRoad = 1;
			} else {
				DeadRoad = 2;
			}
		}
	}

	void OnTriggerEnter(Collider other) {
		if (other.collider.tag.Equals ("Side")) {
			// The collider's grandparent is the road segment that CheckDeadRoad inspects.
			CheckDeadRoad(other.transform.parent.parent.gameObject);
			Debug.Log ("====DeadRoad==" + DeadRoad);
			BubbleDead();
		} else if (other.collider.tag.Equals ("Stuff")) {
			if(PlayData.Music > 0){
				AudioPlayer.instance.playSound(1);
			}
			FoodNum = 0;
			Combo++;
			Debug.Log("Combo=="+Combo);
			// A texture with that exact name adds a point. Any other texture instead flags a
			// special pickup and passes its name through Control.
			if(other.transform.GetComponent<UITexture>().mainTexture.name.Equals("yuan")){
				PlayData.Score++;
			}else{
				Control.ISSPECIAL = true;
				Control.specialName = other.transform.GetComponent<UITexture>().mainTexture.name;
			}
			// Deactivating the pickup stops it from triggering again.
			other.gameObject.SetActive(false);
		}
	}
}
