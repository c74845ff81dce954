using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class CircleGraphic : MaskableGraphic
{
	/// <summary>
	/// Geometry comes only from OnPopulateMesh.
	/// </summary>
	protected CircleGraphic ()
	{
		useLegacyMeshGeneration = false;
	}
	
	[Range(0f, 1f)]
	public float radiusRatio = 0.5f;
	
	[Range(0, 6)]
	public int circleResolution = 1;
	
	protected override void OnPopulateMesh (VertexHelper vh)
	{
		Rect rect = rectTransform.rect;

		//We are going to make a circle which is centered on the pivot and reaches the farthest rect corner, scaled by the radius ratio.
		float rectWidth = Mathf.Max(rect.xMax, -rect.xMin);
		float rectHeight = Mathf.Max(rect.yMax, -rect.yMin);
		// The radius reaches the pivot's farthest corner and is then scaled; with ratio 0.5 it
		// reaches half that distance.
		float radius = Mathf.Sqrt(rectWidth * rectWidth + rectHeight * rectHeight) * radiusRatio;

		//Increase circle resolution by powers of two.
		int triCount = 4 << circleResolution;

		Color32 color32 = color;

		vh.Clear();
		
		for (int i = 0; i < triCount; i++)
		{
			//Create circle geometry.
			float angle = (Mathf.PI * 2f * i) / triCount;
			Vector2 normal = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));

			vh.AddVert(normal * radius, color32, normal);
		}

		//Connect triangles into a fan.
		for (int i = 0, count = triCount - 2; i < count; i++)
		{
			int i1c = i + 1;
			int i2c = (i + 2) % triCount;
			
			vh.AddTriangle(0, i1c, i2c);
		}
	}
}
