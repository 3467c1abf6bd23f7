/*
 * Draws the aim preview from AimData: pooled line segments for the path, a bounce arrow or
 * no-bounce marker at the end, a no-move marker, and area-of-effect previews placed by the AoE
 * behavior. ShowAim rebuilds everything on each call, first despawning lines and recycling AoE
 * previews, so repeated calls while aiming reuse objects instead of piling them up. An animation
 * id lets a newer call cancel a running remainder coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Galnefen;
using BeastBreaker.Roguelike.Prototype.Abilities;

namespace BeastBreaker.Player
{
	public class AimView : MonoBehaviour
	{
		public LineRenderer remainderLine;
		public GameObject arrow;
		public GameObject noMoveDisplay;
		public GameObject noBounceDisplay;
		public Material solidMaterial;
		public Material dottedMaterialProjectile;
		public Material dottedMaterialAvatar;
		public PrefabPool linePool;

		/// <summary>
		/// Incremented to invalidate any running ShowRemainderCo, which exits once its captured id
		/// no longer matches.
		/// </summary>
		private int animId;
		private Vector2 remainderEndPos;
		private Vector3[] remainderPoints = new Vector3[2];
		
		private Vector3[] points = new Vector3[2];
		
		public List<Vector3> followPoints { get; private set; }

		/// <summary>
		/// Every preview ever instantiated, whereas the queue below holds only those currently
		/// hidden and ready for reuse.
		/// </summary>
		private List<AreaOfEffect> allAoePreviews = new List<AreaOfEffect>();
		private Queue<AreaOfEffect> inactiveAoePreviews = new Queue<AreaOfEffect>();

		private void OnDisable()
		{
			ClearAoe(true);
		}

		public void ShowAim(AimData data, Ability ability)
		{
			linePool.DespawnAll();
			
			Vector2 dir = (data.end - data.start).normalized;
			float dist = (data.end - data.start).magnitude;

			float segmentLength = float.MaxValue;
			int numSegments = 1;

			Color color = Color.white;

			if (data.isSolid)
			{
				// With segmentLength at float.MaxValue and one segment, the single pass gets
				// startDist 0 and endDist equal to dist, so neither radius trim applies and the
				// line spans start to end.
				for (int i = 0; i < numSegments; i++)
				{
					float startDist = segmentLength * i;
					float endDist = Mathf.Min(startDist + segmentLength, dist);
					if (startDist > 0)
					{
						startDist += data.radius;
					}

					if (endDist < dist)
					{
						endDist -= data.radius;
					}

					points[0] = data.start + dir * startDist;
					points[1] = data.start + dir * endDist;
					AimLine line = linePool.Spawn<AimLine>();
					line.line.SetPositions(points);
					line.line.sharedMaterial = solidMaterial;
					line.line.startWidth = data.radius * 2f;
					line.line.endWidth = data.radius * 2f;
				}
			}
			else
			{
				// The dotted line begins one step along the path, or at the end if the path is
				// shorter than a step; a step of 1 and dist of 3.5 start it 1 unit out.
				Vector2 position = data.start + dir * Mathf.Min(BBToolbox.I.gameSettings.stepSize, dist);
				
				points[0] = position;
				points[1] = data.end;
				
				AimLine line = linePool.Spawn<AimLine>();
				line.line.SetPositions(points);
				// A null projectile prefab selects the avatar material.
				line.line.sharedMaterial = data.projectileData.prefab == null ? dottedMaterialAvatar : dottedMaterialProjectile;
				line.line.startWidth = data.radius * 2f;
				line.line.endWidth = data.radius * 2f;
				line.line.startColor = color;
				line.line.endColor = color;
			}

			arrow.SetActive(data.doesBounce);
			arrow.transform.position = data.end;
			arrow.transform.up = data.endDir;
			noBounceDisplay.SetActive(!data.doesBounce);
			noBounceDisplay.transform.position = data.end;

			ClearAoe();
			if (data.aoeData != null)
			{
				switch (data.aoeData.behavior)
				{
					case AoeBehavior.StepInterval:
					case AoeBehavior.Constant:
						int counter = 0;
						float step = BBToolbox.I.gameSettings.stepSize;
						// Steps run from one stepSize out up to dist + 1: with step 1 and dist 3
						// that is steps 1, 2, 3 and 4, and with StepInterval 2 only counters 2 and
						// 4 pass the modulo.
						while (step <= dist + 1)
						{
							counter++;
							int interval = 0;
							if (data.aoeData.behavior == AoeBehavior.StepInterval)
							{
								// Without an ability the interval is 0, which places a preview at
								// every step.
								interval = ability == null ? 0 : data.aoeData.stepInterval.currentValue;
							}
							
							// Interval == 0 allows Constant AoeBehavior and StepInterval 0 to go to every step
							if (data.aoeData.behavior == AoeBehavior.Constant || interval <= 0 || counter % interval == 0)
							{
								CreateAoePreview(data.aoeData.prefab, data.start + data.startDir * step, data.startDir, data.aoeData.scale);
							}

							step += BBToolbox.I.gameSettings.stepSize;
						}
						break;
					case AoeBehavior.None:
						break;
					case AoeBehavior.StartOfMove:
						CreateAoePreview(data.aoeData.prefab, data.start, data.startDir, data.aoeData.scale);
						break;
					case AoeBehavior.FirstBounce:
					case AoeBehavior.EveryBounce:
						// The preview sits at the path end whenever the path bounces or has
						// distance left.
						if (data.doesBounce || data.doesHit)
						{
							CreateAoePreview(data.aoeData.prefab, data.end, data.startDir, data.aoeData.scale);
						}
						break;
					case AoeBehavior.EndOfMove:
						if (!data.doesBounce && data.isFullMovement)
						{
							CreateAoePreview(data.aoeData.prefab, data.end, data.startDir, data.aoeData.scale);
						}
						break;
					default:
						Debug.LogWarning($"AOEBehavior {data.aoeData.behavior} unsupported");
						break;
				}
			}

			remainderLine.enabled = false;
			if (remainderLine.enabled)
			{
				StartCoroutine(ShowRemainderCo(data));
			}
			else
			{
				// Bumping the id stops any remainder animation still running from an earlier call.
				animId++;
			}

			noMoveDisplay.transform.position = data.start;
			noMoveDisplay.SetActive(data.start == data.end);

			followPoints = new List<Vector3>();
			followPoints.Add(data.start);
			followPoints.Add(data.end);
		}

		private IEnumerator ShowRemainderCo(AimData data)
		{
			Vector2 endPos = data.end + data.endDir * data.remainingDist;
			// Skips re-animating when the new end point is within 0.01 of the one already shown.
			if (VoHelp.IsClose(endPos, remainderEndPos, 0.01f))
			{
				yield break;
			}

			animId++;
			int id = animId;
			remainderEndPos = endPos;
			remainderPoints[0] = data.end;
			remainderPoints[1] = data.end;
			remainderLine.SetPositions(remainderPoints);
			float maxTime = 0.0001f;
			// Duration scales with the remainder's length: 10 units gives 0.001 seconds.
			float showTime = maxTime * (endPos - data.end).magnitude;
			float t = 0;
			while (t < showTime)
			{
				yield return null;
				if (id != animId)
				{
					yield break;
				}
				
				t += Time.deltaTime;
				float tt = Mathf.Clamp01(t / showTime);
				// Only the first point moves, growing the line from the path end toward the
				// remainder end.
				remainderPoints[0] = Vector2.Lerp(data.end, remainderEndPos, tt);
				remainderLine.SetPositions(remainderPoints);
			}
			// Also covers a zero-length remainder, where the loop never runs.
			remainderPoints[0] = remainderEndPos;
			remainderLine.SetPositions(remainderPoints);
		}

		public void HideAim()
		{
			linePool.DespawnAll();
			arrow.SetActive(false);
			ClearAoe();
		}

		private void CreateAoePreview(AreaOfEffect prefab, Vector2 position, Vector2 direction, float scale)
		{
			// A null prefab is logged as an error, but the method carries on.
			if (prefab == null)
			{
				Debug.LogError("Trying to aim with an AOE, but the AOE prefab is null.");
			}
			
			AreaOfEffect aoe = null;

			// Reuses a hidden preview when one is queued; otherwise it instantiates a new one and
			// tracks it.
			if (inactiveAoePreviews.Count == 0)
			{
				aoe = GameObject.Instantiate(prefab);
				allAoePreviews.Add(aoe);
			}
			else
			{
				aoe = inactiveAoePreviews.Dequeue();
			}

			aoe.ShowAsPreview();
			aoe.transform.position = position;
			aoe.transform.up = direction;
			aoe.transform.localScale = Vector3.one * scale;
			aoe.gameObject.SetActive(true);
		}

		private void ClearAoe(bool destroy = false)
		{
			if (allAoePreviews.Count == 0)
			{
				return;
			}

			// The queue is rebuilt from the full list, so each surviving preview is queued exactly
			// once.
			inactiveAoePreviews.Clear();
			foreach (AreaOfEffect aoe in allAoePreviews)
			{
				// Destroyed instances compare equal to null under Unity's object equality and are
				// skipped.
				if (aoe == null)
				{
					continue;
				}
				
				if(destroy)
				{
					// Destroys the game objects as a nice to have before closing the game event
					// without it, sometimes, there's a bunch of these leftover that cause a bunch
					// of errors
					GameObject.Destroy(aoe.gameObject);
				}
				else
				{
					aoe.gameObject.SetActive(false);
					inactiveAoePreviews.Enqueue(aoe);
				}
			}
		}
	}
}
