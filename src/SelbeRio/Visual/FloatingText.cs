using UnityEngine;

namespace SelbeRio.Visual
{
	public class FloatingText : MonoBehaviour
	{

		/// <summary>
		/// The font is loaded by Resources path; the body gets a force of 40 whatever the text
		/// size.
		/// </summary>
		public static void makeFloatingText(string text, Vector3 position, Color c, string font)
		{
			GameObject texto = new GameObject("floatingT");
			texto.transform.position = position;
			TextMesh countdownText = texto.AddComponent<TextMesh>();
			countdownText.color = c;
			countdownText.font = Resources.Load(font, typeof(Font)) as Font;
			// The Rigidbody2D is required by Geom.launchObj.
			texto.AddComponent<Rigidbody2D>();
			countdownText.text = text;
			// Target is three text-widths right and three text-heights up from the spawn point.
			Geom.launchObj(texto, texto.transform.position, new Vector3(texto.transform.position.x + countdownText.GetComponent<Renderer>().bounds.size.x * 3f, texto.transform.position.y + countdownText.GetComponent<Renderer>().bounds.size.y * 3f, texto.transform.position.z), 40f);
		}
	}
}
