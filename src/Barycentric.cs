/*
 * Geometry helpers for point-in-shape tests: Heron-based barycentric weights for triangles and an
 * even-odd ray-crossing test for polygons, plus simple Line and Triangle point holders.
 * uvwFromPoint fills a caller-supplied BarycentricUVW, which isPointInTriangle then checks. test
 * logs both methods for one fixed triangle.
 */
using System;
using UnityEngine;

/**
 * Line data structure
 */
public class Line {
	public Vector2 a;
	public Vector2 b;
}

/**
 * Triangle data structure
 */
public class Triangle {
	public Vector2 a;
	public Vector2 b;
	public Vector2 c;
}

public class BarycentricUVW {
	public float u;
	public float v;
	public float w;
}

public static class Barycentric {
	/// <summary>
	/// Heron's formula: the area from three side lengths via the semiperimeter s.
	/// </summary>
	public static float triarea (float a, float b, float c) {
		float s = (a + b + c)/2.0f;
		return (float)Math.Sqrt(s * (s-a) * (s-b) * (s-c));
	}

	public static float dist (float x0, float y0,
									  float x1, float y1) {
		float x = x1 - x0;
		float y = y1 - y0;
		return (float)Math.Sqrt(x*x + y*y);
	}

	/// <summary>
	/// Each weight is the area of the sub-triangle opposite one vertex divided by the whole area;
	/// Heron areas are unsigned, so an outside point shows up as weights summing above 1.
	/// </summary>
	public static void uvwFromPoint (float x0, float y0, float x1, float y1,
                                     float x2, float y2, float vx, float vy,
                                     BarycentricUVW uvw) {
		float a = dist(x0, y0, x1, y1);
		float b = dist(x1, y1, x2, y2);
		float c = dist(x2, y2, x0, y0);
		
		float triarea_ = triarea(a, b, c);
		
		float g = dist(x0, y0, vx, vy);
		float n = dist(x1, y1, vx, vy);
		float r = dist(x2, y2, vx, vy);

		float piu = triarea(b, n, r);
		float piv = triarea(c, g, r);
		float piw = triarea(a, g, n);

		uvw.u = piu / triarea_;
		uvw.v = piv / triarea_;
		uvw.w = piw / triarea_;
	}

	public static bool isPointInTriangle (float x0, float y0, float x1, float y1,
                                          float x2, float y2, float vx, float vy,
                                          BarycentricUVW uvw) {

		uvwFromPoint (x0, y0, x1, y1, x2, y2, vx, vy, uvw);
		// The sum test rejects outside points with 0.0001 slack for rounding; a weight of 1 marks
		// a vertex, e.g. (10,10) in test gives u = 1, so vertices count as outside.
		if (uvw.u < 0.0f || uvw.u >= 1.0f ||
		    uvw.v < 0.0f || uvw.v >= 1.0f ||
			uvw.w < 0.0f || uvw.w >= 1.0f ||
			uvw.u + uvw.v + uvw.w > 1.0001f) {
			return false;
		}
		return true;
	}
	
	/*  Parameters:
	 *  int    polySides  =  how many corners the polygon has
	 *  float  polyX[]    =  horizontal coordinates of corners
	 *  float  polyY[]    =  vertical coordinates of corners
	 *  x, y              =  point to be tested
	 *
	 * A function which returns boolean True if the point is
	 * inside the bounds of the polygon
	 */
	public static bool pointInPolygon(int polySides, float[] polyX, float[] polyY, float x, float y){
		// j trails i, so each pass tests the edge from corner j to corner i, starting with the
		// closing edge from the last corner.
		int   i, j=polySides-1 ;
		bool  oddNodes=false      ;
		
		for (i=0; i<polySides; i++) {
			// Half-open test: one end must be strictly below y and the other at or above, which
			// keeps the divisor below nonzero and counts a shared vertex once.
			if (polyY[i] < y
					&& polyY[j] >= y
			    || polyY[j]<y
			    		&& polyY[i]>=y) {
				// x where the edge meets the horizontal line through the point; each crossing left
				// of the point flips the parity.
				if (polyX[i]+(y-polyY[i])/(polyY[j]-polyY[i])*(polyX[j]-polyX[i])<x) {
					oddNodes=!oddNodes; 
				}
			}
			j=i; 
		}

		return oddNodes;
	}
	
	public static void test (float vx, float vy) {
		BarycentricUVW uvw = new BarycentricUVW();
		bool inTriangle = Barycentric.isPointInTriangle(10f, 10f,
		                                                10f, 90f,
		                                                90f, 80f,
		                                                vx, vy, uvw);
		Debug.Log("isPointInTriangle UVW: " + uvw.u + ":" + uvw.v + ":" + uvw.w + ":" + inTriangle);

		float[] polyX = new float[3];
		float[] polyY = new float[3];
		polyX[0] = 10f;
		polyX[1] = 10f;
		polyX[2] = 90f;
		polyY[0] = 10f;
		polyY[1] = 90f;
		polyY[2] = 80f;
		inTriangle = Barycentric.pointInPolygon(3, polyX, polyY, vx, vy);
		Debug.Log(" pointInPolygon: " + inTriangle);

	}
}
