/*
 * Applies a two-color angled gradient to each character of a UI text separately. Each vertex is
 * blended against a unit square instead of the text's rect.
 */
namespace GarnoNo.UIGradient
{
using UnityEngine;
using UnityEngine.UI;


[AddComponentMenu("UI/Effects/Text Gradient")]
public class UITextGradient : BaseMeshEffect
{
	[Range(-180,180)]
	public float m_angle = 0;
	public Color m_color1 = Color.white;
	public Color m_color2 = Color.white;

	public override void ModifyMesh(VertexHelper vh)
	{
		if (enabled)
		{
			var rectTransform = graphic.rectTransform;
			Rect r = rectTransform.rect;

			// get rotation direction 
			var dir = UIGradientUtils.RotationDir( m_angle );

			// get matrix 
			var localPositionMatrix = UIGradientUtils.LocalPositionMatrix(new Rect(0,0,1,1), dir);

			// vertex helper
			UIVertex vertex = default(UIVertex);
			
			for (int i = 0; i < vh.currentVertCount; i++)
			{
				vh.PopulateUIVertex(ref vertex, i);

				// The real vertex position is not used; i % 4 picks a fixed corner from
				// UIGradientUtils.VerticePositions, so every group of four vertices gets the same
				// blend.
				Vector2 vertexPosition = UIGradientUtils.VerticePositions[i % 4];
				// apply matrix 
				var localPosition = localPositionMatrix * vertexPosition;

				vertex.color *= Color.Lerp( m_color2, m_color1, localPosition.y  );

				vh.SetUIVertex(vertex, i);
			}
		}
	}

}

}
