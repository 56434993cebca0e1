/*
 * Routes to the next panel by the same rules as TopicOrMinigameHandler but without animations. The
 * routing runs only when the object is enabled with SkipIfDemoBuild set, after which it
 * deactivates itself. GetNextPanel picks a panel by its own rules, including the last-topic and
 * sales flags, and only returns it without activating anything.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopicOrMinigameHandler2 : MonoBehaviour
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

	private void OnEnable()
	{
		if (this.SkipIfDemoBuild)
		{
			this.ActivateNextPanel();
			base.gameObject.SetActive(false);
		}
	}

	private GameObject GetNextPanel()
	{
		if (this.thisIsRound2 && QuizQuestionsData.GetNumberofRound3Questions() > 0)
		{
			return this.nextObjectRound3;
		}
		if (ComplianceGame.ReplayingTopic())
		{
			return this.nextObjectNewTopic;
		}
		// The last topic, one-topic debug mode, a sales or demo build without all topics, or a
		// sales login all lead to nextObjectSkippingMinigame.
		if (QuizQuestionsData.Instance.IsLastTopic() || GeneralData.debugInfo.oneTopicOnly || ((GeneralData.SalesVersion || StudentTags.IsDemo()) && !GeneralData.SalesVersionAllTopics) || GeneralData.SalesVersion_Login)
		{
			return this.nextObjectSkippingMinigame;
		}
		return this.nextObjectNewTopic;
	}

	private void ActivateNextPanel()
	{
		if (this.thisIsRound2)
		{
			if (QuizQuestionsData.GetNumberofRound3Questions() > 0)
			{
				this.nextObjectRound3.SetActive(true);
				return;
			}
			// When round 3 is skipped, its scores are cleared and the leaderboards are updated
			// with 0.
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
			this.nextObjectNewTopic.SetActive(true);
		}
	}
}
