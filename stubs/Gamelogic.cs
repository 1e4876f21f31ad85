// Small working replacement of the Grids 2 grid library (Gamelogic.Grids2, Gamelogic.Extensions and
// Gamelogic.GridEditor): grid points, shapes, grids of cells, and the maps between grid and world.
using System;
using System.Collections.Generic;
using System.Linq;
using Gamelogic.GridEditor;
using UnityEngine;

namespace Gamelogic.Extensions
{
	public class GLMonoBehaviour : MonoBehaviour { }

	public static class Extensions
	{
		public static Vector3 To3DXY(this Vector2 v) => new Vector3(v.x, v.y);
		public static void ScaleByXY(this Transform t, float factor) => t.localScale = new Vector3(t.localScale.x * factor, t.localScale.y * factor, t.localScale.z);

		public static void Reset(this Transform t)
		{
			t.position = Vector3.zero;
			t.localScale = new Vector3(1, 1, 1);
		}
	}
}

namespace Gamelogic.Grids2
{
	public record struct GridPoint2(int X, int Y)
	{
		public static GridPoint2 Zero => new GridPoint2(0, 0);
		public static GridPoint2 operator +(GridPoint2 a, GridPoint2 b) => new GridPoint2(a.X + b.X, a.Y + b.Y);
		public static GridPoint2 operator -(GridPoint2 a, GridPoint2 b) => new GridPoint2(a.X - b.X, a.Y - b.Y);
		public override string ToString() => $"({X}, {Y})";
	}

	public static class RectPoint
	{
		public static readonly GridPoint2 East = new GridPoint2(1, 0), NorthEast = new GridPoint2(1, 1), North = new GridPoint2(0, 1), NorthWest = new GridPoint2(-1, 1),
			West = new GridPoint2(-1, 0), SouthWest = new GridPoint2(-1, -1), South = new GridPoint2(0, -1), SouthEast = new GridPoint2(1, -1);
	}

	public interface IImplicitShape<TPoint> { bool Contains(TPoint point); }
	public interface IExplicitShape<TPoint> : IImplicitShape<TPoint> { IEnumerable<TPoint> Points { get; } }
	public interface IGrid<TPoint, TCell> : IExplicitShape<TPoint> { TCell this[TPoint point] { get; set; } }

	public record struct GridRect(GridPoint2 point, GridPoint2 size);

	public class ImplicitShape : IImplicitShape<GridPoint2>
	{
		readonly Func<GridPoint2, bool> contains;
		public ImplicitShape(Func<GridPoint2, bool> contains) { this.contains = contains; }
		public bool Contains(GridPoint2 point) => contains(point);
		public static IImplicitShape<GridPoint2> Parallelogram(GridPoint2 dims) => new ImplicitShape(p => p.X >= 0 && p.Y >= 0 && p.X < dims.X && p.Y < dims.Y);
	}

	public class ExplicitShape : IExplicitShape<GridPoint2>
	{
		public IEnumerable<GridPoint2> Points { get; }
		public ExplicitShape(IEnumerable<GridPoint2> points) { Points = points.ToList(); }
		public bool Contains(GridPoint2 point) => Points.Contains(point);
		public static IExplicitShape<GridPoint2> Translate(IExplicitShape<GridPoint2> shape, GridPoint2 offset) => new ExplicitShape(shape.Points.Select(p => p + offset));
	}

	public static class ShapeExtensions
	{
		public static IExplicitShape<GridPoint2> ToExplicit(this IImplicitShape<GridPoint2> shape, GridRect rect) =>
			new ExplicitShape(from x in Enumerable.Range(rect.point.X, rect.size.X) from y in Enumerable.Range(rect.point.Y, rect.size.Y)
				let p = new GridPoint2(x, y) where shape.Contains(p) select p);
	}

	public class Grid2<TCell> : ExplicitShape, IGrid<GridPoint2, TCell>
	{
		readonly Dictionary<GridPoint2, TCell> cells = new Dictionary<GridPoint2, TCell>();
		public Grid2(IExplicitShape<GridPoint2> shape) : base(shape.Points) { }
		public TCell this[GridPoint2 point] { get => cells[point]; set => cells[point] = value; }
	}

	// A matrix that only scales.
	public class Matrixf33
	{
		public Vector3 scale;
		public static Matrixf33 Scale(Vector3 scale) => new Matrixf33 { scale = scale };
	}

	// A map from grid to world: each coordinate scaled, then moved by an offset.
	public class Map
	{
		Vector3 scale, offset;

		public Vector3 GridToWorld(GridPoint2 p) => new Vector3(p.X * scale.x + offset.x, p.Y * scale.y + offset.y);
		public Vector3 WorldToGrid(Vector3 world) => new Vector3((world.x - offset.x) / scale.x, (world.y - offset.y) / scale.y);
		Map MovedBy(float x, float y) => new Map { scale = scale, offset = offset + new Vector3(x, y) };

		public static Map Linear(Matrixf33 matrix) => new Map { scale = matrix.scale };
		public static Func<Vector3, GridPoint2> RectRound() => v => new GridPoint2((int)Math.Floor(v.x + .5f), (int)Math.Floor(v.y + .5f));

		// Moves the map so that the box covering every cell sits in the bounds at the given alignment.
		public static Map AlignGridInRect(Map map, IExplicitShape<GridPoint2> shape, Func<GridPoint2, Vector3> cellSize, Bounds bounds, HorizontalAlignment horizontal, VerticalAlignment vertical)
		{
			var boxes = shape.Points.Select(p => new Bounds(map.GridToWorld(p), cellSize(p))).ToList();
			float left = boxes.Min(b => b.min.x), right = boxes.Max(b => b.max.x), bottom = boxes.Min(b => b.min.y), top = boxes.Max(b => b.max.y);
			return map.MovedBy(
				horizontal == HorizontalAlignment.Left ? bounds.min.x - left : horizontal == HorizontalAlignment.Right ? bounds.max.x - right : bounds.center.x - (left + right) / 2,
				vertical == VerticalAlignment.Bottom ? bounds.min.y - bottom : vertical == VerticalAlignment.Top ? bounds.max.y - top : bounds.center.y - (bottom + top) / 2);
		}

		// Moves the map by half a cell toward the cell's pivot, so that cells drawn from that pivot cover their place.
		public static Map AnchorPivotInRect(Map map, IExplicitShape<GridPoint2> shape, Func<GridPoint2, Vector3> cellSize, HorizontalAlignment horizontal, VerticalAlignment vertical)
		{
			var half = cellSize(shape.Points.First()) / 2;
			return map.MovedBy((int)horizontal * half.x - half.x, half.y - (int)vertical * half.y);
		}
	}

	public class GridMap<TPoint>
	{
		readonly Map map;
		readonly Func<Vector3, TPoint> round;
		public GridMap(Map map, Func<Vector3, TPoint> round) { this.map = map; this.round = round; }
		public Vector3 GridToWorld(GridPoint2 point) => map.GridToWorld(point);
		public TPoint WorldToGridToDiscrete(Vector3 world) => round(map.WorldToGrid(world));
	}

	// A cell whose Sprite and Color are those of its SpriteRenderer.
	public class SpriteCell : MonoBehaviour
	{
		public Sprite Sprite => GetComponent<SpriteRenderer>().sprite;
		public Color Color { get => GetComponent<SpriteRenderer>().color; set => GetComponent<SpriteRenderer>().color = value; }
	}
}

namespace Gamelogic.GridEditor
{
	using Gamelogic.Grids2;

	public enum HorizontalAlignment { Left, Center, Right }
	public enum VerticalAlignment { Top, Middle, Bottom }

	// Colours the grid as a checkerboard of colorCount colours.
	public class ColorFunction { public int colorCount = 2; }

	public class InspectableGridPoint2
	{
		public int x, y;
		public GridPoint2 GetGridPoint() => new GridPoint2(x, y);
	}

	public static class GridBuilderUtils
	{
		public static int GetColor(this GridPoint2 point, ColorFunction colorFunction) => ((point.X + point.Y) % colorFunction.colorCount + colorFunction.colorCount) % colorFunction.colorCount;

		// For each point: a copy of the prefab, child of root, at the point's place in the world, stored in the grid, then init.
		public static void InitTileGrid<TCell>(IGrid<GridPoint2, TCell> grid, GridMap<GridPoint2> map, TCell prefab, GameObject root, Action<GridPoint2, TCell> init) where TCell : Component
		{
			foreach (var point in grid.Points)
			{
				var cell = UnityEngine.Object.Instantiate(prefab, map.GridToWorld(point), Quaternion.identity);
				cell.transform.parent = root.transform;
				grid[point] = cell;
				init(point, cell);
			}
		}
	}
}
