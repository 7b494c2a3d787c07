// Stand-in for the Noah reward-ad SDK (namespace NoahUnity) as NoahHandler and Option call it.
// Off-device there is no ad service: Connect answers the handler's OnConnect on a later frame
// with a failure result, ConvertResultState reads a code as its state, GetBannerSize is zero,
// GetRewardNum -1, and every other call does nothing.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace NoahUnity
{
	/// <summary>The callbacks the SDK sends to its handler object, each with a JSON text
	/// ({"result": code, ...}) but On15minutes and NoahBannerWallViewControllerDidFnish (an orientation number).</summary>
	public interface NoahHandlerInterface
	{
		void On15minutes();
		void OnCommit(string arg);
		void OnConnect(string arg);
		void OnDelete(string arg);
		void OnGetPoint(string arg);
		void OnGUID(string arg);
		void OnPurchased(string arg);
		void OnUsedPoint(string arg);
		void OnBannerView(string arg);
		void OnReview(string arg);
		void OnRewardView(string arg);
		void OnOffer(string arg);
		void OnShop(string arg);
		void NoahBannerWallViewControllerDidFnish(string arg);
	}

	public static class NoahiOS
	{
		public enum DeviceOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4 }
	}

	public class Noah
	{
		public enum ResultState { CommitOver, LackOfPoint, Mismatching, Unconnected, Success, Failure, Ok, Close, Change }
		public enum BannerSize { SizeWide, SizeWide2x }
		public enum BannerEffect { EffectUp, EffectDown }

		public static readonly Noah Instance = new Noah();

		Noah() { }

		/// <summary>The state whose number the code is, as the callbacks' results are written.</summary>
		public static ResultState ConvertResultState(int code) { return (ResultState)code; }

		/// <summary>No service to reach: on a later frame each active handler gets OnConnect with a
		/// failure result.</summary>
		public void Connect(string consumerKey, string secretKey, string actionId)
		{
			string arg = "{\"result\":" + (int)ResultState.Failure + "}";
			foreach (GameObject go in Engine.Objects.Where(g => g.activeInHierarchy))
			{
				MonoBehaviour handler = go.GetComponent(typeof(NoahHandlerInterface)) as MonoBehaviour;
				if (handler != null) handler.StartCoroutine(Later((NoahHandlerInterface)handler, arg));
			}
		}

		static IEnumerator Later(NoahHandlerInterface handler, string arg)
		{
			yield return null;
			handler.OnConnect(arg);
		}

		public void SetGUID(string guid) { }
		public void Commit(string actionId) { }
		public void Close() { }
		public void CloseBanner() { }
		public void ShowBannerView(BannerSize size, float x, float y) { }
		public void SetBannerEffect(BannerEffect effect) { }
		public Vector2 GetBannerSize(BannerSize size) { return Vector2.zero; }
		public int GetRewardNum() { return -1; }
		public void Resume() { }
		public void Suspend() { }
		public void SetDebugMode(bool debug) { }
	}
}
