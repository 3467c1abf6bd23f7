using System.Threading.Tasks;
using BeastBreaker.Data;
using UnityAsync;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Galnefen;
using Galnefen.Localization;

namespace BeastBreaker.Dialogue
{
	[RequireComponent(typeof(Animator))]
	public class DialogueBox : OpenCloseView
	{
		private static readonly float TEXT_SCROLL_SPEED = 75f;
		private static readonly float NONTERMINAL_PUNCTUATION_PAUSE = 0.15f;
		private static readonly float TERMINAL_PUNCTUATION_PAUSE = 0.45f;

		private static readonly int IS_BLIP_VISIBLE_HASH = Animator.StringToHash("IsBlipVisible");


		[SerializeField] [FMODUnity.EventRef] private string defaultTextTone;

		[Header("Children")]
		[SerializeField] private GameObject leftSpeakerName;
		[SerializeField] private TMP_Text leftSpeakerNameText;

		[SerializeField] private GameObject rightSpeakerName;
		[SerializeField] private TMP_Text rightSpeakerNameText;

		[SerializeField] private TMP_Text dialogueText;

		[SerializeField] private GameObject temporaryWarning;

		private TextView localizedDialogueText;

		private RectTransform dialogueTextTransform;
		private string plainText;
		private int numCharacters;
		private Color defaultColor;

		public bool isRevealingText { get; private set; }
		public bool isWaitingToAdvance { get; private set; }

		protected override void Awake()
		{
			base.Awake();

			plainText = "";
			numCharacters = 0;
			isRevealingText = false;
			isWaitingToAdvance = false;

			dialogueTextTransform = dialogueText.GetComponent<RectTransform>();
			defaultColor = dialogueText.color;

			temporaryWarning.SetActive(false);
		}

		public async Task SetSpeaker(string localizedTextKey, bool isOnRightSide = false)
		{
			if(isOnRightSide)
			{
				leftSpeakerName?.SetActive(false);
				rightSpeakerName?.SetActive(true);

				if(rightSpeakerNameText != null)
				{
					rightSpeakerNameText.text = await Localizer.GetString(localizedTextKey);
				}
			}
			else
			{
				rightSpeakerName?.SetActive(false);
				leftSpeakerName?.SetActive(true);

				if(leftSpeakerNameText != null)
				{
					leftSpeakerNameText.text = await Localizer.GetString(localizedTextKey);
				}
			}
		}

		public async Task ResolveTextLine(string textTone = null)
		{
			if(string.IsNullOrEmpty(textTone))
			{
				textTone = defaultTextTone;
			}
			isRevealingText = true;
			float deltaTime = 0;


			while(dialogueText.maxVisibleCharacters < numCharacters)
			{

				deltaTime += Time.deltaTime;
				// At 75 characters per second, one character is due after about 0.0133 s. Time
				// accumulates over frames until then and resets after each reveal, so at most one
				// character appears per frame.
				if(Mathf.FloorToInt(TEXT_SCROLL_SPEED * deltaTime) > 0)
				{
					deltaTime = 0;
					// To fix the weird Unity's extremely small visual blip. If we want really want scroll speed to be above our framerate those should be multiple revealing here
					for(int revealedTexts = 0; revealedTexts < 1; ++revealedTexts) // Trying really hard to make the small codebase make things moving faster if TEXT_SCROLL_SPEED becomes really fast. Jank Citation needed
					{
						// Indexes plainText with the visible count, so plainText must line up with
						// TextMeshPro's character count. SetText builds it from TextMeshPro's
						// parsed characters for that reason.
						char currentChar = plainText[dialogueText.maxVisibleCharacters];
						dialogueText.maxVisibleCharacters++;
						SoundController.I.PlayOneShot(textTone);

						// No pause after the final character.
						if(IsPunctuation(currentChar) && dialogueText.maxVisibleCharacters < numCharacters)
						{
							// To not pause between ! and ?
							if(IsExclamatoryPunctuation(currentChar) && dialogueText.maxVisibleCharacters < plainText.Length)
							{
								// In a run like "?!", every mark but the last skips the pause, so
								// the run pauses once.
								if(IsExclamatoryPunctuation(plainText[dialogueText.maxVisibleCharacters])) // to skip things like !?!! which would be Whaawmh!?!! and not Whaawmh?!?!
								{
									continue;
								}
							}

							await Await.Seconds(IsTerminalPunctuation(currentChar)
								? TERMINAL_PUNCTUATION_PAUSE
								: NONTERMINAL_PUNCTUATION_PAUSE);
						}
						// If we're not at the end, let's find the shorthand three dots
						else if(dialogueText.maxVisibleCharacters < numCharacters - 2 && plainText.Substring(dialogueText.maxVisibleCharacters, 3).Equals("..."))
						{
							await Await.Seconds(TERMINAL_PUNCTUATION_PAUSE);
						}
						else if(dialogueText.maxVisibleCharacters >= numCharacters)
						{
							break;
						}
					}
				}

				await Await.NextUpdate();
			}

			isRevealingText = false;
			// A short pause after the line finishes, before input can advance it. Advance() clears
			// the flag to end this method.
			await Await.Seconds(NONTERMINAL_PUNCTUATION_PAUSE);
			isWaitingToAdvance = true;
			await Await.Until( () => !isWaitingToAdvance );
		}

		/// <summary>
		/// Takes a localization key and uses it to set the text on the dialogue box, stripping the text of any keywords
		/// or icons and replacing them with the proper rich text. Also sets a few temporary variables for use in the
		/// scrolling, and clears up the localized text tools leftovers from previous uses.
		/// </summary>
		public async Task SetText(string localizedTextKey)
		{
			string localizedText = await Localizer.GetString(localizedTextKey);

			dialogueText.text = localizedText;
			
			// Shows all text temporarily so the mesh update measures the full line count and
			// height.
			dialogueText.maxVisibleCharacters = 99999;
			// Resets the top offset before measuring so an earlier line's centering does not skew
			// this one.
			dialogueTextTransform.offsetMax = new Vector2(dialogueTextTransform.offsetMax.x, 0);
			dialogueText.ForceMeshUpdate();
			
			dialogueText.alignment = dialogueText.textInfo.lineCount > 1
				? TextAlignmentOptions.TopLeft
				: TextAlignmentOptions.Top;
			
			float textHeight = dialogueText.GetRenderedValues().y;
			float boxHeight = dialogueTextTransform.rect.height;
			// Moves the top edge down by half the spare height to center the text vertically. With
			// a 100 box and 40 text, the offset is -30.
			dialogueTextTransform.offsetMax = new Vector2(dialogueTextTransform.offsetMax.x, (boxHeight - textHeight) / -2);

			numCharacters = dialogueText.textInfo.characterCount;
			System.Text.StringBuilder renderedText = new System.Text.StringBuilder(numCharacters);
			for(int i = 0; i < numCharacters; i++)
			{
				renderedText.Append(dialogueText.textInfo.characterInfo[i].character);
			}
			plainText = renderedText.ToString();
			// Hides all characters so ResolveTextLine can reveal them one at a time.
			dialogueText.maxVisibleCharacters = 0;
		}

		public void SetLineStatus(DialogueStatus status)
		{
			temporaryWarning.SetActive( status == DialogueStatus.Temporary );
		}

		public void FullyRevealText()
		{
			isRevealingText = false;
			// Setting isRevealingText false does not stop a running ResolveTextLine. Its loop just
			// ends because every character is now visible.
			dialogueText.maxVisibleCharacters = 99999;
		}

		public void ClearText()
		{
			dialogueText.text = "";
		}

		public void Advance()
		{
			isWaitingToAdvance = false;
		}

		private bool IsTerminalPunctuation(char c)
		{
			return c.Equals('.') || IsExclamatoryPunctuation(c) || c.Equals('…');
		}

		private bool IsExclamatoryPunctuation(char c)
		{
			return c.Equals('!') || c.Equals('?');
		}

		private bool IsPunctuation(char c)
		{
			return c.Equals(',') || IsTerminalPunctuation(c);
		}
	}
}
