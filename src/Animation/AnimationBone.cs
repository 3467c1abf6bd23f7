/*
 * Declares an empty MonoBehaviour with no fields or behaviour of its own.
 */
using UnityEngine;

namespace BeastBreaker.Animation
{
	public class AnimationBone : MonoBehaviour
	{
	}
}
