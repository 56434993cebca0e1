/*
 * Drives the quiz answer buttons found under this object. Initialise finds each button's parts
 * once. SetQuestion then fills texts and colours, hides unused buttons and links navigation into a
 * wrap-around cycle. Buttons below the question's answer count hold answers, and the ones after
 * them are extra slots handled by their offset from that count. For multi-answer questions the
 * selection is stored as each button's text colour, which MultiSelect, MultiSelected and the last
 * button's interactability all read. Update squares the select icons, then gives the answer texts
 * one shared font size once layout has settled.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System.Collections.Generic;

public class AnswerButtons : MonoBehaviour
{
	[System.Serializable]
	public class ButtonColors
	{
		public Color normal;
		public Color correct;
		public Color wrong;
		public Color dontKnow;
		public Color selected;
		public Color pressedTone;
		public Color partial;
		public Color normalTextColor;
		public Color selectedTextColor;
		public Color outline;
	}
	
	[System.Serializable]
	public class ButtonData
	{
		public Button					button;
		public Selectable				selectable;
		public Image					normalButtonImage;
		/// <summary>
		/// Last background colour this class applied; GetColor returns it.
		/// </summary>
		public Color					colour;
		public TextMeshProUGUI			whiteText;
		public ColourPingPongImage 		colourPingPong;
		public Outline					outline;
		
		public GameObject				correctIcon;
		public GameObject				incorrectIcon;
		public GameObject				wrongIcon;
		public GameObject				selectIcon;
		public GameObject				selectedIcon;

		public GameObject				selectedIconImage;
		public GameObject				selectedIconSpacerEnd;
	}

	
	public ButtonColors							buttonColors;
	public Transform							wrongDialogPosition;
	public TextMeshProUGUI						selectText;
	public bool									hasDontKnowButton = false;

	/// <summary>
	/// Button whose ButtonClick has the dummy flag set. It is kept out of buttonDatas and only used
	/// as a navigation entry point into the answer cycle.
	/// </summary>
	Button										dummy;
	
	/// <summary>
	/// One entry per non-dummy button, in GetComponentsInChildren order. These indices are the
	/// answer indices that every public method takes.
	/// </summary>
	List<ButtonData>							buttonDatas = new List<ButtonData>();
	
	/// <summary>
	/// Pending request to give all answers one font size. SetQuestion and FontSetMinimimize set it,
	/// and FontMinimimize clears it after applying a size.
	/// </summary>
	bool										minimizeFont = false;
	
	EMOpenCloseMotion							emocm;
	/// <summary>
	/// Answer count of the last question set. Buttons at or past this index are extra slots, so
	/// answerNumber = i - numberOfAnswers is 0 for the first extra slot and 1 for the next.
	/// </summary>
	int											numberOfAnswers;
	bool										initialised = false;

	private void Initialise()
	{
		// The guard makes this run once, so repeated SetQuestion calls reuse the cached list
		// instead of adding the same buttons again.
		if(!initialised)
		{
			initialised = true;

			emocm = GetComponentInChildren<EMOpenCloseMotion>( true );

			Button[] buttons = gameObject.GetComponentsInChildren<Button>( true );
			for (int nButtonIndex = 0; nButtonIndex < buttons.Length; nButtonIndex++)
			{
				// A flagged button becomes the dummy, and its flag is cleared. If several are
				// flagged, dummy ends up as the last one found, and none of them enter
				// buttonDatas.
				if( buttons[nButtonIndex].GetComponentInChildren<ButtonClick>( true ) && buttons[nButtonIndex].GetComponentInChildren<ButtonClick>( true ).dummy )
				{
					dummy = buttons[nButtonIndex];
					buttons[nButtonIndex].GetComponentInChildren<ButtonClick>( true ).dummy = false;
				}
				else
				{
					ButtonData bd 						= new ButtonData();
					buttonDatas.Add( bd );
					bd.button							= buttons[nButtonIndex];
					bd.selectable						= buttons[nButtonIndex].GetComponentInChildren<Selectable>( true );
				}
			}
			
			for (int i = 0; i < buttonDatas.Count; i++)
			{
				buttonDatas[i].whiteText				= buttonDatas[i].button.gameObject.GetComponentInChildren<TextMeshProUGUI>( true );
				buttonDatas[i].normalButtonImage		= buttonDatas[i].button.gameObject.GetComponentInChildren<Image>( true );
				buttonDatas[i].colourPingPong			= buttonDatas[i].button.gameObject.GetComponentInChildren<ColourPingPongImage>( true );
				buttonDatas[i].outline					= buttonDatas[i].button.gameObject.GetComponentInChildren<Outline>( true );
			}
			
			for (int i = 0; i < buttonDatas.Count; i++)
			{
				// Resets each button to its idle look: outline coloured but hidden, image and
				// button enabled, ping-pong running.
				ButtonData bd 							= buttonDatas[ i ];
				if(bd.outline)
				{
					bd.outline.effectColor				= buttonColors.outline;
					bd.outline.enabled					= false;
				}
				bd.normalButtonImage.enabled			= true;
				bd.button.enabled						= true;
				EnableColourPingPongOnButton( i, true);
				Transform[] components					= bd.button.GetComponentsInChildren<Transform>(true);
				// Icons are matched by exact GameObject name. The result icons and both select
				// icons start hidden, while the icon image and spacer are only cached for Update's
				// sizing.
				foreach (Transform c in components)
				{
					if(c.gameObject.name == "Correct Icon")
					{
						bd.correctIcon					= c.gameObject;
						bd.correctIcon.SetActive(false);
					}
					else if(c.gameObject.name == "Incorrect Icon")
					{
						bd.incorrectIcon				= c.gameObject;
						bd.incorrectIcon.SetActive(false);
					}
					else if(c.gameObject.name == "Wrong Icon")
					{
						bd.wrongIcon					= c.gameObject;
						bd.wrongIcon.SetActive(false);
					}
					else if(c.gameObject.name == "Select Icon")
					{
						bd.selectIcon					= c.gameObject;
						bd.selectIcon.SetActive(false);
					}
					else if(c.gameObject.name == "Selected Icon")
					{
						bd.selectedIcon					= c.gameObject;
						bd.selectedIcon.SetActive(false);
					}
					else if(c.gameObject.name == "Select Icon Image")
					{
						bd.selectedIconImage			= c.gameObject;
					}
					else if(c.gameObject.name == "Selected Image Spacer End")
					{
						bd.selectedIconSpacerEnd		= c.gameObject;
					}
				}
			}
		}
	}

	public GameObject GetButton( int index )
	{
		// The index is into buttonDatas, so the dummy button is never returned.
		return buttonDatas[index].button.gameObject;
	}

	void EnableColourPingPongOnButton(int nButtonIndex, bool bEnable)
	{
		// Buttons without a ping-pong are skipped. Disabling also calls StopLerp(true), and
		// enabling calls StopLerp(false).
		if(buttonDatas[nButtonIndex].colourPingPong != null)
		{
			buttonDatas[nButtonIndex].colourPingPong.enabled = bEnable;
			buttonDatas[nButtonIndex].colourPingPong.StopLerp(!bEnable);
		}
	}

	public void SetQuestion(QD_Question question)
	{
		// Runs Initialise and sets numberOfAnswers, which the other per-button methods depend on.
		// It ends by setting minimizeFont so a later settled Update equalises font sizes.
		Initialise();

		List<Selectable> selectables 				= new List<Selectable>();

		if(dummy)
		{
			dummy.gameObject.SetActive(true);
		}

		if(selectText != null)
		{
			// A numberCorrect above zero marks a multi-answer question throughout this class. It
			// picks the prompt text, shows the select icons and shows slot 1.
			if(question.numberCorrect > 0)
			{
				selectText.text			= translate.instance.ConvertString(QuizQuestionsGame.mutlichoiceText);
			}
			else
			{
				selectText.text			= translate.instance.ConvertString(QuizQuestionsGame.selectOneText);
			}
		}

		for (int i = 0; i < buttonDatas.Count; i++)
		{
			ButtonData bd 							= buttonDatas[ i ];

			ColorBlock cb						= bd.button.colors;
			if(bd.outline)
			{
				bd.outline.enabled					= false;
			}
			cb.pressedColor 						= buttonColors.pressedTone;
			bd.button.colors						= cb;

			// Autosizing is switched back on so each text finds its own fitting size before
			// FontMinimimize picks the smallest.
			bd.whiteText.enableAutoSizing			= true;

			numberOfAnswers							= question.GetNumberOfAnswers();
			// Example: with 4 answers and 6 buttons, indices 0 to 3 take answers, index 4 is slot
			// 0 and index 5 is slot 1.
			int answerNumber						= i - numberOfAnswers;
			if(answerNumber >= 0)
			{
				// With hasDontKnowButton false, slot 0 is always hidden. With it true, slot 0 is
				// hidden only in round 2 outside nudge mode. A hidden slot skips all further setup
				// and stays out of navigation.
				if( hasDontKnowButton )
				{
					if(!NudgeData.IsNudgeMode() && QuizQuestionsData.GetCurrentRound() == 2 && answerNumber == 0)
					{
						bd.button.gameObject.SetActive( false );
						continue;
					}
				}
				else
				{
					if(answerNumber == 0)
					{
						bd.button.gameObject.SetActive( false );
						continue;
					}
				}

				if(bd.wrongIcon)
				{
					bd.wrongIcon.SetActive(false);
				}
				if(bd.correctIcon)
				{
					bd.correctIcon.SetActive(false);
				}
				if(bd.incorrectIcon)
				{
					bd.incorrectIcon.SetActive(false);
				}

				bd.button.gameObject.SetActive( true );
				bd.button.enabled					= true;
				EnableColourPingPongOnButton(i, true);
				bd.colourPingPong.Initialise();
				// Slot 1 joins the navigation only when it is shown below.
				if( answerNumber != 1 || (question != null && question.numberCorrect > 0) )
					selectables.Add( bd.selectable );

				// For single-answer questions slot 1 stays hidden. For multi-answer ones it is
				// shown but starts non-interactable, and Interactable never changes it.
				if( answerNumber == 1)
				{
					bd.normalButtonImage.color		= buttonColors.dontKnow;
					bd.colour						= buttonColors.dontKnow;
					bd.button.gameObject.SetActive( false );
					if(question != null && question.numberCorrect > 0 )
					{
						bd.button.gameObject.SetActive( true );
						bd.selectable.interactable	= false;
					}
				}
				else
				{
					// Any other extra slot, such as a visible slot 0, gets the don't-know colour,
					// with its ping-pong kept in step.
					bd.normalButtonImage.color		= buttonColors.dontKnow;
					bd.colour						= buttonColors.dontKnow;
					if(bd.colourPingPong != null)
					{
						bd.colourPingPong.SetImageColor( bd.colour );
						bd.colourPingPong.ResampleColour();
					}
				}
			}
			else
			{
				string answerText				= string.Empty;
				if(question != null)
				{
					answerText						= QuizQuestionsData.Instance.GetAnswerText( i, question );
				}
				bd.whiteText.color				= buttonColors.normalTextColor;
				Color c 						= buttonColors.normal;
				// Alpha is forced to 1 so a translucent inspector colour still gives an opaque
				// button.
				c.a								= 1f;
				bd.normalButtonImage.color		= c;
				bd.colour						= c;
				if(bd.colourPingPong != null)
				{
					bd.colourPingPong.SetImageColor( bd.colour );
					bd.colourPingPong.ResampleColour();
				}

				// An answer with empty text hides its button and keeps it out of the navigation
				// cycle, so questions with fewer answers shrink the cycle.
				if(answerText == string.Empty)
				{
					bd.button.gameObject.SetActive( false );
				}
				else
				{
					bd.button.gameObject.SetActive( true );
					selectables.Add( bd.selectable );
				}

				bd.whiteText.enabled			= true;
				bd.button.enabled				= true;
				bd.whiteText.text				= answerText;
				EnableColourPingPongOnButton(i, true);
				bd.colourPingPong.Initialise();

				if(bd.wrongIcon != null)
				{
					bd.wrongIcon.SetActive(false);
				}
				if(bd.correctIcon != null)
				{
					bd.correctIcon.SetActive(false);
				}
				if(bd.incorrectIcon != null)
				{
					bd.incorrectIcon.SetActive(false);
				}
				if(bd.selectIcon != null)
				{
					bd.selectIcon.SetActive(false);
					// Select icons show only for multi-answer questions, with the selected icon
					// cleared for the new question.
					if(question.numberCorrect > 0)
					{
						bd.selectIcon.SetActive(true);
						bd.selectedIcon.SetActive(false);
					}
				}

			}
		}

		// The dummy leads up or left to the last selectable and down or right to the first. This
		// needs at least one visible button.
		if(dummy && dummy.gameObject.activeSelf)
		{
			Navigation navigation = dummy.navigation;
			navigation.selectOnUp 	= selectables[selectables.Count-1];
			navigation.selectOnLeft = selectables[selectables.Count-1];
			navigation.selectOnDown = selectables[0];
			navigation.selectOnRight = selectables[0];
			dummy.navigation = navigation;
		}

		// Up and down always wrap through the collected buttons. Left and right are only filled
		// when empty, so links set earlier, in the inspector or by a previous question, are kept.
		// Example with 3 buttons: index 0 gets up = 2 and down = 1, and index 2 gets up = 1 and
		// down = 0.
		for (int i = 0; i < selectables.Count; i++)
		{
			Navigation navigation = selectables[i].navigation;
			int indexOfPreviousAnswer 	= i - 1;
			if(indexOfPreviousAnswer < 0)
			{
				indexOfPreviousAnswer = selectables.Count - 1;
			}
			int indexOfNextAnswer 	= (i + 1) % selectables.Count;

			navigation.selectOnUp 	= selectables[indexOfPreviousAnswer];

			if(navigation.selectOnLeft == null)
			{
				navigation.selectOnLeft = selectables[indexOfPreviousAnswer];
			}
			navigation.selectOnDown = selectables[indexOfNextAnswer];

			if(navigation.selectOnRight == null)
			{
				navigation.selectOnRight = selectables[indexOfNextAnswer];
			}
			selectables[i].navigation = navigation;
		}

		minimizeFont = true;
	}
	
	public void Open()
	{
		// emocm is only set by Initialise, so before the first SetQuestion only the activation
		// happens.
		gameObject.SetActive(true);
		if(emocm != null)
		{
			emocm.Open(true);
		}
	}
	
	void Update() 
	{
		// Works in two phases. While any shown select icon's layout width differs from its height,
		// it resizes, re-arms autosizing and skips equalising. A frame with no width change runs
		// FontMinimimize.
		bool doFontMinimize = true;

		for (int i = 0; i < buttonDatas.Count; i++) 
		{
			ButtonData bd 							= buttonDatas[i];
			if(bd.selectIcon && bd.selectIcon.activeSelf && bd.selectedIconImage)
			{
				Vector2 size						= bd.selectIcon.GetComponent<RectTransform>().sizeDelta;
				RectTransform selectedIconImageRT 	= bd.selectedIconImage.GetComponent<RectTransform>();
				// The icon image is made square from the select icon's height; for example, 40 by
				// 24 becomes 24 by 24.
				size.x 								= size.y;
				selectedIconImageRT.sizeDelta 		= size;
				LayoutElement le 					= bd.selectIcon.GetComponent<LayoutElement>();
				// A width change shifts the text area, so autosizing is re-enabled and equalising
				// waits. The end spacer gets the same width.
				if(le.minWidth != size.x)
				{
					doFontMinimize					= false;
					FontSetMinimimize();
					le.minWidth						= size.x;
					le.preferredWidth				= size.x;
					if(bd.selectedIconSpacerEnd)
					{
						le 							= bd.selectedIconSpacerEnd.GetComponent<LayoutElement>();
						le.minWidth					= size.x;
						le.preferredWidth			= size.x;
					}
				}
			}
		}
		
		if(doFontMinimize)
		{
			FontMinimimize();
		}
	}

	void FontSetMinimimize()
	{
		// Only answer buttons (index below numberOfAnswers) are touched. Clipping is recalculated
		// after autosizing is re-enabled, and the pending flag is raised again.
		for (int i = 0; i < buttonDatas.Count; i++) 
		{
			if(i >= numberOfAnswers)
			{
				continue;
			}

			buttonDatas[i].whiteText.enableAutoSizing = true;
			buttonDatas[i].whiteText.RecalculateClipping();
		}
		
		minimizeFont = true;
	}

	void FontMinimimize()
	{
		// Takes the smallest size among answer buttons that are active and enabled. It then fixes
		// every answer button, hidden ones included, to that size with autosizing off. For
		// example, autosized 36, 28 and 32 all become 28. Clearing the flag means this runs once
		// per request.
		if(minimizeFont)
		{
			float fontSize = Mathf.Infinity;
			for (int i = 0; i < buttonDatas.Count; i++) 
			{
				if(i >= numberOfAnswers)
				{
					continue;
				}

				if(buttonDatas[i].button.isActiveAndEnabled && buttonDatas[i].whiteText.fontSize < fontSize)
				{
					fontSize = buttonDatas[i].whiteText.fontSize;
				}
			}
			
			for (int i = 0; i < buttonDatas.Count; i++) 
			{
				if(i >= numberOfAnswers)
				{
					continue;
				}
	
				buttonDatas[i].whiteText.enableAutoSizing = false;
				buttonDatas[i].whiteText.fontSize = fontSize;
			}
	
			minimizeFont = false;
		}
	}

	public void MultiSelect(int answerNum)
	{
		// Toggles one answer using its text colour as the state. Selecting applies the selected
		// colours and icon; deselecting restores the normal background with white text. Afterwards
		// the last button is interactable exactly when any button's text has the selected colour.
		ButtonData bd = buttonDatas[answerNum];
		if(buttonDatas[answerNum].whiteText.color != buttonColors.selectedTextColor)
		{
			SetButton(bd, buttonColors.selected, buttonColors.selectedTextColor);
			if(bd.selectedIcon)
			{
				bd.selectedIcon.SetActive(true);
			}
		}
		else
		{
			SetButton(bd, buttonColors.normal, Color.white);
			if(bd.selectedIcon)
			{
				bd.selectedIcon.SetActive(false);
			}
		}

		buttonDatas[buttonDatas.Count-1].selectable.interactable = false;
		for (int i = 0; i < buttonDatas.Count; i++)
		{
			if(buttonDatas[i].whiteText.color == buttonColors.selectedTextColor)
			{
				buttonDatas[buttonDatas.Count-1].selectable.interactable = true;
				break;
			}
		}
	}

	public bool MultiSelected(int answerNum)
	{
		// Reads the state MultiSelect writes. DoButtonSuccessFailureEffect sets the text white, so
		// a button reads as unselected once its result is shown.
		return buttonDatas[answerNum].whiteText.color == buttonColors.selectedTextColor;
	}

	public void ShowCorrect( QD_Question question)
	{
		// For multi-answer questions it outlines every correct answer. The answers are counted
		// from the data's current question, but correctness is tested against the passed question.
		// Otherwise only the index from GetIndexOfCorrectAnswer is outlined. Buttons without an
		// outline are skipped.
		if( QuizQuestionsData.Instance.GetCurrentQuestion().numberCorrect > 0 )
		{
			for(int i = 0; i < QuizQuestionsData.Instance.GetCurrentQuestion().GetNumberOfAnswers(); i++)
			{
				if(QuizQuestionsData.Instance.IsCorrectAnswer( i, question ))
				{
					if(buttonDatas[ i ].outline)
					{
						buttonDatas[ i ].outline.enabled = true;
					}
				}
			}
		}
		else
		{
			int nCorrect = QuizQuestionsData.Instance.GetIndexOfCorrectAnswer();
			if(buttonDatas[ nCorrect ].outline)
			{
				buttonDatas[ nCorrect ].outline.enabled = true;
			}
		}
	}

	IEnumerator DoButtonSuccessFailureEffect(int buttonIndex, QuizQuestionsGame.AnswerResultType answerResultType, FunctionFinished callback = null)
	{
		// Colours the button by result and shows the matching icon. It then blinks the text every
		// 0.2 seconds until i reaches countAmountCallbackTime, where it calls the callback, leaves
		// the text visible and stops. Example: CORRECT stops at i = 10 after 11 waits, about 2.2
		// seconds, and the other listed results stop at i = 5, about 1.2 seconds. An unlisted
		// result keeps white and 10.
		ButtonData bd 					= buttonDatas[ buttonIndex ];
		Color colourToUse 				= Color.white;
		int countAmountCallbackTime		= 10;
		switch (answerResultType)
		{
			case QuizQuestionsGame.AnswerResultType.CORRECT:
				colourToUse = buttonColors.correct;
				if(bd.correctIcon)
				{
					bd.correctIcon.SetActive(true);
					bd.correctIcon.transform.localPosition += Vector3.up;
					bd.correctIcon.transform.localPosition -= Vector3.up;
				}
				if(bd.selectedIcon)
				{
					bd.selectedIcon.SetActive(false);
				}
				break;
			case QuizQuestionsGame.AnswerResultType.WRONG:
				colourToUse = buttonColors.wrong;
				if(bd.wrongIcon)
				{
					bd.wrongIcon.SetActive(true);
					bd.wrongIcon.transform.localPosition += Vector3.up;
					bd.wrongIcon.transform.localPosition -= Vector3.up;
				}
				if(bd.selectedIcon)
				{
					bd.selectedIcon.SetActive(false);
				}
				countAmountCallbackTime 		= 5;
				break;
			case QuizQuestionsGame.AnswerResultType.DONTKNOW:
				colourToUse = buttonColors.normal;
				if(bd.incorrectIcon)
				{
					bd.incorrectIcon.SetActive(true);
					bd.incorrectIcon.transform.localPosition += Vector3.up;
					bd.incorrectIcon.transform.localPosition -= Vector3.up;
				}
				if(bd.outline)
				{
					// Only the DONTKNOW case also outlines this button.
					bd.outline.enabled				= true;
				}
				countAmountCallbackTime				= 5;
				break;
			case QuizQuestionsGame.AnswerResultType.PARTIAL:
				colourToUse = buttonColors.partial;
				if(bd.incorrectIcon)
				{
					bd.incorrectIcon.SetActive(true);
					bd.incorrectIcon.transform.localPosition += Vector3.up;
					bd.incorrectIcon.transform.localPosition -= Vector3.up;
				}
				countAmountCallbackTime				= 5;
				break;
		}

		// White text here also clears the multi-select state that MultiSelected reads.
		SetButton(bd, colourToUse, Color.white);
		bd.whiteText.color = Color.white;

		for (int i = 0; i < 20; i++)
		{
			yield return new WaitForSeconds(0.2f);
			bd.whiteText.enabled = !bd.whiteText.enabled;
			if(i == countAmountCallbackTime)
			{
				if (callback != null)
				{
					callback();
				}
				bd.whiteText.enabled = true;

				break;
			}
		}


		yield return null;
	}

	private void SetButton(ButtonData buttonData, Color color, Color textColor)
	{
		// Image, stored colour and text change together, and the ping-pong receives the same
		// colour when present.
		buttonData.normalButtonImage.color 				= color;
		buttonData.colour 									= color;
		buttonData.whiteText.color 						= textColor;
		if(buttonData.colourPingPong != null)
		{
			buttonData.colourPingPong.SetImageColor( buttonData.colour );
			buttonData.colourPingPong.ResampleColour();
		}
	}

	public void DisableAnswers()
	{
		// Disables the Button components, not their GameObjects, so the buttons stay visible, and
		// halts each ping-pong.
		for (int i = 0; i < buttonDatas.Count; i++)
		{
			buttonDatas[i].button.enabled = false;
			EnableColourPingPongOnButton(i, false);
		}
	}

	public void DoSuccess(int buttonIndex, QuizQuestionsGame.AnswerResultType answerResultType, FunctionFinished callback)
	{
		// Input is off before the effect starts. The callback runs later from the coroutine, not
		// when this returns.
		DisableAnswers();

		StartCoroutine(DoButtonSuccessFailureEffect(buttonIndex, answerResultType, callback));
	}

	public Color GetColor(Button button)
	{
		for (int i = 0; i < buttonDatas.Count; i++)
		{
			if(buttonDatas[i].button == button)
			{
				return buttonDatas[i].colour;
			}
		}

		// Black is returned for a button this component does not manage.
		return Color.black;
	}

	public void Interactable(bool enable)
	{
		for (int i = 0; i < buttonDatas.Count; i++)
		{
			int answerNumber						= i - numberOfAnswers;
			// Slot 1 (index numberOfAnswers + 1) is skipped. Every other managed button, extra
			// slots included, gets the given state.
			if(answerNumber != 1)
			{
				buttonDatas[i].selectable.interactable = enable;
			}
		}
	}


	public int Index(Button button)
	{
		for (int i = 0; i < buttonDatas.Count; i++)
		{
			if(buttonDatas[i].button == button)
			{
				return i;
			}
		}

		// An unmanaged button also returns 0, the same as the first button, so callers cannot tell
		// the two apart.
		return 0;
	}
}
