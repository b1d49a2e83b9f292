using UnityEngine;

namespace SelbeRio.GameUtil
{
	public static class TransformExtensions
	{
		/// <summary>
		/// Turns the transform about z so its right axis points at the target.
		/// </summary>
		public static void LookAt2D(this Transform transform, Vector3 target)
		{
			Vector3 direction = target - transform.position;
			float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
			transform.rotation = Quaternion.Euler(0, 0, angle);
		}
	}
}
