/*
 * Holds the settings for one collision sphere used by spring bones: a transform, a radius, and a
 * gizmo drawer.
 */
namespace TORVILOR {
	using UnityEngine;

	/// <summary>
	/// SpringCollider 骨骼碰撞球体
	/// </summary>
	[System.Serializable]
	public class SpringCollider {
		public Transform transform;
		public float Radius = 0.5f;
		/// <summary>
		/// 显示碰撞体
		/// </summary>
		public void DrawDebug() {
			// Draws nothing when no transform is assigned.
			if (transform) {
				Gizmos.color = Color.green;
				// Radius is used as is, without the transform's scale.
				Gizmos.DrawSphere(transform.position, Radius);
				Gizmos.DrawWireSphere(transform.position, Radius);
			}
		}
	}
}
