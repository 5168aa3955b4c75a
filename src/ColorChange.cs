/*
 * Fades the UITexture colour between random entries of backColor: Start picks one, and after every
 * 400 frames or so Update picks a different index while ChangeColor moves each channel 0.02 per
 * frame toward it until all three channels stop moving.
 */
using UnityEngine;

public class ColorChange : MonoBehaviour {
	//背景颜色数组
	public Color[] backColor=new Color[8];
	//现在和临时颜色
	private Color tempColor=new Color();
	private Color Nowcolor=new Color();
	
	private int time;//时间
	private bool change;//是都改变的flag
	private bool randNow;//第一次随机的flag
	private bool R,G,B;//三色是否改变的flag
	private int Num;//记录上一次的颜色

	// Use this for initialization
	void Start () {
		Num=Random.Range(0,8);
		gameObject.GetComponent<UITexture>().color=backColor[Num];

		time=0;
		change=false;
		randNow=false;

		R=G=B=false;
		Nowcolor=gameObject.GetComponent<UITexture>().color;
	}
	
	// Update is called once per frame
	void Update () {
		time++;
		if(time>400){
			randNow=change=true;
			time=0;
		}
				
		if(randNow){
			int A=Random.Range(0,8);
			// Rerolls until the index differs from the previous one, so the same colour is never
			// chosen twice in a row.
			while(A==Num){
				A=Random.Range(0,8);
			}
			Num=A;
			tempColor=backColor[Num];
			randNow=false;
			R=G=B=false;
		}
		
		if(change&&!randNow)
			ChangeColor(tempColor,Nowcolor);

		if(R&&G&&B){
			change=false;
		}
	}
	
	/// <summary>
	/// Color is a struct, so Now is a copy and the result is written back to Nowcolor; a channel
	/// going from 0.5 to 0.7 takes ten frames.
	/// </summary>
	void ChangeColor(Color target,Color Now){
		if(target.r>Now.r&&Now.r<1.0f){
			Now.r=Now.r+0.02f;
		}else if(target.r<Now.r&&Now.r>0.0f){
			Now.r=Now.r-0.02f;
		}else{
			R=true;
		}
		
		if(target.g>Now.g&&Now.g<1.0f){
			Now.g=Now.g+0.02f;
		}else if(target.g<Now.g&&Now.g>0.0f){
			Now.g=Now.g-0.02f;
		}else{
			G=true;
		}
		
		if(target.b>Now.b&&Now.b<1.0f){
			Now.b=Now.b+0.02f;
		}else if(target.b<Now.b&&Now.b>0.0f){
			Now.b=Now.b-0.02f;
		}else{
			B=true;
		}
		Color tempColor=new Color(Now.r,Now.g,Now.b,1.0f);
		gameObject.GetComponent<UITexture>().color=tempColor;
		Nowcolor=tempColor;
	}
}
