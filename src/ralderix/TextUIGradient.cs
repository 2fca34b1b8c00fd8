/*
 * Mesh effect that colours a UI graphic with a vertical gradient, from bottomColor at its lowest
 * vertex to topColor at its highest, interpolating every vertex by its height.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ralderix
{
	[AddComponentMenu("UI/Effects/Gradient")]
	public class TextUIGradient : BaseMeshEffect
	{
		public Color32 topColor = Color.white;
		public Color32 bottomColor = Color.black;

		public override void ModifyMesh(VertexHelper helper)
		{
			if (!IsActive() || helper.currentVertCount == 0)
				return;

			List<UIVertex> vertexList = new List<UIVertex>();
			helper.GetUIVertexStream(vertexList);

			float bottomY = vertexList[0].position.y;
			float topY = vertexList[0].position.y;

			for (int i = 1; i < vertexList.Count; i++)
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

			float height = topY - bottomY;

			UIVertex vertex = new UIVertex();
			for (int i = 0; i < helper.currentVertCount; i++)
			{
				helper.PopulateUIVertex(ref vertex, i);

				// With bottom -10 and top 30, a vertex at y 10 gets t = 20/40 = 0.5, halfway
				// between the two colours.
				vertex.color = Color32.Lerp(bottomColor, topColor, (vertex.position.y - bottomY) / height);
				helper.SetUIVertex(vertex, i);
			}
		}
	}
}
