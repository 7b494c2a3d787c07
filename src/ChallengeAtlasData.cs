using UnityEngine;

// One atlas sprite entry of the challenge screen; the same shape as TDUIAtlasData.
[System.Serializable]
public class ChallengeAtlasData : TDUIAtlasData
{
}
