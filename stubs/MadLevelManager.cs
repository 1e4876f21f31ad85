// Plain stand-in of the level loader: asks the host to load the named scene once the frame ends.
namespace MadLevelManager
{
	public static class MadLevel
	{
		public static void LoadLevelByName(string name) => UnityEngine.Host.pendingScene = name;
	}
}
