/*
 * Renders the camera into an off-screen render texture, reads the pixels back into a texture and
 * PNG-encodes them. SaveScreenToFile writes those bytes to a path, and on any exception it logs it
 * and returns false instead of throwing.
 */
using UnityEngine;
using System;

namespace UnityVKPluginNS.Test
{
	public static class ScreenshotMaker
	{
		public static bool SaveScreenToFile( Camera screenshotCamera, string filePath )
		{
			bool res = true;

			try
			{
				System.IO.File.WriteAllBytes( filePath, ScreenCapture( screenshotCamera ) );
			}
			catch ( Exception e )
			{
				Debug.LogException( e );
				res = false;
			}
			return res;
		}

		public static byte[] ScreenCapture( Camera screenshotCamera )
		{
			int resWidth = Mathf.RoundToInt( screenshotCamera.pixelWidth );
			int resHeight = Mathf.RoundToInt( screenshotCamera.pixelHeight );

			RenderTexture rt = new RenderTexture( resWidth, resHeight, 24 );
			screenshotCamera.targetTexture = rt;

			screenshotCamera.Render();

			RenderTexture.active = rt;

			Texture2D screenShot = new Texture2D( resWidth, resHeight, TextureFormat.ARGB32, false );
			screenShot.ReadPixels( new Rect( 0, 0, resWidth, resHeight ), 0, 0 );

			RenderTexture.active = null;
			screenshotCamera.targetTexture = null;
			GameObject.Destroy( rt );

			byte[] bytes = screenShot.EncodeToPNG();
			GameObject.Destroy( screenShot );
			return bytes;
		}
	}
}
