/*
 * Runs a dialogue portrait. Transition methods fire a trigger on the root Animator and wait out
 * the playing clip, while the expression and facing properties drive a child Animator and sprite
 * collection. Awake must run before either property is set, since it creates the expression cache
 * and finds the child Animator. Each transition sets isOnScreen before its animation starts, and
 * expression changes made while on screen also fire a bump trigger on the root Animator.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Characters;
using BeastBreaker.Data;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Dialogue
{
	[RequireComponent(typeof(Animator))]
	public class DialogueActor : MonoBehaviour
	{
		private static readonly int START_CONVO_HASH = Animator.StringToHash("StartConversation");
		private static readonly int JOIN_CONVO_HASH = Animator.StringToHash("JoinConversation");
		private static readonly int SWAP_IN_HASH = Animator.StringToHash("SwapIn");
		private static readonly int SWAP_OUT_HASH = Animator.StringToHash("SwapOut");
		private static readonly int LEAVE_CONVO_HASH = Animator.StringToHash("LeaveConversation");
		private static readonly int END_CONVO_HASH = Animator.StringToHash("EndConversation");
		private static readonly int IS_FACING_RIGHT_HASH = Animator.StringToHash("IsFacingRight");
		private static readonly int EXPRESSION_BUMP_HASH = Animator.StringToHash("ExpressionBump");

		/// <summary>
		/// Trigger fired for any expression name the child Animator has no parameter for.
		/// </summary>
		private static readonly int DEFAULT_EXPRESSION_HASH = Animator.StringToHash("Default");



		[Header("Children")]
		[SerializeField] private RectTransform offset;
		[SerializeField] private CharacterSpriteCollection actor;

		[FMODUnity.EventRef] public string textTone;

		[HideInInspector] public float actorHeight = 1;
		[HideInInspector] public DialogueSideOfScreen preferredSide;
		[HideInInspector] public string displayName;

		public bool isOnScreen { get; private set; }

		private Animator animator;
		private Animator actorAnimator;

		private Dictionary<string, int> expressionHashes;

		private string _expression;
		public string expression
		{
			get { return _expression; }
			set
			{
				if(_expression != value)
				{
					// Each new name is looked up once among the child Animator's parameters and
					// its hash is cached. For example, an unknown "Angry" caches the Default hash,
					// so the Default trigger fires while the sprite collection still receives
					// "Angry".
					if(!expressionHashes.ContainsKey(value))
					{
						bool hasExpression = false;
						foreach (AnimatorControllerParameter parameter in actorAnimator.parameters)
						{
							if(parameter.name == value)
							{
								hasExpression = true;
								break;
							}
						}

						if(hasExpression)
						{
							expressionHashes[value] = Animator.StringToHash(value);
						}
						else
						{
							expressionHashes[value] = DEFAULT_EXPRESSION_HASH;
						}
					}

					// Bump runs before the new expression is stored, and only after an entrance
					// method has set isOnScreen.
					if(isOnScreen)
					{
						Bump();
					}

					_expression = value;
					actor.SetExpression(_expression, _isFacingRight, false);
					actorAnimator.SetTrigger(expressionHashes[value]);
				}
			}
		}

		private bool _isFacingRight;
		public bool isFacingRight
		{
			get { return _isFacingRight; }
			set 
			{ 
				if(_isFacingRight != value)
				{
					_isFacingRight = value;
					actor.SetExpression(_expression, _isFacingRight, false);
					actorAnimator.SetBool(IS_FACING_RIGHT_HASH, _isFacingRight);
					// Mirrors the whole actor horizontally: right-facing gives an x scale of 1,
					// left-facing gives -1.
					transform.localScale = new Vector3( isFacingRight ? 1 : -1, 1, 1 );
				}
			}
		}

		private void Awake()
		{
			animator = GetComponent<Animator>();
			// The child Animator lives on the parent of the sprite collection's object.
			actorAnimator = actor.transform.parent.GetComponent<Animator>();
			expressionHashes = new Dictionary<string, int>();
			preferredSide = DialogueSideOfScreen.Auto;
			isOnScreen = false;
			_expression = null;
			_isFacingRight = true;


			actor.assetGroup = BBAssetGroup.Dialogue;
		}

		public async Task StartConversation()
		{
			isOnScreen = true;

			animator.SetTrigger( START_CONVO_HASH );
			await WaitForAnimationToFinish();
		}

		public async Task JoinConversation()
		{
			isOnScreen = true;

			animator.SetTrigger( JOIN_CONVO_HASH );
			await WaitForAnimationToFinish();
		}

		public async Task SwapIn()
		{
			isOnScreen = true;

			animator.SetTrigger( SWAP_IN_HASH );
			await WaitForAnimationToFinish();
		}

		public async Task SwapOut()
		{
			isOnScreen = false;

			animator.SetTrigger( SWAP_OUT_HASH );
			await WaitForAnimationToFinish();
		}

		public async Task LeaveConversation()
		{
			isOnScreen = false;

			animator.SetTrigger( LEAVE_CONVO_HASH );
			await WaitForAnimationToFinish();
		}

		public async Task EndConversation()
		{
			isOnScreen = false;

			animator.SetTrigger( END_CONVO_HASH );
			await WaitForAnimationToFinish();
		}

		public void SetScale(float scale)
		{
			// Resets facing on the root and scales the offset uniformly while keeping the sign of
			// its y and z, so an offset y of -1 with scale 2 becomes -2.
			transform.localScale = new Vector3(isFacingRight ? 1 : -1, 1, 1);
			offset.transform.localScale = new Vector3
			(
				scale,
				Mathf.Sign(offset.transform.localScale.y) * scale,
				Mathf.Sign(offset.transform.localScale.z) * scale
			);
		}

		public void Bump()
		{
			animator.SetTrigger(EXPRESSION_BUMP_HASH);
		}

		private async Task WaitForAnimationToFinish()
		{
			// Waits briefly so the triggered state is current before reading its clip, then waits
			// the clip length minus that delay, so a 0.5 second clip takes about 0.5 seconds in
			// total. With no clip it waits 0.1 seconds.
			await Await.Seconds(0.01f);
			AnimatorClipInfo[] clipInfo = animator.GetCurrentAnimatorClipInfo(0);
			await Await.Seconds(clipInfo == null || clipInfo.Length == 0 || clipInfo[0].clip == null
				? 0.1f
				: clipInfo[0].clip.length - 0.01f);
		}

		public async Task PreloadExpressions(DialogueData conversation)
		{
			await actor.PreloadAll();
		}

		private void OnDrawGizmos()
		{
			Gizmos.color = Color.yellow;
			// Editor-only guide: a 1000-unit horizontal line through the actor's position.
			Gizmos.DrawLine
			(
				transform.position + new Vector3(-500, 0, 0),
				transform.position + new Vector3(500, 0, 0)
			); 
		}
	}
}
