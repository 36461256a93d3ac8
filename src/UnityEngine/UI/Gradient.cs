/*
 * Tints a UI graphic vertically by multiplying each vertex colour by a blend from bottomColor to
 * topColor.
 */
namespace UnityEngine.UI
{
	[AddComponentMenu("UI/Effects/Gradient")]
	public class Gradient : BaseMeshEffect
	{
		[SerializeField]
		private Color topColor = Color.white;
		[SerializeField]
		private Color bottomColor = Color.black;

		public override void ModifyMesh(VertexHelper vertexHelper)
		{   
			if (!IsActive())
				return;

			// The mesh is read as a flat triangle list, recoloured, and written back in place of
			// the original.
			var vertexList = new System.Collections.Generic.List<UIVertex>();
			vertexHelper.GetUIVertexStream(vertexList);            

			ModifyVertices(vertexList);

			vertexHelper.Clear();
			vertexHelper.AddUIVertexTriangleStream(vertexList);
		}

		public void ModifyVertices(System.Collections.Generic.List<UIVertex> vertexList)
		{
			if (!IsActive() || vertexList.Count == 0)
				return;


			int count = vertexList.Count;
			// Seeding both bounds with the first vertex lets one pass find the lowest and highest
			// y.
			float bottomY = vertexList[0].position.y;
			float topY = vertexList[0].position.y;

			for (int i = 1; i < count; i++)
			{
				float y = vertexList[i].position.y;
				if (y > topY)
				{
					topY = y;
				}
				else if (y < bottomY)
				{
					bottomY = y;
				}
			}

			// For y from -10 to 30 the height is 40, so a vertex at 10 sits at 0.5, halfway
			// between the two colours.
			float uiElementHeight = topY - bottomY;

			for (int i = 0; i < count; i++)
			{
				UIVertex uiVertex = vertexList[i];
				// 0 at the bottom edge gives bottomColor, 1 at the top gives topColor; a flat mesh
				// has height 0 and takes bottomColor.
				uiVertex.color = (Color)uiVertex.color * Color.Lerp(bottomColor, topColor, uiElementHeight > 0 ? (uiVertex.position.y - bottomY) / uiElementHeight : 0);
				vertexList[i] = uiVertex;
			}
		}
	}
}
