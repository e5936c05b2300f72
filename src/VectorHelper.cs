using UnityEngine;

public class VectorHelper : MonoBehaviour {

	public static Vector3 ConvertVector(Vector3 position, Transform obj)
	{
		Vector3 tempPos = Camera.main.ScreenToWorldPoint(position);
		Vector3 tempVector = obj.InverseTransformPoint(tempPos);
		return new Vector3(tempVector.x, tempVector.y, Constants.VECTOR_Z_ZERO);
	}

	public static Vector3 GetPosition(Vector3 pixelUV)
	{ 
		return new Vector3((int)(pixelUV.x * LayersController.Instance.OriginalTexture.width), (int)(pixelUV.y * LayersController.Instance.OriginalTexture.height), -2f);
	}

	public static Vector3 GetUV(Vector3 position)
	{ 
		Vector2 localCoord;
		RectTransform rectTransform_ = AnimationLinesController.Instance.LineRendererParent;
		Camera camera_ = AnimationLinesController.Instance.Canvas.worldCamera;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform_, position, camera_, out localCoord);
		float x = ((localCoord.x + rectTransform_.rect.width * rectTransform_.pivot.x)/rectTransform_.rect.width);
		float y = ((localCoord.y + rectTransform_.rect.height * rectTransform_.pivot.y)/rectTransform_.rect.height);

		Vector3 pixelUV = new Vector3(x, y, 0f);
		return pixelUV;
	}

	public static Vector3 GetConvertedWorldPosition(Vector3 value)
	{
        
		Vector3 position = GetPosition(value);
		var pos = Camera.main.ScreenToWorldPoint(position);
		return new Vector3(pos.x, pos.y, -2f);
	}
}
