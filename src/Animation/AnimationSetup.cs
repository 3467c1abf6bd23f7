/*
 * Declares another empty MonoBehaviour that carries no data and runs no code.
 */
using UnityEngine;

namespace BeastBreaker.Animation
{
	public class AnimationSetup : MonoBehaviour
	{
	}
}
