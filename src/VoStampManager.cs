/*
 * Pools VoStamp objects under one persistent GameObject and spawns them through Stamp. StampInfo
 * carries the font, timing, movement and sorting settings that Stamp passes on to VoStamp.Spawn.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

[Serializable]
public class StampInfo
{
	public TMP_FontAsset font;
	public Material      fontMaterial;
	public float         fontSize      = 36f;
	public float         growTime      = 0.25f;
	public float         fadeTime      = 1f;
	public float         moveDist      = 100f;
	[SortingLayer] 
	public string        sortingLayer;
	public int           sortOrder     = 1000;
	public bool          avoidOverlaps = true;

	public StampInfo Copy()
	{
		return new StampInfo
		{
			font          = this.font,
			fontMaterial  = this.fontMaterial,
			fontSize      = this.fontSize,
			growTime      = this.growTime,
			fadeTime      = this.fadeTime,
			moveDist      = this.moveDist,
			sortOrder     = this.sortOrder
		};
	}
}

public class VoStampManager : MonoBehaviour
{
	/// <summary>
	/// Holds every stamp ever created; stamps are never removed, only reused once isAlive turns
	/// false.
	/// </summary>
	private List<VoStamp> stamps = new();

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void Stamp(string text, Color color, Vector3 position, StampInfo info, Camera worldCam = null, Camera uiCam = null, Rect? bounds = null)
	{
		VoStamp stamp = GetNextStamp();
		stamp.text.text = text;
		stamp.worldCam = worldCam;
		stamp.uiCam = uiCam;

		if (info.avoidOverlaps)
		{
			// A live stamp whose box contains the point this stamp would rise to lifts the start
			// height to that box's top. Stamps are checked in pool order.
			foreach (VoStamp stamp0 in stamps)
			{
				if (stamp0.isAlive && stamp0.textBounds.Contains(position + Vector3.up * info.moveDist))
				{
					position.y = stamp0.textBounds.max.y;
				}
			}
		}

		stamp.Spawn(position, color, info, bounds);
	}

	private VoStamp GetNextStamp()
	{
		foreach (VoStamp stamp in stamps)
		{
			if (!stamp.isAlive)
				return stamp;
		}

		// didnt find one, make new one
		VoStamp newStamp = new GameObject("Stamp", typeof(VoStamp), typeof(TextMeshPro)).GetComponent(typeof(VoStamp)) as VoStamp;
		stamps.Add(newStamp);
		newStamp.text.isOrthographic = true;
		newStamp.text.alignment = TextAlignmentOptions.Center;
		newStamp.text.enableWordWrapping = false;
		newStamp.transform.SetParent(transform);

		return newStamp;
	}

}
