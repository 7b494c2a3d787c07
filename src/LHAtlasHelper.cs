/*
 * Finds which animation entry a frame counter falls in, given each entry's length in frames. The
 * counter wraps around the summed length of all entries.
 */
using UnityEngine;

public class LHAtlasHelper{
	/// <summary>
	/// 配列からIDを特定する
	/// </summary>
	/// <returns>The animation identifier.</returns>
	/// <param name="inFrames">In frames.</param>
	/// <param name="inFrame">In frame.</param>
	public static int GetAnimId(int[] inFrames, int inFrame){
		return GetAnimId(inFrames, inFrame, GetAnimTotalFrame(inFrames));
	}
	
	public static int GetAnimId(int[] inFrames, int inFrame, int inTotalFrame){
		int ret = 0;
		
		inFrame %= inTotalFrame;
		
		// Example: lengths {3,2,4} and frame 4. 4 >= 3 leaves 1, and 1 < 2 stops the loop, so the
		// index is 1.
		foreach(int i in inFrames){
			if(inFrame >= i){
				inFrame -= i;
				ret ++;
			}else{
				break;
			}
		}
		return ret;
	}

	public static int GetAnimTotalFrame(int[] inFrames){
		int ret = 0;
		foreach(int i in inFrames){
			ret += i;
		}
		return ret;
	}
}
