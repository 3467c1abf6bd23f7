/*
 * ScriptableObject asset that groups shared visual settings: highlight colors, trigger-tile
 * materials and text stamp definitions.
 */
using System;
using UnityEngine;
[Serializable]
public class VisualSettings : ScriptableObject{
	[Header("Colors")]

	public Color varPositiveColor;

	public Color varNegativeColor;

	public Color hoverColor;

	[Header("Materials")]
	public Material triggerTileMaterial;
	
	/// <summary>
	/// Kept as a field separate from the non-UI trigger tile material.
	/// </summary>
	public Material triggerTileMaterialUI;

	[Header("Text Stamps")]
	public StampInfo genericStamp;

	public StampInfo damageStamp;

	public StampInfo criticalStamp;

	public StampInfo sparkStamp;
}
