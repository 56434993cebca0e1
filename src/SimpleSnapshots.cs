using UnityEngine;
using Lean;

// This script draws a line showing the snapshots of the fingers touching the current GameObject
public class SimpleSnapshots : MonoBehaviour
{
	public LineRenderer[] LineRenderers;

	/// <summary>
	/// LineRenderers[i] follows the finger whose Index is i. When no such finger exists, its line
	/// is cleared to zero vertices.
	/// </summary>
	protected virtual void LateUpdate()
	{
		if (LineRenderers != null)
		{
			for (var i = 0; i < LineRenderers.Length; i++)
			{
				// Get the LineRenderer
				var lineRenderer = LineRenderers[i];

				// Is it valid?
				if (lineRenderer != null)
				{
					// Find the finger with this index
					var finger = LeanTouch.Fingers.Find(f => f.Index == i);

					// Found it?
					if (finger != null)
					{
						// Update the snapshot count
						lineRenderer.SetVertexCount(finger.Snapshots.Count);

						// The vertex count is set first because SetPosition needs j below it. A
						// null snapshot leaves that vertex at its previous position.
						for (var j = 0; j < finger.Snapshots.Count; j++)
						{
							var snapshot = finger.Snapshots[j];
							// Update this vertex
							if (snapshot != null)
							{
								lineRenderer.SetPosition(j, snapshot.GetWorldPosition(1.0f));
							}
						}
					}
					else
					{
						// Remove all snapshots
						lineRenderer.SetVertexCount(0);
					}
				}
			}
		}
	}
}
