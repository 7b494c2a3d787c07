using UnityEngine;

// One atlas sprite entry of the world map (the ticket counter); the same shape as TDUIAtlasData.
[System.Serializable]
public class GameMapAtlasData : TDUIAtlasData
{
}
