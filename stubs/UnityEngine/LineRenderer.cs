// Stand-in for Unity's LineRenderer: keeps the line's points and draws nothing.
namespace UnityEngine
{
	public class LineRenderer : Renderer
	{
		private Vector3[] positions = new Vector3[2];

		public void SetPosition(int index, Vector3 position)
		{
			if (index >= positions.Length) System.Array.Resize(ref positions, index + 1);
			positions[index] = position;
		}

	}
}
