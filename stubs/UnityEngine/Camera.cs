// Stand-in for Unity's Camera: its size is the screen's, or its target texture's while it has one;
// Render draws nothing (the stand-in has no renderer), so what is read back from it stays blank.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public RenderTexture targetTexture { get; set; }

		public int pixelWidth
		{
			get { return targetTexture != null ? targetTexture.width : Screen.width; }
		}

		public int pixelHeight
		{
			get { return targetTexture != null ? targetTexture.height : Screen.height; }
		}

		public void Render()
		{
		}
	}
}
