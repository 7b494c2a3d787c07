// Stand-in for the EZ GUI controls and their input (IUIObject, POINTER_INFO, UIButton,
// UITextField, UIListItemContainer, UIScrollList, UIManager). The kit is not served by a registry.
// A click reaches the game only the way the game wires it: the control's value-changed delegate
// is called when the pointer event matches whenToInvoke, if the control is enabled and the
// UIManager's counted input lock is free. The host (or a test) presses and releases a control
// through UIManager.Press / Release.
using System.Collections.Generic;
using UnityEngine;

public delegate void EZValueChangedDelegate(IUIObject obj);

public struct POINTER_INFO
{
	public enum INPUT_EVENT { NO_CHANGE, PRESS, DRAG, TAP, RELEASE, RELEASE_OFF, MOVE, MOVE_OFF }
	public INPUT_EVENT evt;
}

public interface IUIObject
{
	object Data { get; set; }
	bool controlIsEnabled { get; set; }
	void OnInput(POINTER_INFO ptr);
}

public interface IUIListObject : IUIObject { }
public interface IUIContainer : IUIObject { }

public class AutoSpriteControlBase : AutoSpriteBase, IUIObject
{
	public object data;
	[SerializeField] private string text = "";
	[SerializeField] private bool enabledControl = true;
	private EZValueChangedDelegate changed;

	public object Data { get { return data; } set { data = value; } }
	public virtual string Text { get { return text; } set { text = value ?? ""; } }
	public bool controlIsEnabled { get { return enabledControl; } set { enabledControl = value; } }

	public void SetValueChangedDelegate(EZValueChangedDelegate del) { changed = del; }
	public void RemoveValueChangedDelegate(EZValueChangedDelegate del) { changed -= del; }

	protected void InvokeChanged() { if (changed != null) changed(this); }

	public virtual void OnInput(POINTER_INFO ptr) { }
}

public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE { NORMAL, OVER, ACTIVE, DISABLED }

	public POINTER_INFO.INPUT_EVENT whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;
	private CONTROL_STATE state = CONTROL_STATE.NORMAL;

	public CONTROL_STATE controlState { get { return controlIsEnabled ? state : CONTROL_STATE.DISABLED; } }

	public override void OnInput(POINTER_INFO ptr)
	{
		if (!controlIsEnabled) return;
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS) state = CONTROL_STATE.ACTIVE;
		else if (ptr.evt != POINTER_INFO.INPUT_EVENT.DRAG) state = CONTROL_STATE.NORMAL;
		if (ptr.evt == whenToInvoke) InvokeChanged();
	}
}

/// <summary>Keeps the text typed into it (the host's "type").</summary>
public class UITextField : AutoSpriteControlBase { }

public class ControlBase : MonoBehaviour, IUIObject
{
	public object data;
	public object Data { get { return data; } set { data = value; } }
	public bool controlIsEnabled { get; set; } = true;
	public virtual void OnInput(POINTER_INFO ptr) { }
}

public class UIListItemContainer : ControlBase, IUIListObject, IUIContainer
{
	public void ScanChildren() { }
}

/// <summary>Lays its items out along x, itemSpacing apart, under an inner mover that a drag
/// over its viewable area scrolls; ScrollPosition (0..1) reads back where it stands.</summary>
public class UIScrollList : MonoBehaviour, IUIObject
{
	public float itemSpacing = 290;
	public Vector2 viewableArea = new Vector2(960, 400);
	public object data;
	private readonly List<GameObject> items = new List<GameObject>();
	private Transform mover;
	private float scroll;

	public object Data { get { return data; } set { data = value; } }
	public bool controlIsEnabled { get; set; } = true;
	public void OnInput(POINTER_INFO ptr) { }

	public float ScrollPosition { get { return scroll; } }
	float Extent { get { return Mathf.Max(0, (items.Count - 1) * itemSpacing); } }

	public void AddItem(IUIListObject item) { AddItem(((Component)item).gameObject); }
	public void AddItem(GameObject item)
	{
		if (mover == null)
		{
			mover = new GameObject("Mover").transform;
			mover.parent = transform;
			mover.localPosition = Vector3.zero;
		}
		item.transform.parent = mover;
		item.transform.localPosition = new Vector3(items.Count * itemSpacing, 0, item.transform.localPosition.z);
		items.Add(item);
		ScrollListTo(scroll);
	}

	public void ScrollListTo(float pos)
	{
		scroll = Mathf.Clamp01(pos);
		if (mover != null) mover.localPosition = new Vector3(-scroll * Extent, 0, 0);
	}

	/// <summary>Scrolls by a drag of dx world units (items follow the pointer).</summary>
	public void ScrollBy(float dx) { if (Extent > 0) ScrollListTo(scroll - dx / Extent); }

	/// <summary>Whether a world point lies in the list's viewable area (centred on the list).</summary>
	public bool Contains(Vector3 p)
	{
		Vector3 c = transform.position;
		return Mathf.Abs(p.x - c.x) * 2 <= viewableArea.x && Mathf.Abs(p.y - c.y) * 2 <= viewableArea.y;
	}

	public void UpdateCamera() { }
}

public class EZCameraSettings
{
	public Camera camera;
}

public class UIManager : MonoBehaviour
{
	public enum POINTER_TYPE { MOUSE, TOUCHPAD, AUTO_TOUCHPAD, RAY, MOUSE_AND_RAY, TOUCHPAD_AND_RAY, NORMAL = AUTO_TOUCHPAD, BULLET }

	static UIManager _instance;
	public POINTER_TYPE pointerType = POINTER_TYPE.NORMAL;
	public EZCameraSettings[] uiCameras = { new EZCameraSettings(), new EZCameraSettings() };
	private int locks;

	/// <summary>Made on first use in the current scene, as each scene holds its own UIManager: a
	/// level load takes it (and its input lock) away with the scene.</summary>
	public static UIManager instance
	{
		get
		{
			if (!_instance)
			{
				_instance = (UIManager)FindObjectOfType(typeof(UIManager));
				if (!_instance) _instance = new GameObject("UIManager").AddComponent<UIManager>();
			}
			return _instance;
		}
	}

	public void LockInput() { locks++; }
	public void UnlockInput() { if (locks > 0) locks--; }
	public bool IsLocked { get { return locks > 0; } }

	/// <summary>Delivers a pointer event to a control; false when input is locked.</summary>
	public bool Send(IUIObject control, POINTER_INFO.INPUT_EVENT evt)
	{
		if (IsLocked || control == null) return false;
		POINTER_INFO ptr = new POINTER_INFO { evt = evt };
		control.OnInput(ptr);
		return true;
	}
	public bool Press(IUIObject control) { return Send(control, POINTER_INFO.INPUT_EVENT.PRESS); }
	/// <summary>Release over the control: RELEASE, then TAP.</summary>
	public bool Release(IUIObject control)
	{
		return Send(control, POINTER_INFO.INPUT_EVENT.RELEASE) && Send(control, POINTER_INFO.INPUT_EVENT.TAP);
	}
}
