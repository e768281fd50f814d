// Stand-in for Unity's Animation: nothing is animated here, so a Play lasts until the next frame:
// isPlaying is true from Play until the next frame (EngineRunner.RunFrame) begins.
namespace UnityEngine
{
	public class Animation : Behaviour
	{
		private int mPlayFrame = -1;

		public bool isPlaying
		{
			get { return mPlayFrame >= 0 && Time.frameCount == mPlayFrame; }
		}

		public bool Play()
		{
			mPlayFrame = Time.frameCount;
			return true;
		}
	}
}
