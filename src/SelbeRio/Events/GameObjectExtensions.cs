using UnityEngine;

namespace SelbeRio.Events
{
	public static class GameObjectExtensions
	{
		/// <summary>
		/// The object's component T if it has one, else a new one.
		/// </summary>
		public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
		{
			T component = gameObject.GetComponent<T>();
			if (component == null)
			{
				component = gameObject.AddComponent<T>();
			}
			return component;
		}
	}
}
