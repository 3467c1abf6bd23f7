/*
 * Rounds, in the editor only, every point of each polygon and edge collider on the object to the
 * nearest multiple of snapIncrement, on each editor update. With 100, x = 149 becomes 100.
 * Mathf.Round sends halves to the even integer, so 150 becomes 200 and 250 also becomes 200.
 */
using UnityEngine;
using UnityEngine.Events;

namespace BeastBreaker {
	[ExecuteInEditMode]
	public class PolygonSnapper : MonoBehaviour {
		public int snapIncrement = 100;

		void Update() {
			if (Application.isPlaying) return;

			var polygons = GetComponents<PolygonCollider2D>();
			foreach(var polygon in polygons) {
				var newPoints = new Vector2[polygon.points.Length];
				for(int i = 0; i < polygon.points.Length; i++) {
					newPoints[i] = new Vector2(
						Mathf.Round(polygon.points[i].x / snapIncrement) * snapIncrement, 
						Mathf.Round(polygon.points[i].y / snapIncrement) * snapIncrement
					);
				}

				// Writes the rounded points back as path 0.
				polygon.SetPath(0, newPoints);
			}

			var edges = GetComponents<EdgeCollider2D>();
			foreach(var edge in edges) {
				var newPoints = new Vector2[edge.points.Length];
				for(int i = 0; i < edge.points.Length; i++) {
					newPoints[i] = new Vector2(
						Mathf.Round(edge.points[i].x / snapIncrement) * snapIncrement, 
						Mathf.Round(edge.points[i].y / snapIncrement) * snapIncrement
					);
				}

				edge.points = newPoints;
			}
		}
	}
}
