using UnityEngine;
using BeastBreaker.Beasts.Parts;
using Galnefen;
using BeastBreaker.Beasts.Tiles;
using UnityEngine.Events;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace BeastBreaker.Beasts
{
	public class BeastBoneSetup : MonoBehaviour
	{
	}
}
