/*
 * Sets TRY when a PayResult message reports success; nothing here clears it.
 */
using UnityEngine;

//安卓支付回调的对象（setCallbackClass("Music")）
public class Music : MonoBehaviour {
	public static bool TRY = false;//支付成功，重新开始

	//支付结果
	void PayResult(string result){
		if(result.Equals("success")){
			TRY = true;
		}
	}
}
