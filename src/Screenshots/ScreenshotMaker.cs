/*
 * Writes screenshots when the K key is pressed: the camera renders each listed resolution into a
 * texture, which is saved as a PNG. Before capturing, the UI canvases switch to camera space so
 * the camera render includes them, and afterwards they go back to overlay. Files go into a
 * Screenshots folder under the parent of Application.dataPath and are numbered per batch.
 */
using H.Common;
using H.Framework.Windows;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace H.Games.StackEyes.Screenshots
{
	public class ScreenshotMaker : MonoBehaviour
	{
		private enum ScreenshotType
		{
			iPhone,
			iPad,
			iPhoneX,
			GP
		}

		private const int CANVAS_SCALER_RES_Y = 1080;

		[SerializeField] private Camera theCamera;
		[SerializeField] private float planeDistance;
		[SerializeField] private Canvas[] canvases;

		/// <summary>
		/// Target size for each type; GP and iPhone share 1242x2208 but are saved under separate
		/// file names.
		/// </summary>
		private readonly Dictionary<ScreenshotType, Vector2> resolutions;

		private string directory;

		private Canvas gameplayCanvas;
		private Canvas windowsCanvas;

		/// <summary>
		/// Batch number shared by every file of one MakeScreenshots call; it is static, so it
		/// persists across instances and rises after each batch.
		/// </summary>
		private static int index = 1;

		public ScreenshotMaker()
		{
			resolutions = new Dictionary<ScreenshotType, Vector2>
			{
				{ ScreenshotType.GP, new Vector2(1242, 2208) },
				{ ScreenshotType.iPhone, new Vector2(1242, 2208) },
				{ ScreenshotType.iPad, new Vector2(2048, 2732) },
				{ ScreenshotType.iPhoneX, new Vector2(1125, 2436) }
			};
		}

		#region Unity methods

		private void Awake()
		{
			directory = string.Format("{0}/Screenshots", Directory.GetParent(Application.dataPath));
			Directory.CreateDirectory(directory);
			GetFrameworkUI();
		}

		private void GetFrameworkUI()
		{
			gameplayCanvas = FindObjectOfType<GameplayInterfaceController>().GetComponent<Canvas>();
			windowsCanvas = FindObjectOfType<WindowPrefabs>().GetComponent<Canvas>();
		}

		private void Update()
		{
			if (Input.GetKeyDown(KeyCode.K))
			{
				MakeScreenshots();
			}
		}

		#endregion

		public void MakeScreenshots()
		{
			ChangeGUISpace(RenderMode.ScreenSpaceCamera);

			foreach (var screenshot in resolutions)
			{
				CaptureScreenshot(screenshot.Key, screenshot.Value);
			}

			ChangeGUISpace(RenderMode.ScreenSpaceOverlay);

			++index;
		}

		private void ChangeGUISpace(RenderMode renderMode)
		{
			ChangeCanvasRenderMode(gameplayCanvas, renderMode);
			ChangeCanvasRenderMode(windowsCanvas, renderMode);

			foreach (var canvas in canvases)
			{
				ChangeCanvasRenderMode(canvas, renderMode);
			}

			Canvas.ForceUpdateCanvases();
		}

		/// <summary>
		/// Camera, plane distance and the GUI sorting layer are set on every call, including the
		/// switch back to overlay.
		/// </summary>
		private void ChangeCanvasRenderMode(Canvas canvas, RenderMode renderMode)
		{
			canvas.renderMode = renderMode;
			canvas.worldCamera = theCamera;
			canvas.planeDistance = planeDistance;
			canvas.sortingLayerName = "GUI";
		}

		private void CaptureScreenshot(ScreenshotType type, Vector2 resolution)
		{
			AdjustCameraSize(resolution);
			AdjustFrameworkGUI(resolution);

			// The render target gets a 24-bit depth buffer; the readback texture is RGB24 without
			// mipmaps.
			var renderTexture = new RenderTexture((int)resolution.x, (int)resolution.y, 24);
			var texture2D = new Texture2D((int)resolution.x, (int)resolution.y, TextureFormat.RGB24, false);

			RenderTexture.active = renderTexture;
			theCamera.targetTexture = renderTexture;
			theCamera.Render();
			// ReadPixels copies from RenderTexture.active, so the active texture has to be set
			// before this call.
			texture2D.ReadPixels(new Rect(0, 0, resolution.x, resolution.y), 0, 0);
			SaveScreenshot(GetScreenShotName(type), texture2D);
			Clear(renderTexture);
			Destroy(texture2D);
		}

		private void AdjustCameraSize(Vector2 resolution)
		{
		}

		private void AdjustFrameworkGUI(Vector2 resolution)
		{
			// Keeps the canvas 1080 units tall and scales its width to the aspect ratio: for
			// 2048x2732, ratio = 1080/2732 ≈ 0.395 and the width comes to about 810.
			var ratio = CANVAS_SCALER_RES_Y / resolution.y;
			var gameplayCanvasTransform = gameplayCanvas.GetComponent<RectTransform>();
			var windowsCanvasTransform = windowsCanvas.GetComponent<RectTransform>();
			gameplayCanvasTransform.sizeDelta = new Vector2(ratio * resolution.x, CANVAS_SCALER_RES_Y);
			windowsCanvasTransform.sizeDelta = new Vector2(ratio * resolution.x, CANVAS_SCALER_RES_Y);
			LayoutRebuilder.ForceRebuildLayoutImmediate(windowsCanvasTransform);
			LayoutRebuilder.ForceRebuildLayoutImmediate(gameplayCanvasTransform);
			Canvas.ForceUpdateCanvases();
		}

		private void SaveScreenshot(string filename, Texture2D screenShot)
		{
			var bytes = screenShot.EncodeToPNG();
			File.WriteAllBytes(filename, bytes);
			Debug.LogFormat("Screenshot created: {0}", filename);
		}

		/// <summary>
		/// Detaches the render texture from the camera and from the active slot before destroying
		/// it.
		/// </summary>
		private void Clear(RenderTexture renderTexture)
		{
			theCamera.targetTexture = null;
			RenderTexture.active = null;
			Destroy(renderTexture);
		}

		/// <summary>
		/// The index is padded to two digits, so batch 1 of the iPad type gives Screen_iPad_01.png.
		/// </summary>
		private string GetScreenShotName(ScreenshotType type)
		{
			return string.Format("{0}/Screen_{1}_{2}.png", directory, type, index.ToString("00"));
		}
	}
}
