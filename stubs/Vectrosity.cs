// Plain stand-in of the Vectrosity line renderer: a line keeps its points and an object of its name;
// drawing only logs the line.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Continuous }
	public enum Joins { Weld }

	public class VectorLine
	{
		public static Canvas canvas = new Canvas();
		public bool collider;
		string name;
		List<Vector3> points;

		public VectorLine(string name, List<Vector3> points, float width, LineType lineType, Joins joins) : this(name, points, null, width, lineType, joins) { }

		public VectorLine(string name, List<Vector3> points, Texture texture, float width, LineType lineType, Joins joins)
		{
			this.name = name;
			this.points = points;
			new GameObject(name);
		}

		public void Draw3D() => Debug.Log("Draw3D " + name + ": " + points.Count + " points");
		public static void SetCanvasCamera(Camera camera) { }
	}
}
