using UnityEngine;

namespace SelbeRio.Visual
{
	[ExecuteInEditMode]
	public class RendererLayer : MonoBehaviour
	{
		public string sortingLayer;

		private Renderer getMeshRenderer()
		{
			return base.gameObject.GetComponent<Renderer>();
		}

		// Update is called once per frame
		void Update()
		{
			// Works with any Renderer; an empty name leaves its sorting layer as is.
			if (getMeshRenderer().sortingLayerName != sortingLayer && sortingLayer != "")
			{
				getMeshRenderer().sortingLayerName = sortingLayer;
			}
		}
	}
}
