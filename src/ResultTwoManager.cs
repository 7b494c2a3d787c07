/*
 * Drives a stage result screen. Start waits for loading, wires the buttons, adds one heart capped
 * at five and launches Play. Play runs the background slide, score tallies, star award and a
 * looping tap prompt in that order, then waits for a full tap before calling _next. isShowPerfect
 * is set when a three-star rank improves the stored rank and cleared by the close button, and it
 * holds that wait while the perfect panel is up. _next waits for SetParent to supply the
 * TDManager, then asks it to advance with status 0 for next or 1 for exchange.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityBuiltins = UnityScript.Lang.UnityBuiltins;

[Serializable]
public class ResultTwoManager : MonoBehaviour
{
	private int ticketNum;

	public PackedSpriteManager bgImage;

	public Vector3 graveMoveDistance;

	public float graveMoveTime;

	public float appearTextTime;

	public int[] referenceCounts;

	public PackedSpriteManager baseScore;

	public SpriteText baseScoreText;

	public PackedSpriteManager lifeScore;

	public PackedSpriteManager lifeGem;

	public SpriteText lifeScoreText;

	public SpriteText lifeBonusText;

	public PackedSpriteManager timeScore;

	public SpriteText timeScoreText;

	public SpriteText timeBounsText;

	public PackedSpriteManager totalScore;

	public SpriteText totalScoreText;

	public PackedSpriteManager gpScore;

	public SpriteText gpScoreText;

	public GameObject[] stars;

	public GameObject perfect;

	public SpriteText ticketText;

	public UIButton btnClose;

	public UIButton btnNext;

	public UIButton btnExchange;

	public PackedSpriteManager Tap;

	private AnimeManager _anim;

	private StageMaster _stageMaster;

	private TDManager tdManager;

	private bool isShowPerfect;

	public virtual IEnumerator Start()
	{
		perfect.SetActive(false);
		yield return StartCoroutine_Auto(GameManager.GetInstance().WaitingForFinishLoading());
		SoundManager.GetInstance().playBgm(SoundManager.BGM_ID.RESULT, false);
		btnClose.SetValueChangedDelegate(obj => _pushBtnClose());
		btnExchange.SetValueChangedDelegate(obj => _pushBtnExchange());
		btnNext.SetValueChangedDelegate(obj => _pushBtnNext());
		UIManager.instance.UnlockInput();
		// Each visit adds one heart and values above five are clamped, so 5 becomes 6 and then 5
		// again.
		UserData.heartNum++;
		if (UserData.heartNum > 5)
		{
			UserData.heartNum = 5;
		}
		UserData.Save();
		StartCoroutine_Auto(Play());
	}

	public virtual void SetParent(TDManager inTDManager)
	{
		tdManager = inTDManager;
	}

	private void _pushBtnClose()
	{
		isShowPerfect = false;
		perfect.SetActive(false);
	}

	private void _pushBtnExchange()
	{
		StartCoroutine_Auto(_next(1));
	}

	private void _pushBtnNext()
	{
		StartCoroutine_Auto(_next(0));
	}

	public virtual IEnumerator Play()
	{
		_anim = AnimeManager.GetInstance();
		int stageMainId = UserData.selectStageMainId;
		_stageMaster = (StageMaster)DataBase.GetMasterData(DataBase.MasterNames.STAGE, stageMainId);
		_stageMaster.selectSubId = UserData.selectStageSubId;
		yield return new WaitForSeconds(0.3f);
		yield return StartCoroutine_Auto(_appearGrave());
		yield return new WaitForSeconds(0.3f);
		yield return StartCoroutine_Auto(_appearText());
		yield return StartCoroutine_Auto(_updateStar());
		StartCoroutine_Auto(_tap());
		// tdManager must already be set by SetParent here. When it reports recording, the level is
		// written as main-sub (for example 3-7) along with the score before the sharing dialog
		// opens.
		if (tdManager.GetRecFlag())
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict["level_name"] = string.Format("{0}-{1}", UserData.selectStageMainId, UserData.selectStageSubId);
			dict["score"] = UserData.score.ToString();
			Everyplay.SharedInstance.SetMetadata(dict);
			Everyplay.SharedInstance.ShowSharingModal();
		}
		// These three loops need a complete tap: release any held finger, press, then release.
		// Each step is blocked while the perfect panel is showing.
		while (true)
		{
			if (Input.touchCount == 0 && !isShowPerfect)
			{
				break;
			}
			yield return null;
		}
		while (true)
		{
			if (Input.touchCount > 0 && !isShowPerfect)
			{
				break;
			}
			yield return null;
		}
		while (true)
		{
			if (Input.touchCount == 0 && !isShowPerfect)
			{
				break;
			}
			yield return null;
		}
		yield return StartCoroutine_Auto(_next(0));
	}

	private IEnumerator _appearGrave()
	{
		bgImage.gameObject.SetActive(true);
		yield return StartCoroutine_Auto(_anim.DiffMove(bgImage.transform, graveMoveTime, graveMoveDistance));
	}

	private IEnumerator _appearText()
	{
		int lifeBonus = UserData.life * _stageMaster.lifeBonus;
		// The time bonus is clamped at zero. For example, limitTime 120 and clearTime 1800 give
		// 1800/30 = 60, so the bonus is (120 - 60) * timeBonus. Any clearTime/30 above limitTime
		// gives 0.
		int timeBonus = Mathf.Max(0, (_stageMaster.limitTime - UserData.clearTime / 30) * _stageMaster.timeBonus);
		// Each row starts its count-up and fades, then waits appearTextTime before the next row,
		// so the rows appear one after another.
		StartCoroutine_Auto(_setScore(baseScoreText, UserData.score, "{0}"));
		StartCoroutine_Auto(_anim.FadeIn(baseScore, appearTextTime));
		StartCoroutine_Auto(_anim.FadeIn(baseScoreText, appearTextTime));
		yield return new WaitForSeconds(appearTextTime);
		StartCoroutine_Auto(_setScore(lifeScoreText, lifeBonus, "+{0}"));
		StartCoroutine_Auto(_setScore(lifeBonusText, UserData.life, "(    {0})"));
		StartCoroutine_Auto(_anim.FadeIn(lifeScore, appearTextTime));
		StartCoroutine_Auto(_anim.FadeIn(lifeScoreText, appearTextTime));
		StartCoroutine_Auto(_anim.FadeIn(lifeGem, appearTextTime));
		StartCoroutine_Auto(_anim.FadeIn(lifeBonusText, appearTextTime));
		yield return new WaitForSeconds(appearTextTime);
		StartCoroutine_Auto(_setScore(timeScoreText, timeBonus, "+{0}"));
		_setBonusText(UserData.clearTime / 30);
		StartCoroutine_Auto(_anim.FadeIn(timeScore, appearTextTime));
		StartCoroutine_Auto(_anim.FadeIn(timeScoreText, appearTextTime));
		StartCoroutine_Auto(_anim.FadeIn(timeBounsText, appearTextTime));
		yield return new WaitForSeconds(appearTextTime);
		// The bonuses are added to UserData.score only here, after the base row has shown the raw
		// score. The total and GP rows use the summed value.
		UserData.score += lifeBonus + timeBonus;
		StartCoroutine_Auto(_setScore(totalScoreText, UserData.score, "+{0}"));
		StartCoroutine_Auto(_anim.FadeIn(totalScore, appearTextTime));
		StartCoroutine_Auto(_anim.FadeIn(totalScoreText, appearTextTime));
		yield return new WaitForSeconds(appearTextTime);
		// GP is a tenth of the total using integer division, so 1,234 gives 123. The same amount
		// is added to UserData.gp and saved after the last fade.
		StartCoroutine_Auto(_setScore(gpScoreText, UserData.score / 10, "+{0}"));
		StartCoroutine_Auto(_anim.FadeIn(gpScore, appearTextTime));
		StartCoroutine_Auto(_anim.FadeIn(gpScoreText, appearTextTime));
		yield return new WaitForSeconds(appearTextTime);
		UserData.gp += UserData.score / 10;
		UserData.Save();
	}

	/// <summary>
	/// Starts at one star and adds one for each referenceCounts entry, in order, that is below the
	/// remaining life, stopping at the first entry that is not. With {1,3}, a life of 2 gives 2
	/// stars and a life of 4 gives 3.
	/// </summary>
	private int _getStarNum()
	{
		int starNum = 1;
		int index = 0;
		int[] counts = referenceCounts;
		for (int length = counts.Length; index < length; index++)
		{
			if (counts[index] >= UserData.life)
			{
				break;
			}
			starNum++;
		}
		return starNum;
	}

	private IEnumerator _updateStar()
	{
		int starNum = _getStarNum();
		int i = 0;
		while (i < starNum)
		{
			// If more stars are earned than star objects exist, the whole coroutine ends here, and
			// the rank and max-score steps below do not run.
			if (stars.Length <= i)
			{
				yield break;
			}
			StartCoroutine_Auto(_anim.FadeIn(stars[i], 0f));
			SoundManager.GetInstance().playSe(SoundManager.SE_ID.SUCCESS);
			// Each star pops from 1.3 down to 0.8 over 0.2 seconds, then settles to 1.0 over 0.1
			// seconds before the next star starts.
			yield return StartCoroutine_Auto(_anim.ScaleChange(stars[i], 0.2f, new Vector3(1.3f, 1.3f, 1.3f), new Vector3(0.8f, 0.8f, 0.8f)));
			yield return StartCoroutine_Auto(_anim.ScaleChange(stars[i], 0.1f, new Vector3(0.8f, 0.8f, 0.8f), new Vector3(1f, 1f, 1f)));
			i++;
		}
		StageData userStageData = (StageData)DataBase.GetSaveData(DataBase.SaveNames.STAGE, UserData.selectStageMainId);
		// getRank is indexed by sub id minus one, and the rank is saved only when it improves.
		if (userStageData.getRank[UserData.selectStageSubId - 1] < starNum)
		{
			userStageData.getRank[UserData.selectStageSubId - 1] = starNum;
			userStageData.Save();
			if (starNum == 3)
			{
				yield return new WaitForSeconds(0.5f);
				isShowPerfect = true;
				perfect.SetActive(true);
				// The ticket text shows the stage's perfect_ticket count, and the same amount is
				// added to perfectTicketNum and saved.
				ticketText.Text = string.Format("票券{0}枚get！！\0\0\0", _stageMaster.perfect_ticket);
				UserData.perfectTicketNum += _stageMaster.perfect_ticket;
				UserData.Save();
			}
		}
		// A new best replaces the stored max score. When the server is reachable, the score is
		// sent keyed by the main id followed by a two-digit sub id, so 3 and 7 give "307".
		if (UserData.GetMaxScore(UserData.selectStageMainId, UserData.selectStageSubId) < UserData.score)
		{
			UserData.UpdateMaxScore(UserData.score, UserData.selectStageMainId, UserData.selectStageSubId);
			if (NetDataManager.IsCanConnectServer())
			{
				yield return StartCoroutine_Auto(NetDataManager.Instance.RefreshScore(UserData.selectStageMainId.ToString() + UserData.selectStageSubId.ToString("D2"), UserData.score.ToString()));
			}
		}
	}

	private IEnumerator _next(int status)
	{
		// A button can fire before SetParent has run, so polling each frame delays the stage
		// change until the manager exists.
		while (tdManager == null)
		{
			yield return null;
		}
		StartCoroutine_Auto(tdManager.goNextStage(status));
	}

	private void _setBonusText(int inTimeProgress)
	{
		// Shows the value as two-digit minutes and seconds, so 75 becomes (01'15").
		timeBounsText.Text = string.Format("({0:D2}'{1:D2}\")", inTimeProgress / 60, inTimeProgress % 60);
	}

	/// <summary>
	/// Counts the shown value up from 0 toward the target over 0.4 seconds, converting each frame's
	/// fraction to an integer. It then plays the count sound and shows the exact value with group
	/// separators.
	/// </summary>
	private IEnumerator _setScore(SpriteText inText, int inScorePoint, string inFormat)
	{
		float time = 0;
		while (time < 0.4f)
		{
			inText.Text = string.Format(inFormat, UnityBuiltins.parseInt(inScorePoint * time / 0.4f));
			time += Time.deltaTime;
			yield return null;
		}
		SoundManager.GetInstance().playSe(SoundManager.SE_ID.COUNT);
		inText.Text = string.Format(inFormat, CommaDelimited(inScorePoint));
	}

	private string CommaDelimited(int inValue)
	{
		// The "#,0" format groups digits using the current culture and shows 0 for zero, so
		// 1234567 becomes 1,234,567.
		return string.Format("{0:#,0}", inValue);
	}

	private IEnumerator _tap()
	{
		// Alternates 0.6-second fade-in and fade-out. The loop ends once Tap has been destroyed,
		// because Unity's object test is false for destroyed objects.
		while (true)
		{
			yield return StartCoroutine_Auto(_anim.FadeIn(Tap, 0.6f));
			if (!Tap)
			{
				break;
			}
			yield return StartCoroutine_Auto(_anim.FadeOut(Tap, 0.6f));
			if (!Tap)
			{
				break;
			}
		}
	}
}
