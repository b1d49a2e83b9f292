using UnityEngine;

namespace SelbeRio.Visual
{
	public class BackgroundRepeater : MonoBehaviour
	{

		public float scrollSpeed;
		public float tileSizeZ;

		private Vector3 startPosition;

		// Use this for initialization
		void Start()
		{
			startPosition = transform.position;
		}

		// Update is called once per frame
		void Update()
		{
			// Offset wraps within 0..tileSizeZ; e.g. speed 2, tile 10, at 7 s gives 4.
			var newPosition = Mathf.Repeat(Time.time * scrollSpeed, tileSizeZ);
			transform.position = startPosition + Vector3.left * newPosition;
		}
	}
}
