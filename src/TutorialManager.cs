using UnityEngine;

// The tutorial step kept in the save data; NONE when no step has been reached.
public class TutorialManager
{
	public enum PROGRESS
	{
		NONE,
	}
}
