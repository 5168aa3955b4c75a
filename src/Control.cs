/*
 * Drives the game's UI panels from static flags: Update reacts to Music.TRY by showing the ready
 * panel, to DEAD by showing the try-again panel after a delay, and to ISSPECIAL by showing a short
 * popup that adds bonus score. Awake gets the current Android activity, registers the Music
 * callback class with it and initialises PlayData before Start hides the panels and resets the
 * flags. Button presses arrive through OnPress, which plays a click sound and then either returns
 * to scene 0 or passes a pay call to the activity.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// UI界面控制
/// </summary>
public class Control : MonoBehaviour
{
	#region public
	/// <summary>
	/// ==========try again UI============================start==============
	/// </summary>
	public Transform TryAgain;//==========try again UI============================
	/// <summary>
	/// Matched by texture name against specialName; the array index also sets the bonus awarded in
	/// Update.
	/// </summary>
	public Texture[] Special = new Texture[15];//特殊效果按钮名字对应专属按钮分数
	public Transform ShowSpecial;//碰到特殊按钮显示的UI
	public UILabel ScoreText;//Ready界面和IOS的分数显示			
	public static bool AGAIN = false;//重新开始
	public static string specialName;//特殊按钮的名称
	public static bool ISSPECIAL = false;//禁止快速连续显示特殊UI
	public static bool GAMEBACK = false;
	public Transform Ready;//ready界面
	public Transform Player;//我的角色界面
	/// <summary>
	/// try again UI=============end=================================
	/// </summary>
	#endregion

	public GameObject Tip;//Try again等界面
	public static bool DEAD = false;//死亡标志

	private AndroidJavaObject jaro;//安卓当前Activity

	void Awake()
	{		
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		jaro = jc.GetStatic<AndroidJavaObject>("currentActivity");
		jaro.Call("setCallbackClass", new object[]{"Music"});
		PlayData.initData();//在PlayData脚本内，是最先调用的跟初始化数据相关的类		
	}

	// Use this for initialization
	void Start ()
	{
		initData ();
		//显示选取的角色
		ShowPlayer (Player);
	}
	void initData ()
	{
		//隐藏特殊功能UI
		TryAgain.gameObject.SetActive (false);
		ShowSpecial.gameObject.SetActive (false);
		Ready.gameObject.SetActive (false);

		PlayData.Score = 0;
		DEAD = false;
		AGAIN = false;
		ISSPECIAL = false ;		
	}
	//显示选取的角色
	void ShowPlayer (Transform Player)
	{
		
		for (int i = 0; i < Player.childCount; i++) {
			Player.GetChild (i).gameObject.SetActive (false);
		}
		
		if (PlayData.PlayerName != null) {
			for (int i = 0; i < Player.childCount; i++) {
				if (Player.GetChild (i).name.Equals (PlayData.PlayerName)) {
					Player.GetChild (i).gameObject.SetActive (true);
					// Setting i to childCount ends the loop after the first child whose name
					// matches.
					i = Player.childCount;
				}
			}
		} else {
			// With no chosen name the first child is shown by default, which needs at least one
			// child to exist.
			Player.GetChild (0).gameObject.SetActive (true);
		}
	}
	void ShowScore ()
	{
		//需要提交排行榜用到的分数
		ScoreText.gameObject.SetActive (true);
		ScoreText.text = PlayData.Score.ToString ();
	
	
	}
	// Update is called once per frame
	void Update ()
	{
		//重新开始游戏
		if (Music.TRY) {
			Music.TRY = false;		
			DEAD = false;
			AGAIN = true;
			TryAgain.gameObject.SetActive (false);
			GameLogic.FinishTip = false;
			Ready.gameObject.SetActive (true);
		}

		//Android Back
		if (Input.GetKeyDown (KeyCode.Escape) || Input.GetKeyDown (KeyCode.Home)) {
			PlayerPrefs.Save ();
		}
		
		//try again的UI界面
		if (GameLogic.FinishTip && !Tip.active) {
			ShowScore ();				
		} else {
			ScoreText.gameObject.SetActive (false);
		}

		//死亡后UI弹出
		if (DEAD) {
			// Cleared first so the death sound and the delayed panel fire once per death.
			DEAD = false;
            if (PlayData.Music > 0)
            {
                AudioPlayer.instance.playSound(3);
            }
			StartCoroutine (WaitTryUI (0.8f));
		}
		
		//显示特效（不会反复显示）
		if (ISSPECIAL) {
			ISSPECIAL = false;
			ShowSpecial.gameObject.SetActive (true);
			for (int i = 0; i < Special.Length; i++) {
				int TempScore=0;
				// Every matching entry is handled; index 0 awards 4 points and any other index i
				// awards i*2, so index 5 adds 10.
				if (specialName.Equals (Special [i].name)) {
					ShowSpecial.Find ("Special").GetComponent <UITexture> ().mainTexture = Special [i];					
					if (i > 0) {
						TempScore = i * 2;
						PlayData.Score += TempScore;
					} else {
						TempScore = 4;
						PlayData.Score += TempScore;
					}
					
					ShowSpecial.Find ("SpecialScore").GetComponent<UILabel> ().text = TempScore.ToString ();
					
					StartCoroutine (WaitSpecialUI(1.0f));
					
				}
			}
		}
		

	}
    public void OnPress(GameObject obj)
	{
        if (PlayData.Music > 0)
        {
            AudioPlayer.instance.playSound(0);
        }

		switch (obj.name) {				
	  //设置界面
		case "CloseTry":
			GAMEBACK = true;
			DEAD = false;
			StartCoroutine (WaitLoad(0.2f));
			break;
		//Try again 游戏界面
		case "TryButton":
			Debug.Log ("====try==");
			jaro.Call ("Pay", new object[]{"PAY_CODE_PLACEHOLDER"});
			break;
		} 
  }
	//延时加载首个场景
	IEnumerator WaitLoad (float time)
	{
		yield return new WaitForSeconds (time);
		// Loads the first scene in the build settings asynchronously.
		Application.LoadLevelAsync (0);
	}
	//try again ui按钮
	IEnumerator WaitTryUI (float time)
	{
		yield return new WaitForSeconds (time);
		TryAgain.gameObject.SetActive (true);						
		ShowPlayer (TryAgain.Find ("Player"));
	}
	IEnumerator WaitSpecialUI (float time)
	{
		yield return new WaitForSeconds (time);
		ShowSpecial.gameObject.SetActive (false);
	}
}
