/*
 * Passes one set of movie playback settings from a caller to a later reader through a single
 * static slot. Create builds a new instance and stores it there; Consume hands it out once and
 * empties the slot; Exists checks for a waiting config without taking it.
 */
namespace SelbeRio.Interface.Video
{
	public class MovieConfig
	{
		public enum MovieType
		{
			NORMAL = 0,
			STREAMING_ASSETS,
			FORCED_TEMP_FILE,
		}
		public string targetScene;

		public string prevScene;
		
		public bool showRestartAndContinue = false;

		public bool useLoadingScreen = false;

		public bool useActionListForNavigation = false;
		
		public bool showControlUI = false;
		
		public MovieType type = MovieType.NORMAL;
		
		public bool hideBackButton = false;
		
		/// <summary>
		/// Holds at most one pending config, so a second Create before Consume discards the first.
		/// </summary>
		private static MovieConfig lastInstance = null;
		
		/// <summary>
		/// Private, so instances come only from Create.
		/// </summary>
		private MovieConfig()
		{
		}

		public static void Create(
			string targetMovie, 
			string targetScene = "", 
			string prevScene = "", 
			bool skipable = true,
			bool useLoadingScreen = false,
			bool showControlUI = false,
			bool showRestartAndContinue = false,
			bool useActionListForNavigation = false,
			MovieType type = MovieType.NORMAL,
			bool hideBackButton = false)
		{
			lastInstance = new MovieConfig();
			lastInstance.targetMovie = targetMovie;
			lastInstance.targetScene = targetScene;
			lastInstance.prevScene = prevScene;
			lastInstance.useLoadingScreen = useLoadingScreen;
			lastInstance.skipable = skipable;
			lastInstance.showControlUI = showControlUI;
			lastInstance.showRestartAndContinue = showRestartAndContinue;
			lastInstance.useActionListForNavigation = useActionListForNavigation;
			lastInstance.type = type;
			lastInstance.hideBackButton = hideBackButton;
		}
		
		/// <summary>
		/// Yields null if nothing was created or it was already consumed: after one Create, the
		/// first call returns the config and the second returns null.
		/// </summary>
		public static MovieConfig Consume()
		{
			MovieConfig result = lastInstance;
			lastInstance = null;
			return result;
		}
		
		public static bool Exists()
		{
			return lastInstance != null;
		}
		
		public string targetMovie = "";

		public bool skipable = true;

	}
}
