using System.Threading.Tasks;
using UnityEngine;
using UnityAsync;
using Object = UnityEngine.Object;

namespace BeastBreaker
{
	public class World : VoSingleton<World>
	{
		// ---------- Statics
		private static float _timeScale = 1f;
		/// <summary>
		/// Returns 0 while frozen, whatever scale was set; the stored scale comes back on unfreeze.
		/// </summary>
		public static float timeScale
		{
			set
			{
				_timeScale = value;
			}
			get
			{
				if (isFrozen)
				{
					return 0;
				}
				return _timeScale;
			}
		}

		/// <summary>
		/// Determines if the world can currently progress. Most entity actions should wait for the world to unfreeze before continuing.
		/// </summary>
		public static bool isFrozen => isFrozenIndefinitely || temporaryFreezeDuration > 0f;

		static bool isFrozenIndefinitely = false;
		static float temporaryFreezeDuration = 0f;
		
		// ---------- Properties
		/// <summary>
		/// More like "Game Delta Time"
		/// </summary>
		public static float deltaTime
		{
			get
			{
				// Example: with a timeScale of 1 and a 0.02 s frame, the result is 0.03.
				return
					timeScale
					*
					Time.deltaTime
					*
					1.5f // 1.5 standard timescale for the nice game flow.
					;
			}
		}

		// ---------- MonoBehaviour Methods
		void Update()
		{
			// Counts down in real frame time and not World.deltaTime, which is 0 while frozen and
			// would never thaw.
			temporaryFreezeDuration = Mathf.Max(0, temporaryFreezeDuration - Time.deltaTime);
		}

		// ---------- Statics
		public static void Freeze()
		{
			isFrozenIndefinitely = true;
		}

		public static void Freeze(float duration)
		{
			// Takes the longer of the two, so a short freeze never cuts a longer one short.
			temporaryFreezeDuration = Mathf.Max(duration, temporaryFreezeDuration);
		}
		
		/// <summary>
		/// Clears both the indefinite freeze and any remaining timed freeze.
		/// </summary>
		public static void Unfreeze()
		{
			isFrozenIndefinitely = false;
			temporaryFreezeDuration = 0f;
		}

		public static async Task WaitUntilUnfrozen()
		{
			await Await.Until(() => !isFrozen);
		}
	}
}
