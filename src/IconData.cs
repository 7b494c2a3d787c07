/*
 * Holds one selectable icon's button, positions and six master ids, with a purchase-cost array per
 * slot that is created on first use.
 */
using UnityEngine;
using System;

[Serializable]
public class IconData
{
	private SelectIconManager _selectIconManager;

	public UIButton btnMainIcon;

	public Vector3 mainPos;

	public int[] masterIds;

	public Vector3[] subPos;

	private int[] _buyCost;

	public IconData()
	{
		masterIds = new int[6];
	}

	public virtual void setSelectIconManager(SelectIconManager inSelectIconManager)
	{
		_selectIconManager = inSelectIconManager;
	}

	public virtual void setCost(int index, int inCost)
	{
		if (_buyCost == null)
		{
			// The cost array is sized from masterIds on the first setCost call, so setCost must
			// run before any getCost.
			_buyCost = new int[masterIds.Length];
		}
		_buyCost[index] = inCost;
	}

	public virtual int getCost(int index)
	{
		return _buyCost[index];
	}
}
