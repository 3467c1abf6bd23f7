/*
 * Presents a conversation on screen: a background, up to two actors in left and right slots, a
 * dialogue box, overlay images, sounds, music and screen shake. A caller opens the view, sets the
 * background, starts a conversation, then speaks lines, moves actors and plays effects, and
 * finally ends it. Slot occupants live in onScreenActors. Every change of occupant recomputes one
 * shared scale so the tallest actor fits, and Update eases that scale and applies it to both
 * slots. Advancing comes from the continue button or submit input through onAdvance, and a
 * completed skip hold raises onSkip.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Characters;
using BeastBreaker.Data;
using DG.Tweening;
using FMODUnity;
using UnityAsync;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Galnefen;
using Galnefen.FX;

namespace BeastBreaker.Dialogue
{

	/// <summary>
	/// Besides the required Animator and CanvasScaler, Awake, Open and Close also fetch a
	/// CanvasGroup and an Image from this same object, so both must be present.
	/// </summary>
	[RequireComponent(typeof(Animator))]
	[RequireComponent(typeof(CanvasScaler))]
	public class DialogueOverlayView : MonoBehaviour
	{
		/// <summary>
		/// Raised by a continue button click, or by UI/Submit input while isOpen; subscribers
		/// decide what advancing does.
		/// </summary>
		public Action onAdvance;
		
		[Header("Children")]
		[SerializeField] public DialogueBox dialogueBox;
		[SerializeField] public RectTransform leftSide;
		[SerializeField] public RectTransform center;
		[SerializeField] public RectTransform rightSide;
		[SerializeField] private Button continueButton;
		[SerializeField] private Image backgroundImage;
		/// <summary>
		/// ShakeScreen gives every shaker the same definition at once.
		/// </summary>
		[SerializeField] private ShakeController[] shakers;
		/// <summary>
		/// Holds overlay images. Awake assigns it the Dialogue asset group, and ShowOverlay selects
		/// an image by using the overlay id name as its expression key.
		/// </summary>
		[SerializeField] private CharacterSpriteCollection dialogueEffects;
		[SerializeField] private OpenCloseView overlayView;
		[SerializeField] private HoldInteraction skipInteraction;
		
		[Header("Backgrounds")]
		[SerializeField] private AssetReferenceSprite backgroundOutside;
		[SerializeField] private AssetReferenceSprite backgroundHearth;
		[SerializeField] private AssetReferenceSprite backgroundKitchen;
		[SerializeField] private AssetReferenceSprite backgroundForge;
		[SerializeField] private AssetReferenceSprite backgroundCellar;
		[SerializeField] private AssetReferenceSprite backgroundForest;
		[SerializeField] private AssetReferenceSprite backgroundSwamp;
		[SerializeField] private AssetReferenceSprite backgroundBeach;
		[SerializeField] private AssetReferenceSprite backgroundDesert;
		[SerializeField] private AssetReferenceSprite backgroundMountain;
		[SerializeField] private AssetReferenceSprite backgroundCastle;
		
		[Header("Sounds")]
		[SerializeField][EventRef] private string soundBeastRoar;
		[SerializeField][EventRef] private string soundBeastStomp;
		[SerializeField][EventRef] private string soundAnvil;
		[SerializeField][EventRef] private string soundAlchemillaRecording;
		[SerializeField][EventRef] private string soundCannon;
		[SerializeField][EventRef] private string soundCollapse;
		[SerializeField][EventRef] private string soundBushRustle;
		[SerializeField][EventRef] private string soundEarthquake;
		[SerializeField][EventRef] private string soundSplash;

		[Header("Effects")] 
		[SerializeField] private Galnefen.FX.ShakeDefinition shake;
		[SerializeField] private Galnefen.FX.ShakeDefinition smallShake;
		[SerializeField] private Galnefen.FX.ShakeDefinition longShake;

		[Header("Tweaks")]
		public float globalActorScale = .5f;
		public float minActorHeight = 2.5f;
		public float ActorScaleChangeDuration = 2.2f;
		
		private static readonly int OpenHash = Animator.StringToHash("Open");
		private static readonly int CloseHash = Animator.StringToHash("Close");
		private Animator animator;
		private CanvasScaler canvasScaler;
		/// <summary>
		/// Awake adds Left and Right entries set to null; leftActor and rightActor read and write
		/// these entries, so they are only usable after Awake.
		/// </summary>
		private Dictionary<DialogueSideOfScreen, DialogueActor> onScreenActors;
		private DialogueActor leftActor {
			get => onScreenActors[DialogueSideOfScreen.Left];
			set => onScreenActors[DialogueSideOfScreen.Left] = value;
		}

		private DialogueActor rightActor {
			get => onScreenActors[DialogueSideOfScreen.Right];
			set => onScreenActors[DialogueSideOfScreen.Right] = value;
		}
		/// <summary>
		/// The last speaker, used so Bump runs only when the speaker changes; OnEnable resets it.
		/// </summary>
		private DialogueActor lastActor;
		/// <summary>
		/// actorScale is applied every frame; start and target are the ends of the current ease,
		/// and timeLeft counts it down.
		/// </summary>
		private float actorScale;
		private float actorScaleStart;
		private float actorScaleTarget;
		private float actorScaleChangeTimeLeft;
		/// <summary>
		/// Remembered so GetCurrentMusicTrack can treat the Outside background specially.
		/// </summary>
		private DialogueBackground background;
		private bool isOpen;
		/// <summary>
		/// The track started by the PlayMusic effect, or None when no dialogue music is playing.
		/// </summary>
		private MusicTrack currentDialogueMusic = MusicTrack.None;


		void Awake()
		{
			animator = GetComponent<Animator>();
			canvasScaler = GetComponent<CanvasScaler>();
			onScreenActors = new Dictionary<DialogueSideOfScreen, DialogueActor>();
			onScreenActors.Add(DialogueSideOfScreen.Left, null);
			onScreenActors.Add(DialogueSideOfScreen.Right, null);
			actorScale = 1;
			actorScaleStart = 1;
			actorScaleTarget = 1;
			actorScaleChangeTimeLeft = 0;
			dialogueEffects.assetGroup = BBAssetGroup.Dialogue;
			// The view starts invisible.
			GetComponent<CanvasGroup>().alpha = 0;

		}

		void OnEnable()
		{
			lastActor = null;
			// OnDisable removes every button listener, so re-enabling does not stack duplicates,
			// but any listener added elsewhere is removed too.
			continueButton.onClick.AddListener((() =>
			{
				onAdvance?.Invoke();
			}));
			skipInteraction.onCompleteHold += OnConfirmSkip;
		}

		void OnDisable()
		{
			continueButton.onClick.RemoveAllListeners();
			skipInteraction.onCompleteHold -= OnConfirmSkip;
		}

		void Update()
		{
			// Submit only advances while isOpen, which Open and Close set before their animations
			// play.
			if (isOpen && GalnefenInput.I.IsActionTriggered("UI/Submit"))
			{
				onAdvance?.Invoke();
			}
			
			if (actorScaleChangeTimeLeft > 0)
			{
				actorScaleChangeTimeLeft = Mathf.Max(0, actorScaleChangeTimeLeft - Time.deltaTime);
				// With a duration of 2.2, t = 1 - (timeLeft - 0.6) / 1.6 rises from 0 to 1 over
				// the first 1.6 s and stays clamped at 1 for the last 0.6 s, so the target scale
				// is held at the end.
				actorScale = Mathf.Lerp(actorScaleStart, actorScaleTarget,
					VoHelp.Smooth(Mathf.Clamp01(1 - ((actorScaleChangeTimeLeft - .6f) / (ActorScaleChangeDuration - .6f))), 2));
			}

			// The scale is applied every frame, even when it is not changing, so a newly placed
			// actor takes the current scale on the next frame.
			if (leftActor != null)
			{
				leftActor.SetScale(actorScale);
			}

			if (rightActor != null)
			{
				rightActor.SetScale(actorScale);
			}
		}

		/// <summary>
		/// isOpen is set before the animation, so submit input can advance while the view is still
		/// opening.
		/// </summary>
		public async Task Open()
		{
			isOpen = true;
			animator.SetTrigger(OpenHash);
			GetComponent<Image>().enabled = true;
			await WaitForAnimationToFinish();
		}

		public async Task Close()
		{
			isOpen = false;
			animator.SetTrigger(CloseHash);
			GetComponent<Image>().enabled = false;
			await WaitForAnimationToFinish();
		}

		/// <summary>
		/// Workshop maps to backgroundForge and Mountains to backgroundMountain. The background
		/// field is stored before the sprite load is awaited.
		/// </summary>
		public async Task SetBackground(DialogueBackground background)
		{
			AssetReferenceSprite sprite = null;
			switch (background)
			{
				case DialogueBackground.Outside:
					sprite = backgroundOutside;
					break;
				case DialogueBackground.Cellar:
					sprite = backgroundCellar;
					break;
				case DialogueBackground.Hearth:
					sprite = backgroundHearth;
					break;
				case DialogueBackground.Workshop:
					sprite = backgroundForge;
					break;
				case DialogueBackground.Kitchen:
					sprite = backgroundKitchen;
					break;
				case DialogueBackground.Forest:
					sprite = backgroundForest;
					break;
				case DialogueBackground.Swamp:
					sprite = backgroundSwamp;
					break;
				case DialogueBackground.Beach:
					sprite = backgroundBeach;
					break;
				case DialogueBackground.Desert:
					sprite = backgroundDesert;
					break;
				case DialogueBackground.Mountains:
					sprite = backgroundMountain;
					break;
				case DialogueBackground.Castle:
					sprite = backgroundCastle;
					break;
			}

			this.background = background;
			// The sprite is loaded through the asset manager in the Dialogue group; with no sprite
			// the image is cleared and disabled.
			backgroundImage.sprite = sprite != null ? await BBAssetManager.I.Load<Sprite>(sprite, BBAssetGroup.Dialogue, $"{background} dialogue background sprite") : null;
			backgroundImage.enabled = sprite != null;
		}

		/// <summary>
		/// Resets the overlay and places actors directly, without join or swap animations. The left
		/// actor faces right and the right one faces left, the scale snaps to its target, and both
		/// actors' start tasks are awaited together. A null actor empties its slot.
		/// </summary>
		public async Task StartConversation(DialogueActor leftActor, string leftActorExpression, DialogueActor rightActor, string rightActorExpression)
		{
			dialogueEffects.Hide();
			overlayView.CloseInstantly();
			
			List<Task> tasks = new List<Task>();

			this.leftActor = leftActor;
			if (leftActor != null)
			{
				leftActor.transform.SetParent(leftSide, false);
				leftActor.transform.localPosition = new Vector3(0, 0, 0);
				leftActor.preferredSide = DialogueSideOfScreen.Left;
				leftActor.gameObject.SetActive(true);
				leftActor.isFacingRight = true;
				leftActor.expression = leftActorExpression;
				tasks.Add(leftActor.StartConversation());
			}

			this.rightActor = rightActor;
			if (rightActor != null)
			{
				rightActor.transform.SetParent(rightSide, false);
				rightActor.transform.localPosition = new Vector3(0, 0, 0);
				rightActor.preferredSide = DialogueSideOfScreen.Right;
				rightActor.gameObject.SetActive(true);
				rightActor.isFacingRight = false;
				rightActor.expression = rightActorExpression;
				tasks.Add(rightActor.StartConversation());
			}
			CheckForActorScaleChange(true);
			await Task.WhenAll(tasks);
		}

		public void SetLineStatus(DialogueStatus status)
		{
			dialogueBox.SetLineStatus(status);
		}

		/// <summary>
		/// Runs in stages: place the actor, set speaker name and text together, open the box if it
		/// is closed, bump on a speaker change, then resolve the text with the actor's tone. The
		/// token is only checked between stages and is not passed on to MoveActorOnScreen or
		/// ResolveTextLine.
		/// </summary>
		public async Task SpeakLine(DialogueActor actor, string nameOverrideLocalizationKey, string localizedTextKey, string expression, DialogueSideOfScreen side, CancellationToken cancellationToken = default)
		{
			await MoveActorOnScreen(actor, expression, side);
			if (cancellationToken.IsCancellationRequested)
			{
				return;
			}
			// The flag is true when the actor sits in the right slot, because MoveActorOnScreen
			// makes only left actors face right.
			await Task.WhenAll(dialogueBox.SetSpeaker(nameOverrideLocalizationKey ?? actor.displayName, !actor.isFacingRight), dialogueBox.SetText(localizedTextKey));

			if (!dialogueBox.isOpen)
			{
				await dialogueBox.Open();
			}

			if (cancellationToken.IsCancellationRequested)
			{
				return;
			}
			if (lastActor != actor)
			{
				actor.Bump();
				lastActor = actor;
			}
			await dialogueBox.ResolveTextLine(actor.textTone);
		}
		
		/// <summary>
		/// With side None, the side is resolved in this order: the slot the actor already holds,
		/// then its preferredSide, then the left slot if it is empty, else the right. E.g. a new
		/// actor with preferredSide Left while Left is occupied swaps out the current occupant.
		/// </summary>
		public async Task MoveActorOnScreen(DialogueActor actor, string expression, DialogueSideOfScreen side, CancellationToken cancellationToken = default)
		{
			// Determine side automatically
			if (side == DialogueSideOfScreen.None)
			{
				if (actor.Equals(leftActor))
				{
					side = DialogueSideOfScreen.Left;
				}
				else if (actor.Equals(rightActor))
				{
					side = DialogueSideOfScreen.Right;
				}
				else if (actor.preferredSide != DialogueSideOfScreen.None)
				{
					side = actor.preferredSide;
				}
				else
				{
					if (leftActor == null)
					{
						side = DialogueSideOfScreen.Left;
					}
					else
					{
						side = DialogueSideOfScreen.Right;
					}
				}
			}
			
			// Remove from other side to prevent duplicates
			if (side == DialogueSideOfScreen.Left && actor.Equals(rightActor))
			{
				rightActor = null;
				await actor.LeaveConversation();
			}
			if (side == DialogueSideOfScreen.Right && actor.Equals(leftActor))
			{
				leftActor = null;
				await actor.LeaveConversation();
			}
			if (cancellationToken.IsCancellationRequested)
			{
				return;
			}

			actor.gameObject.SetActive(true);
			if (expression != null)
			{
				actor.expression = expression;
			}
			actor.preferredSide = side;
			actor.isFacingRight = side == DialogueSideOfScreen.Left;
			actor.transform.SetParent(side == DialogueSideOfScreen.Left ? leftSide : rightSide, false);
			actor.transform.localPosition = new Vector3(0, 0, 0);
			// If the slot is empty the actor joins. If another actor holds it, the two swap
			// concurrently. If it already holds this actor, only the expression, facing and
			// transform are updated.
			if (onScreenActors[side] == null)
			{
				onScreenActors[side] = actor;
				CheckForActorScaleChange();
				await actor.JoinConversation();
			}
			else if (!onScreenActors[side].Equals(actor))
			{
				var tempActor = onScreenActors[side];
				onScreenActors[side] = actor;
				CheckForActorScaleChange();
				await Task.WhenAll(
					tempActor.SwapOut(),
					actor.SwapIn()
				);
			}
		}

		/// <summary>
		/// Steps through enum values from Left to Right and compares by reference. Unlike the side
		/// overload, it also closes the dialogue box while the actor leaves.
		/// </summary>
		public async Task MoveActorOffScreen(DialogueActor actor, CancellationToken cancellationToken = default)
		{
			for (var position = DialogueSideOfScreen.Left; position <= DialogueSideOfScreen.Right; position++)
			{
				if (onScreenActors[position] == actor)
				{
					onScreenActors[position] = null;
					await Task.WhenAll(
						actor.LeaveConversation(),
						dialogueBox.Close()
					);
					CheckForActorScaleChange();
				}
			}
		}

		/// <summary>
		/// Does not close the dialogue box.
		/// </summary>
		public async Task MoveActorOffScreen(DialogueSideOfScreen side)
		{
			if (onScreenActors[side] != null)
			{
				var actor = onScreenActors[side];
				onScreenActors[side] = null;
				await actor.LeaveConversation();
				CheckForActorScaleChange();
			}
		}

		public void ChangeExpression(DialogueActor actor, string expression)
		{
			actor.expression = expression;
		}

		/// <summary>
		/// Parsing ignores case, e.g. "beastroar" parses to BeastRoar; an unparsable or null string
		/// logs an error and returns default(T).
		/// </summary>
		private T StringToEnum<T>(string str) where T : struct, Enum
		{
			if (Enum.TryParse(str, true, out T result))
			{
				return result;
			}
			Debug.LogError($"Invalid value {str} for enum {typeof(T)}");
			return default;
		}

		/// <summary>
		/// Shakes and overlays are awaited; music and sound effects return at once.
		/// </summary>
		public async Task PlayEffect(DialogueEffectType effect, string parameter = null)
		{
			switch (effect)
			{
				case DialogueEffectType.Screenshake:
					await ShakeScreen(0);
					break;
				case DialogueEffectType.ScreenshakeSmall:
					await ShakeScreen(1);
					break;
				case DialogueEffectType.ScreenshakeLong:
					await ShakeScreen(2);
					break;
				case DialogueEffectType.ShowOverlay:
					await ShowOverlay(StringToEnum<DialogueOverlayId>(parameter));
					break;
				case DialogueEffectType.ClearOverlay:
					await ClearOverlay();
					break;
				case DialogueEffectType.PlayMusic:
					// PlayMusic stops any earlier dialogue track, fades the current background
					// track to 0, then starts the requested track; StopMusic fades the background
					// back to 1.
					if (currentDialogueMusic != MusicTrack.None)
					{
						SoundController.I.StopMusic(currentDialogueMusic);
					}
					SoundController.I.SetMusicVolumeSmooth(GetCurrentMusicTrack(), 0);
					SoundController.I.PlayMusic(StringToEnum<MusicTrack>(parameter));
					currentDialogueMusic = StringToEnum<MusicTrack>(parameter);
					break;
				case DialogueEffectType.StopMusic:
					SoundController.I.SetMusicVolumeSmooth(GetCurrentMusicTrack(), 1);
					SoundController.I.StopMusic(currentDialogueMusic);
					currentDialogueMusic = MusicTrack.None;
					break;
				case DialogueEffectType.NoMusic:
					if (currentDialogueMusic != MusicTrack.None)
					{
						SoundController.I.StopMusic(currentDialogueMusic);
					}
					SoundController.I.SetMusicVolumeSmooth(GetCurrentMusicTrack(), 0);
					currentDialogueMusic = MusicTrack.None;
					break;
				case DialogueEffectType.PlaySound:
					// An unmatched id yields a null event path, which is passed to PlayOneShot as
					// is.
					var eventRef = StringToEnum<DialogueSoundId>(parameter) switch
					{
						DialogueSoundId.BeastRoar => soundBeastRoar,
						DialogueSoundId.BeastStomp => soundBeastStomp,
						DialogueSoundId.Anvil => soundAnvil,
						DialogueSoundId.AlchemillaRecording => soundAlchemillaRecording,
						DialogueSoundId.Cannon => soundCannon,
						DialogueSoundId.Collapse => soundCollapse,
						DialogueSoundId.BushRustle => soundBushRustle,
						DialogueSoundId.Earthquake => soundEarthquake,
						DialogueSoundId.CharacterSplash => soundSplash,
						_ => null
					};
					SoundController.I.PlayOneShot(eventRef);
					break;
			}
		}
		
		public async Task ShakeScreen(int shakeId)
		{
			var shakeDefinition = shake;
			if (shakeId == 1)
			{
				shakeDefinition = smallShake;
			}
			else if (shakeId == 2)
			{
				shakeDefinition = longShake;
			}
			foreach (var shaker in shakers)
			{
				shaker.Shake(shakeDefinition);
			}
			// Waits for the shake's duration plus half a second.
			await Await.Seconds(shakeDefinition.duration + .5f);
		}
		
		public async Task ShowOverlay(DialogueOverlayId id)
		{
			var overlayId = id.ToString();
			// The image is preloaded before it is shown, so it is ready when the overlay opens.
			await dialogueEffects.Preload(overlayId);
			dialogueEffects.SetExpression(overlayId);
			await overlayView.Open();
		}

		public async Task ClearOverlay()
		{
			// Closes first and hides afterwards, so the image stays visible during the close
			// animation.
			await overlayView.Close();
			dialogueEffects.Hide();
		}

		public async Task EndConversation()
		{
			await Cleanup(true);
		}

		/// <summary>
		/// Ends both actors, closes the box and optionally stops dialogue music, all concurrently.
		/// The slots keep their actors until StartConversation overwrites them.
		/// </summary>
		private async Task Cleanup(bool doStopMusic)
		{
			List<Task> tasks = new List<Task>();
			if (leftActor != null)
			{
				tasks.Add(leftActor.EndConversation());
			}

			if (rightActor != null)
			{
				tasks.Add(rightActor.EndConversation());
			}

			if (dialogueBox.isOpen)
			{
				tasks.Add(dialogueBox.Close());
			}

			if (doStopMusic && currentDialogueMusic != MusicTrack.None)
			{
				tasks.Add(PlayEffect(DialogueEffectType.StopMusic));
			}
			await Task.WhenAll(tasks);
		}

		/// <summary>
		/// Waits one second and then cleans up while leaving the music playing.
		/// </summary>
		async void CreditsCleanup()
		{
			await Await.Seconds(1);
			await Cleanup(false);
		}

		async Task WaitForAnimationToFinish()
		{
			// The short wait lets the animator act on the trigger before the clip is read.
			await Await.Seconds(.01f); // wait one frame
			AnimatorClipInfo[] clipInfo = animator.GetCurrentAnimatorClipInfo(0);
			// Waits for the layer 0 clip length minus the earlier 0.01 s, e.g. a 0.5 s clip takes
			// about 0.5 s in total; with no clip it waits 0.1 s.
			await Await.Seconds((clipInfo == null || clipInfo.Length == 0 || clipInfo[0].clip == null) ? .1f : clipInfo[0].clip.length - .01f);
		}
		
		private void OnConfirmSkip()
		{
			onSkip?.Invoke();
		}
		
		private MusicTrack GetCurrentMusicTrack()
		{
			// On the Outside background the track is always OutsideBase, regardless of what the
			// sound controller reports.
			return background == DialogueBackground.Outside ? MusicTrack.OutsideBase : SoundController.I.GetCurrentMusicTrack();
		}
		
		/// <summary>
		/// Only restarts the ease when the target changes. It starts from the current, possibly
		/// mid-ease, scale so there is no jump; applyImmediately snaps to the target instead.
		/// </summary>
		private void CheckForActorScaleChange(bool applyImmediately = false)
		{
			var actorHeight = minActorHeight;
			if (leftActor != null)
			{
				actorHeight = Mathf.Max(actorHeight, leftActor.actorHeight * globalActorScale);
			}
			if (rightActor != null)
			{
				actorHeight = Mathf.Max(actorHeight, rightActor.actorHeight * globalActorScale);
			}
			var target = 1 / actorHeight;
			if (actorScaleTarget != target)
			{
				actorScaleStart = actorScale;
				actorScaleTarget = target;
				if (applyImmediately)
				{
					actorScale = target;
					actorScaleChangeTimeLeft = 0;
				}
				else
				{
				actorScaleChangeTimeLeft = ActorScaleChangeDuration;
				}
			}
		}

		/// <summary>
		/// Raised when the skip hold interaction completes.
		/// </summary>
		public Action onSkip;
	}

}
