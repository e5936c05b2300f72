/*
 * Static helpers converting between screen points, texture pixel positions and normalized
 * coordinates.
 */
using UnityEngine;

public class VectorHelper : MonoBehaviour {

	public static Vector3 ConvertVector(Vector3 position, Transform space)
	{
		Vector3 worldPosition = Camera.main.ScreenToWorldPoint(position);
		Vector3 localPosition = space.InverseTransformPoint(worldPosition);
		return new Vector3(localPosition.x, localPosition.y, Constants.VECTOR_Z_ZERO);
	}

	public static Vector3 GetPosition(Vector3 pixelUV)
	{ 
		// Maps normalized coordinates to whole pixels of the original image by truncation, with z
		// fixed at -2; for example, 0.5, 0.25 on a 1024x512 image gives 512, 128.
		return new Vector3((int)(pixelUV.x * LayersController.Instance.OriginalTexture.width), (int)(pixelUV.y * LayersController.Instance.OriginalTexture.height), -2f);
	}

	public static Vector3 GetUV(Vector3 position)
	{ 
		Vector2 localCoord;
		RectTransform rectTransform = AnimationLinesController.Instance.LineRendererParent;
		Camera camera = AnimationLinesController.Instance.Canvas.worldCamera;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, position, camera, out localCoord);
		// Shifts by the pivot and divides by the rect size, so the left edge gives 0 and the right
		// edge 1; for example, width 200, pivot 0.5 and local x 50 give (50+100)/200 = 0.75.
		float x = ((localCoord.x + rectTransform.rect.width * rectTransform.pivot.x)/rectTransform.rect.width);
		float y = ((localCoord.y + rectTransform.rect.height * rectTransform.pivot.y)/rectTransform.rect.height);

		return new Vector3(x, y, Constants.VECTOR_Z_ZERO);
	}

	public static Vector3 GetConvertedWorldPosition(Vector3 value)
	{
        
		// Treats the pixel position from GetPosition as a screen point for the main camera.
		Vector3 position = GetPosition(value);
		var pos = Camera.main.ScreenToWorldPoint(position);
		return new Vector3(pos.x, pos.y, -2f);
	}
}
