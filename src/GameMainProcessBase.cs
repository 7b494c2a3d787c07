using UnityEngine;
using System.Collections;

/// <summary>
/// Common base of the menu screens that show coins, equip items and send hearts. The item window
/// calls _setItem and setCoin back on its owner, and FacebookController's request dialog reaches
/// SendHeart by SendMessage.
/// </summary>
public class GameMainProcessBase : MonoBehaviour
{
	public virtual void Start()
	{
	}

	public virtual void Main()
	{
	}

	public virtual void setCoin()
	{
	}

	public virtual void _setItem(int index)
	{
	}

	protected virtual IEnumerator SendHeart(string url)
	{
		yield break;
	}
}
