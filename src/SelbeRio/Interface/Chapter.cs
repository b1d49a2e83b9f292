using System.Collections.Generic;
using SelbeRio.Interface.Navigation;

namespace SelbeRio.Interface
{
	/// <summary>
	/// The scenes of one chapter, in play order.
	/// </summary>
	public class Chapter
	{
		public List<string> actions = new List<string>();
		public int currentIndex;

		/// <summary>
		/// Moves to the next action when passed, else keeps the same one, and loads it; past the
		/// last action the chapter screen is loaded.
		/// </summary>
		public void ProccessAction(bool passed)
		{
			if (passed)
			{
				currentIndex++;
			}
			if (currentIndex < actions.Count)
			{
				Navigator.getInstance().LoadLevel(actions[currentIndex]);
			}
			else
			{
				Navigator.getInstance().LoadLevel("Interface_Capitol");
			}
		}
	}
}
