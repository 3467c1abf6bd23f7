/*
 * Colours a mesh with four corner colours blended bilinearly across its bounds, and animates those
 * colours for flashes and blinks. The colours go into a separate mesh that is attached as the
 * renderer's additional vertex stream; in the editor they are also written into the shared mesh
 * and saved. The flash and blink coroutines overwrite the corner fields and call RebuildColors at
 * each step. They share the saved start colours and the flashing and blinking flags, so whichever
 * effect finishes last can restore the original colours.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Rendering
{
	[RequireComponent(typeof(MeshFilter))]
	[ExecuteAlways]
	public class ColorMesh : VoSerializeMesh
	{
		[Header("Color")]
		public Color tlColor = Color.white;
		public Color trColor = Color.white;
		public Color blColor = Color.white;
		public Color brColor = Color.white;

		/// <summary>
		/// Counters that are bumped to cancel running coroutines; each coroutine exits once its
		/// captured id no longer matches.
		/// </summary>
		int blinkId;
		int flashId;
		bool flashing;
		bool blinking;
		Color startTL;
		Color startTR;
		Color startBL;
		Color startBR;
		
		public override void Awake()
		{
			base.Awake();
            meshFilter = GetComponent<MeshFilter>();
		}

		void OnDisable()
		{
			StopBlink();
		}

		[ContextMenu("Refresh Meshes")]
		public void RefreshMesh()
		{
			if (meshFilter == null)
			{
				meshFilter = GetComponent<MeshFilter>();
			}
			// Copies the current mesh into a new one, so the corner colours are written to the
			// copy and not to the previously shared mesh.
			Mesh originalMesh = meshFilter.sharedMesh;
			Mesh newMesh   = new Mesh();
			newMesh.vertices = originalMesh.vertices;
			newMesh.triangles = originalMesh.triangles;
			newMesh.normals = originalMesh.normals;
			newMesh.uv = originalMesh.uv;
			meshFilter.sharedMesh = newMesh;
			
			RebuildColors();
			SaveMesh();
		}

		void OnValidate()
		{
			if (Application.isPlaying)
			{
				return;
			}

			if (meshFilter == null)
			{
				meshFilter = GetComponent<MeshFilter>();
			}

			if (meshRenderer == null)
			{
				meshRenderer = GetComponent<MeshRenderer>();
			}
		}

		public override void RebuildColors()
		{
			base.RebuildColors();
			Mesh colorMesh = new Mesh();

			colorMesh.vertices = mesh.vertices;

			Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
			Vector2 max = new Vector2(float.MinValue, float.MinValue);
			foreach (var vert in colorMesh.vertices)
            {
				min.x = Mathf.Min(min.x, vert.x);
				min.y = Mathf.Min(min.y, vert.y);
				max.x = Mathf.Max(max.x, vert.x);
				max.y = Mathf.Max(max.y, vert.y);
            }

			var cnt = colorMesh.vertices.Length;
			var colors = new Color[cnt];
			for (var i = 0; i < cnt; ++i)
			{
				// Each vertex is normalised into the mesh bounds, 0..1 on each axis. The corners
				// are then blended bilinearly: x chooses between the left and right colours, and y
				// between the bottom and top.
				var point = VoHelp.Delerp(min, max, colorMesh.vertices[i]);
				var colA = Color.Lerp(tlColor, trColor, point.x);
				var colB = Color.Lerp(blColor, brColor, point.x);
				colors[i] = Color.Lerp(colB, colA, point.y);
			}
			colorMesh.colors = colors;
			// Passing true makes the mesh no longer readable from script once it has been
			// uploaded.
			colorMesh.UploadMeshData(true);
			Mesh oldStream = meshRenderer.additionalVertexStreams;
			meshRenderer.additionalVertexStreams = colorMesh;
			// The previous colour stream is destroyed once it is replaced. Edit mode needs
			// DestroyImmediate because Destroy is not allowed outside play mode.
			if (oldStream != null && oldStream != colorMesh)
			{
				if (Application.isPlaying)
				{
					Destroy(oldStream);
				}
				else
				{
					DestroyImmediate(oldStream);
				}
			}

			// In the editor the colours are also written into the shared mesh and saved through
			// SaveMesh.
			if (!Application.isPlaying)
			{
				meshFilter.sharedMesh.colors = colors;
				SaveMesh();
			}
		}

		public void Flash(Color flashColor, float fadeTime, Color? endColor = null)
		{
			// A zero fade time or an inactive object skips the flash, because a coroutine cannot
			// start on an inactive object.
			if (fadeTime == 0)
			{
				return;
			}
			if (!gameObject.activeInHierarchy)
			{
				return;
			}

			StartCoroutine(FlashCo(flashColor, fadeTime, endColor));
		}

        IEnumerator FlashCo(Color flashColor, float fadeTime, Color? endColor)
        {
            // An explicit end colour becomes the restore target. Otherwise the corners are
            // captured only when no flash or blink is running, so stacked effects fade back to the
            // original colours and not to a midway tint.
            if (endColor != null)
            {
				startTL = endColor.Value;
                startTR = endColor.Value;
                startBL = endColor.Value;
                startBR = endColor.Value;
			} else if (!flashing && !blinking)
            {
                startTL = tlColor;
                startTR = trColor;
                startBL = blColor;
                startBR = brColor;
            }
            flashing = true;
            flashId++;
            int id = flashId;
            tlColor = flashColor;
            trColor = flashColor;
            blColor = flashColor;
            brColor = flashColor;
            RebuildColors();
            // The full flash colour is held for one frame before the fade begins.
            yield return null;
            if (id != flashId)
            {
                yield break;
            }
            float t = 0;
            while (t < fadeTime)
			{
                t += World.deltaTime;
                float percent = VoHelp.SmoothOut(Mathf.Clamp01(t / fadeTime));
                tlColor = Color.Lerp(flashColor, startTL, percent);
                trColor = Color.Lerp(flashColor, startTR, percent);
                blColor = Color.Lerp(flashColor, startBL, percent);
                brColor = Color.Lerp(flashColor, startBR, percent);
                RebuildColors();
                yield return null;
                if (id != flashId)
                {
                    yield break;
                }
            }
            flashing = false;
        }

        public void StartBlink(Color blinkColor)
        {
            StartCoroutine(BlinkCo(blinkColor));
        }

        IEnumerator BlinkCo(Color blinkColor)
        {
            if (!blinking && !flashing)
            {
                startTL = tlColor;
                startTR = trColor;
                startBL = blColor;
                startBR = brColor;
            }
            blinking = true;
            blinkId++;
            int id = blinkId;
            bool blinkOn = false;
            do
            {
                blinkOn = !blinkOn;
                // On phases tint 25% toward the blink colour and off phases show the start
                // colours, switching every 0.75 seconds.
                tlColor = blinkOn ? Color.Lerp(startTL, blinkColor, 0.25f) : startTL;
                trColor = blinkOn ? Color.Lerp(startTR, blinkColor, 0.25f) : startTR;
                blColor = blinkOn ? Color.Lerp(startBL, blinkColor, 0.25f) : startBL;
                brColor = blinkOn ? Color.Lerp(startBR, blinkColor, 0.25f) : startBR;
                RebuildColors();
                yield return new WaitForSeconds(blinkOn ? 0.75f : 0.75f);
            } while (id == blinkId);
        }

        public void StopBlink()
        {
            if (!blinking)
            {
                return;
            }
            blinkId++;
            blinking = false;
            // A fading flash will restore the start colours itself, so they are reset here only
            // when no flash is running.
            if (!flashing)
            {
                tlColor = startTL;
                trColor = startTR;
                blColor = startBL;
                brColor = startBR;
                RebuildColors();
            }
        }
    }
}
