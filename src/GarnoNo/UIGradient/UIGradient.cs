/*
 * Tints a UI graphic with a two-color gradient at a chosen angle. Each vertex's existing color is
 * multiplied by a blend picked from its position after that position is mapped through a matrix
 * built from the rect and angle.
 */
namespace GarnoNo.UIGradient
{

using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Gradient")]
public class UIGradient : BaseMeshEffect
{

	[Range(-180,180)]
	public float m_angle = 0;
	public Color m_color1 = Color.white;
	public Color m_color2 = Color.white;
	public bool m_ignoreRatio = true;


	public override void ModifyMesh(VertexHelper vh)
	{
		if (enabled)
		{
			var rectTransform = graphic.rectTransform;
			Rect r = rectTransform.rect;

			// get rotation direction 
			var dir = UIGradientUtils.RotationDir(m_angle);

			// fix for ratio 
			if(!m_ignoreRatio)
				dir = UIGradientUtils.CompensateAspectRatio(r, dir);

			// get matrix 
			var localPositionMatrix = UIGradientUtils.LocalPositionMatrix(r, dir);

			// vertex helper 
			UIVertex vertex = default(UIVertex);

			for (int i = 0; i < vh.currentVertCount; i++)
			{
				vh.PopulateUIVertex(ref vertex, i);

				// apply matrix 
				var localPosition = localPositionMatrix * vertex.position;

				// Color.Lerp clamps y to 0..1, so y of 0 gives m_color2 and 1 gives m_color1; a
				// white vertex at y 0.5 between black and white ends up mid grey.
				vertex.color *= Color.Lerp( m_color2, m_color1, localPosition.y  );

				vh.SetUIVertex(vertex, i);
			}
		}
	}


	public void ChangeColor1( Color color ) 
	{
		m_color1 = color;
		UpdateColors();
	}

	public void ChangeColor2( Color color )
	{
		m_color2 = color;
		UpdateColors();
	}

	/// <summary>
	/// Marking the vertices dirty makes ModifyMesh run again, so the new colors show on the next
	/// rebuild.
	/// </summary>
	void UpdateColors()
	{
		graphic.SetVerticesDirty();
	}
}

}
