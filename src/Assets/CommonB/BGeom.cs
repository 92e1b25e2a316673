/*
 * Plane geometry helpers for 2D points and lines; Intersect is built on Side.
 */
using UnityEngine;

namespace Assets.CommonB {
	public static class BGeom {
		/// <summary>
		/// Distance from p to the infinite line through p1 and p2, not to the segment: p is
		/// projected onto the line without clamping.
		/// </summary>
		public static float DistanceToPoint (Vector2 p1, Vector2 p2, Vector2 p) {
			Vector2 a = p2 - p1;
			Vector2 b = p - p1;	
			float dot = Vector3.Dot(a.normalized, b);
			Vector2 c = p1 + a.normalized*dot;
			return (p - c).magnitude;
		}
		
		public static int Side(Vector2 p1, Vector2 p2, Vector2 p) {
			// Sign of the 2D cross product, which gives +1 or -1 for the two sides of the line
			// p1→p2. Mathf.Sign returns 1 for zero, so collinear points count as +1.
			return (int) Mathf.Sign((p2.x - p1.x)*(p.y - p1.y) - (p2.y - p1.y)*(p.x - p1.x));
		}
		
		public static bool Intersect (Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3) {	
			int side0 = Side(p0, p1, p2);
			int side1 = Side(p0, p1, p3);
			int side2 = Side(p2, p3, p0);
			int side3 = Side(p2, p3, p1);
			
			// Two segments cross when each one's endpoints lie on different sides of the other's
			// line.
			return side0 != side1 && side2 != side3;
		}
	}
}
