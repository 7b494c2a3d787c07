/*
 * Extension helpers for Unity objects: a typed Instantiate that clones a GameObject, optionally
 * parents it and sets its local position, plus setters that change one axis of a Transform's local
 * position, scale or Euler rotation, or of a Vector3 copy, while keeping the other two axes.
 */
using System;
using UnityEngine;

//拡張メソッド
//新機能を追加せずに、古いクラスから新しいメソッドを使いたい場合
//独自Exが可能。
public static class Extensions {
	////////////////////////////////////////////////////////////
	//	GameObjectの生成
	////////////////////////////////////////////////////////////
	public static T Instantiate<T>(this T gameObject, Transform transform = null, Vector3 pos = new Vector3()) where T : UnityEngine.Object {
		// Only GameObjects are cloned; any other Object type logs its name and returns null, so
		// callers need to check the result.
		if((gameObject as GameObject) == null) {
			Debug.Log(string.Format("{0} is not GameObject...", gameObject.name));
			return null;	
		}
		
		T newObject = UnityEngine.Object.Instantiate(gameObject as GameObject) as T;
		Transform objTransform = (newObject as GameObject).transform;
		
		if(transform != null) {
			objTransform.parent = transform;
		}
		
		// The position is applied as a local position after parenting, so pos is relative to the
		// new parent; by default it is the origin.
		objTransform.localPosition = pos;
		
		return newObject;
	}
	
	////////////////////////////////////////////////////////////
	//	Transform拡張メソッド
	////////////////////////////////////////////////////////////
	
	//座標のセット
	public static void SetPosX(this Transform transform, float x) {
		// Transform.localPosition returns a copy, so the whole vector is rebuilt and assigned back
		// instead of setting a single component.
		Vector3 pos = new Vector3(x, transform.localPosition.y, transform.localPosition.z);
		transform.localPosition = pos;
	}
	
	public static void SetPosY(this Transform transform, float y) {
		Vector3 pos = new Vector3(transform.localPosition.x, y, transform.localPosition.z);
		transform.localPosition = pos;
	}
	
	public static void SetPosZ(this Transform transform, float z) {
		Vector3 pos = new Vector3(transform.localPosition.x, transform.localPosition.y, z);
		transform.localPosition = pos;
	}
	
	//Vector3の値を差し替えたコピー
	public static Vector3 SetX(this Vector3 v, float x) { v.x = x; return v; }
	/// <summary>
	/// Like SetX, this changes a by-value copy of the vector and returns it; the caller's variable
	/// stays the same unless the result is assigned back.
	/// </summary>
	public static Vector3 SetZ(this Vector3 v, float z) { v.z = z; return v; }
	
	//スケールのセット
	public static void SetScaleX(this Transform transform, float x) {
		// Uses the same rebuild-and-assign pattern as the position setters, applied to localScale.
		Vector3 scale = new Vector3(x, transform.localScale.y, transform.localScale.z);
		transform.localScale = scale;
	}
	
	public static void SetScaleY(this Transform transform, float y) {
		Vector3 scale = new Vector3(transform.localScale.x, y, transform.localScale.z);
		transform.localScale = scale;
	}
	
	public static void SetScaleZ(this Transform transform, float z) {
		Vector3 scale = new Vector3(transform.localScale.x, transform.localScale.y, z);
		transform.localScale = scale;
	}
	
	//回転のセット
	public static void SetRotationX(this Transform transform, float x) {
		// The kept axes are read from localEulerAngles, which Unity reports in degrees from 0 to
		// 360.
		Vector3 angles = new Vector3(x, transform.localEulerAngles.y, transform.localEulerAngles.z);
		transform.localEulerAngles = angles;
	}
	
	public static void SetRotationY(this Transform transform, float y) {
		Vector3 angles = new Vector3(transform.localEulerAngles.x, y, transform.localEulerAngles.z);
		transform.localEulerAngles = angles;
	}
	
	public static void SetRotationZ(this Transform transform, float z) {
		Vector3 angles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, z);
		transform.localEulerAngles = angles;
	}
}
