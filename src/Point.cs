/*
 * Holds an integer grid coordinate pair; two points are equal when both x and y match, and null is
 * never equal.
 */
using UnityEngine;

[System.Serializable]
public class Point {

	public int x;
	public int y;

	public Point(int x1, int y1) {
		x = x1;
		y = y1;
	}

	public override bool Equals (object obj)
	{
		Point p = (Point)obj;
		if (p == null) {
			return false;
		}
		return (p.x == x) && (p.y == y);
	}

	public override string ToString ()
	{
		return "Point { x: " + x + " , y: " + y + "}";
	}

}
