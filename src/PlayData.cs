/*
 * Static game data; initData reads sound (default 1) and character (default null) from
 * PlayerPrefs.
 */
using UnityEngine;

//游戏数据
public class PlayData {
	public static int Music;//>0 声音开
	public static string PlayerName;//选取的角色
	public static int Score;//分数

	//读取菜单场景保存的数据
	public static void initData(){
		Music = PlayerPrefs.GetInt("Music", 1);
		PlayerName = PlayerPrefs.GetString("PlayerName", null);
	}
}
