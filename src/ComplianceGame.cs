/*
 * Keeps the current quiz topic as a static ID and wraps topic lookup, topic progression and pass
 * checks around static calls on QuizQuestionsData, GeneralData and NudgeData. A single persistent
 * instance survives scene loads and makes sure a QuizQuestionsData exists. A remembered topic,
 * where uint.MaxValue means none, marks a replay until RestoreTopic clears it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComplianceGame : MonoBehaviour
{
	private static uint topicID; //current topic to work on

	public static ComplianceGame	Instance { get; private set; }

	public static QuizQuestionsData qqd { get; private set; }

	void Awake()
	{
		// A second copy is destroyed at once so Instance stays the first. qqd prefers an existing
		// QuizQuestionsData in the scene and adds one to this object only when none is found.
		if (Instance != null)
		{
			DestroyImmediate(gameObject);
			return;
		}

		Instance 							= this;
		DontDestroyOnLoad( this.gameObject );

		qqd									= FindObjectOfType( typeof( QuizQuestionsData ) ) as QuizQuestionsData;
		if(qqd == null)
		{
			qqd = this.GetOrAddComponent<QuizQuestionsData>();
		}
	}

	/// <summary>
	/// uint.MaxValue means no topic is remembered, and ReplayingTopic tests exactly this.
	/// </summary>
	static uint rememberedTopic = uint.MaxValue;

	public static void RecalcualteNextTopicID()
	{
		// In nudge mode topicID is left unchanged.
		if( !NudgeData.IsNudgeMode() )
			topicID = QuizQuestionsData.GetNextTopicID();
	}

	public static void RememberTopicID(uint uTopicID)
	{
		rememberedTopic = uTopicID;
	}
	public static void RememberCurrentTopicID()
	{
		rememberedTopic = topicID;
	}

	public static uint GetRemeberedTopicID()
	{
		return rememberedTopic;
	}

	public static bool ReplayingTopic()
	{
		if( rememberedTopic != uint.MaxValue )
			return true;
		return false;
	}

	public static void SetTopicByID( uint topicID )
	{
		ComplianceGame.topicID 				= topicID;
	}

	public static void SetTopicByName( string heading )
	{
		QD_Topic qd_topic = QuizQuestionsData.GetTopicFromName( heading );
		if(qd_topic != null)
		{
			topicID = qd_topic.topicID;
		}
	}

	public static GameObject GetPanelFromCurrectTopicID(GameObject[] quizPanel)
	{
		// Check that the topicID is valid
		if (QuizQuestionsData.GetTopicFromTopicID( topicID ) != null)
		{
			QuizQuestionsData.SetTopicByID( ComplianceGame.topicID );

			return quizPanel[GeneralData.Round];
		}
		else
		{
			Debug.LogError ("unable to find topicID " + topicID + " in the game data so triggering minigame");
			return GeneralData.Instance.panelMinigameIntro;
		}
	}

	public static void RestoreTopic()
	{
		// The data is pointed at topicID, not at the remembered topic, and only when a topic was
		// remembered. The memory is cleared either way.
		if( rememberedTopic != uint.MaxValue )
		{
			if (QuizQuestionsData.GetTopicFromTopicID( topicID ) != null)
			{
				QuizQuestionsData.SetTopicByID( topicID );
			}
		}
		rememberedTopic = uint.MaxValue;
	}


	public static void AdvanceTopic()
	{
		// An unknown topic (index -1) restarts at index 0; otherwise the next index is set.
		// SetupTopic runs in both cases.
		int index = QuizQuestionsData.GetTopicIndexFromTopicID( topicID );
		if(index == -1)
		{
			QuizQuestionsData.SetTopicIndex( 0 );
			QuizQuestionsData.SetupTopic();
		}
		else
		{
			QuizQuestionsData.SetTopicIndex( index + 1 );
			QuizQuestionsData.SetupTopic();
		}
	}

	public static int GetTopicIndex()
	{
		return QuizQuestionsData.GetTopicIndexFromTopicID( topicID );
	}

	public static bool IsLastTopic()
	{
		int index 								= QuizQuestionsData.GetTopicIndexFromTopicID( topicID );
		if(index == QuizQuestionsData.GetTopicCount()-1)
		{
			return true;
		}
		return false;
	}

	public static uint GetCurrentTopicID()
	{
		return topicID;
	}

	public static int GetNumberOfTopics()
	{
		return GameDataJSON_Data.GetNumberOfTopics();
	}

	public static bool IsTopicValid(uint topicID)
	{
		if(QuizQuestionsData.IsTopicValid(topicID))
		{
			return true;
		}
		return false;
	}

	public static bool IsNudge( uint topicID )
	{
		// The topicID argument is not used.
		return NudgeData.IsNudgeMode();
	}

	public static bool HasPlayerPassedAllTopics()
	{
		if( GeneralData.debugInfo.alwaysPass )
			return true;
		// Demo needs at least one passed topic, and sales versions need more than zero, which is
		// the same threshold. The full game needs the passed count to reach the topic count.
		if(GeneralData.SalesVersion || GeneralData.SalesVersion_Login || StudentTags.IsDemo())
		{
			if(StudentTags.IsDemo())
			{
				if(GeneralData.ScoreEntry_CountTopicsPassed() >= 1 )
				{
					return true;
				}
				return false;
			}

			if(GeneralData.ScoreEntry_CountTopicsPassed() > 0 )
			{
				return true;
			}
			return false;
		}
		if(GeneralData.ScoreEntry_CountTopicsPassed() >= GetNumberOfTopics())
		{
			return true;
		}
		return false;
	}

	public static void PassAllTopics(bool pass = true)
	{
		GeneralData.PassAllTopics( pass );
	}

	public static bool MinigamePassed()
	{
		// Checks the entry at the last topic index; for example, with 8 topics it checks index 7.
		return GeneralData.ScoreEntry_IsPassed( GetNumberOfTopics() - 1 );
	}
}
