using UnityEngine;

//使摄像机跟随player
public class CameraFollow : MonoBehaviour {
	GameObject target;//获取对象
	// Use this for initialization
	void Start () {
		// Looked up once. A player created or renamed later is never followed.
		target = GameObject.Find("GameRoot/Player/" + PlayData.PlayerName);
		
		if(target!=null){
			transform.localPosition=new Vector3(target.transform.localPosition.x,target.transform.localPosition.y,transform.localPosition.z);
		}else{
			Debug.Log("Target is Null ");
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(target!=null){
			// Start snaps without the +50, so the first Update lifts the camera by 50. The z value
			// is kept unchanged.
			transform.localPosition= new Vector3(target.transform.localPosition.x,target.transform.localPosition.y+50,transform.localPosition.z);//+50作为相机和角色的距离差
		}
	}
}
