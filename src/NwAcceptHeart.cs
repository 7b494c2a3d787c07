/*
 * Coroutine that sends the heart-accept command through NwBase's shared request path, or finishes
 * at once when network loading is off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



public class NwAcceptHeart : NwBase {
	
	public IEnumerator download()
	{
		if(NwDefine.IsLoadFromNetwork == false)
		{
			_is_end = true;
			yield break;
		}
		// exec sets _is_end when it completes, so this loop exits after the first finished
		// request. The form is rebuilt before each exec.
		while(true)
		{
			_command = NwDefine.CMD_HEART_ACCEPT;
			CreatePostData();
			yield return StartCoroutine(exec());
			if(isEnd() == true)
			{
				break;
			}
		}
	}
}
