using UnityEngine;

/// <summary>
/// Records an analytics point with its values as a Flurry event named after the point.
/// </summary>
public class FlurryRecordManager
{
	private static FlurryRecordManager Instance;

	public static FlurryRecordManager GetInstance()
	{
		if(Instance == null) Instance = new FlurryRecordManager();
		return Instance;
	}

	public void Record(Param.FlurryPoint inPoint, UnityScript.Lang.Array inValues)
	{
		string[] values = new string[inValues.length];
		for(int i = 0; i < values.Length; i++)
		{
			values[i] = inValues[i].ToString();
		}
		FlurryManager.logEvent(inPoint.ToString(), values);
	}
}
