/*
 * Destroys its own GameObject once it sits below the player named in PlayData and more than 1500
 * units away from it, measured in the x-y plane of local positions.
 */
using UnityEngine;

public class CheckPlayer : MonoBehaviour {
	private  Transform Target;
	private float distance;
	// Use this for initialization
	void Start () {
		GameObject player=GameObject.Find("GameRoot/Player/" + PlayData.PlayerName);
		if(player!=null)
			Target=player.transform;
		distance=0;
	}
	
	// Update is called once per frame
	void Update () {
		if(Target!=null){
			if(this.transform.localPosition.y<Target.localPosition.y){
				if(Vector2.Distance(new Vector2(Target.localPosition.x,Target.localPosition.y),new Vector2(this.transform.localPosition.x,this.transform.localPosition.y))>1500){
					Destroy(this.transform.gameObject);
				}
			}
		}
	}
}
