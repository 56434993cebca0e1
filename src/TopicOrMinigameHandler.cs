/*
 * Shows a panel between topics; when its button is pressed, it picks and activates the next panel,
 * then plays its own close animations. Awake puts the child open/close motions under this object's
 * control, and OnEnable opens them. HandleCloseAnimations closes them and waits in
 * CheckForClosedState before deactivating this object. ActivateNextPanel chooses the route from
 * the round, replay, demo and topic flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TopicOrMinigameHandler : MonoBehaviour
{
	public GameObject nextObjectMinigame;

	public GameObject nextObjectSkippingMinigame;

	public GameObject nextObjectNewTopic;

	public GameObject nextObjectRound3;

	public bool thisIsRound2;

	public bool SkipIfDemoBuild;

	public bool AlwaysSkipPanel;

	public bool AdvanceTopic;

	public bool GameOverCheck;

	private EMOpenCloseMotion[] ocmList = new EMOpenCloseMotion[0];

	private void Awake()
	{
		// Turning off OpenAtStart and disableAfterClose leaves opening to OnEnable and
		// deactivation to CheckForClosedState.
		this.ocmList = base.GetComponentsInChildren<EMOpenCloseMotion>(true);
		foreach (EMOpenCloseMotion motion in this.ocmList)
		{
			motion.OpenAtStart = false;
			motion.disableAfterClose = false;
		}
	}

	private void OnEnable()
	{
		// With SkipIfDemoBuild set, the panel routes onward and deactivates itself as soon as it
		// is enabled.
		if (this.SkipIfDemoBuild)
		{
			this.ActivateNextPanel();
			base.gameObject.SetActive(false);
		}
		foreach (EMOpenCloseMotion motion in this.ocmList)
		{
			motion.Open(true);
		}
	}

	private void ActivateNextPanel()
	{
		// After round 2, a topic with round 3 questions goes straight to round 3; otherwise the
		// round 3 scores are wiped and the leaderboards are updated with 0 before the normal
		// route.
		if (this.thisIsRound2)
		{
			if (QuizQuestionsData.GetNumberofRound3Questions() > 0)
			{
				this.nextObjectRound3.SetActive(true);
				return;
			}
			GeneralData.ScoreEntry_WipeLatestRound3Scores(QuizQuestionsData.GetCurrentTopic());
			GeneralData.UpdateLeaderboardsAndScore(0U);
		}
		if (ComplianceGame.ReplayingTopic())
		{
			this.nextObjectNewTopic.SetActive(true);
		}
		else
		{
			if ((GeneralData.SalesVersion || StudentTags.IsDemo()) && this.nextObjectMinigame != null)
			{
				this.nextObjectMinigame.SetActive(true);
				return;
			}
			GeneralData.SetGameStateModeTo_Continue(QuizQuestionsData.GetCurrentTopicHeading(), QuizQuestionsData.GetTopicIndex());
			if (this.AdvanceTopic)
			{
				ComplianceGame.AdvanceTopic();
			}
			if (this.GameOverCheck && GeneralData.NeedToDoPassFailPanel())
			{
				// Activates the skipping panel in addition to the new-topic panel, not instead of
				// it.
				this.nextObjectSkippingMinigame.SetActive(true);
			}
			this.nextObjectNewTopic.SetActive(true);
		}
	}

	public void PanelButtonPressed()
	{
		this.HandleCloseAnimations();
	}

	private IEnumerator CheckForClosedState()
	{
		// One 2 second budget covers all motions together; once it has passed, each motion still
		// waiting logs and stops after one more frame.
		float errorTime = Time.time + 2f;
		foreach (EMOpenCloseMotion item in this.ocmList)
		{
			while (item.motionState != EMBaseMotion.MotionState.Closed)
			{
				yield return null;
				if (Time.time > errorTime)
				{
					Debug.LogError("Oops - timeout in CheckForClosedState");
					if (item != null)
					{
						Debug.LogError("item -" + item.name);
						Debug.LogError("item.motionState = " + item.motionState.ToString());
					}
					break;
				}
			}
		}
		base.gameObject.SetActive(false);
	}

	private void HandleCloseAnimations()
	{
		this.ActivateNextPanel();
		// With no motions, the handler object stays active.
		if (this.ocmList.Length == 0)
		{
			return;
		}
		foreach (EMOpenCloseMotion motion in this.ocmList)
		{
			motion.Close(false);
		}
		base.StartCoroutine(this.CheckForClosedState());
	}
}
