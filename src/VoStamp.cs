/*
 * Floating text stamp. Spawn styles the attached TextMeshPro, records the world box the text will
 * fill after rising, and starts Float. Float grows and lifts the text over growTime, then fades it
 * over fadeTime and deactivates it. isAlive stays true from Spawn until the fade ends; the manager
 * relies on it to reuse idle stamps and to avoid overlapping live ones.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using Galnefen;
// ReSharper disable Unity.InefficientPropertyAccess

public class VoStamp : MonoBehaviour
{
	private TextMeshPro _text;

	public bool                     isAlive;
	public new TextMeshPro          text => _text != null ? _text : _text = GetComponent<TextMeshPro>();
	public     Camera               worldCam;
	public     Camera               uiCam;
	public     Bounds               textBounds;

	public void Spawn(Vector3 pos, Color color, StampInfo info, Rect? bounds)
	{
		isAlive = true;
		gameObject.SetActive(true);

		transform.position = TranslatePos(pos);
		text.font = info.font;
		text.sortingOrder = info.sortOrder;
		text.sortingLayerID = SortingLayer.NameToID(info.sortingLayer);
		text.fontSize = info.fontSize;
		text.color = color;
		if (info.fontMaterial != null)
			text.fontSharedMaterial = info.fontMaterial;

		text.ForceMeshUpdate();
		textBounds = new Bounds();
		// ForceMeshUpdate refreshes text.bounds for the new text. The box is shifted up by
		// moveDist to where the text ends, then padded by half a unit on each side.
		textBounds.SetMinMax(transform.TransformPoint(text.bounds.min + Vector3.up * info.moveDist), transform.TransformPoint(text.bounds.max + Vector3.up * info.moveDist));
		textBounds.Expand(new Vector3(1f,1f,1f));
		// Starts invisible; Float scales it from 0 to 1.
		transform.localScale = Vector3.zero;
		StartCoroutine(Float(pos, color, info, bounds));
	}

	private IEnumerator Float(Vector3 pos, Color color, StampInfo info, Rect? bounds)
	{
		yield return null;

		pos = RestrictPos(pos);
		float time = 0;
		while (time < info.growTime)
		{
			// The start is projected again every frame, so the stamp follows its anchor if the
			// cameras move. p runs from 0 to 1 through VoHelp.SmoothOut and drives both the rise
			// and the scale.
			Vector3 start = TranslatePos(pos);
			time += Time.deltaTime;
			float p = VoHelp.SmoothOut(Mathf.Clamp01(time/info.growTime));
			transform.position = RestrictPos(Vector3.Lerp(start, start + Vector3.up * info.moveDist, p));
			transform.localScale = Vector3.one * p;
			yield return null;
		}

		time = 0;
		while (time < info.fadeTime)
		{
			time += Time.deltaTime;
			float a = Mathf.Clamp01(time / info.fadeTime);
			text.color = VoHelp.Alpha(color, 1-a);
			yield return null;
		}

		isAlive = false;
		gameObject.SetActive(false);

		// Clamps a centre point so the text's current renderer box stays inside bounds; with no
		// bounds the point passes through unchanged. For example, bounds spanning x 0 to 10 with
		// text 4 wide keep x between 2 and 8.
		Vector3 RestrictPos(Vector3 p)
		{
			if (bounds == null)
				return p;

			Bounds eb = text.renderer.bounds;
			float x = eb.size.x / 2;
			float y = eb.size.y / 2;
			p.x = Mathf.Clamp(p.x, bounds.Value.min.x + x, bounds.Value.max.x - x);
			p.y = Mathf.Clamp(p.y, bounds.Value.min.y + y, bounds.Value.max.y - y);
			return p;
		}
	}

	// transforms world coordinates to screen, adds one in the forward direction, then translates them back into world space, effectively "projecting" them into world space
	private Vector3 TranslatePos(Vector3 p)
	{
		if (uiCam == null)
			return p;

		return uiCam.ScreenToWorldPoint(worldCam.WorldToScreenPoint(p) + Vector3.forward);
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		Vector2 p1 = textBounds.min;
		Vector2 p2 = textBounds.min + Vector3.right * textBounds.size.x;
		Vector2 p3 = textBounds.max;
		Vector2 p4 = textBounds.max - Vector3.right * textBounds.size.x;
		Gizmos.DrawLine(p1, p2);
		Gizmos.DrawLine(p2, p3);
		Gizmos.DrawLine(p3, p4);
		Gizmos.DrawLine(p4, p1);
	}

}
