/*
 * Refresh, run from the component's context menu, sets the required LineRenderer's first two
 * points to this object's position and the target's position. It does nothing when there is no
 * target.
 */
using UnityEngine;

namespace Shared
{
	[RequireComponent(typeof(LineRenderer))]
	public class LineRendererTarget : MonoBehaviour
	{
		public Transform target;

		[ContextMenu("Refresh")]
		private void Refresh()
		{
			if (target == null)
				return;

			LineRenderer line = GetComponent<LineRenderer>();
			line.SetPosition(0, transform.position);
			line.SetPosition(1, target.position);
		}
	}
}
