/*
 * Rasterises a thick straight line into a Texture2D with the integer midpoint (Bresenham) method.
 * It steps along the longer axis and paints a short perpendicular run of pixels at each step. The
 * Line overload truncates its float endpoints to ints. Pixels whose alpha is already exactly 1 are
 * left untouched, so the first opaque color drawn at a pixel wins.
 */
using UnityEngine;

public static class BresenhamLine {
	
	/*Draws a line on the texture from line a to line two using 
	 * Bresenham's algorithm 
	 */

	public static void drawLineOnTexture(Texture2D texture, Line line, Color color, int thick) {
		drawLineOnTexture(texture, (int)line.a.x, (int) line.a.y, (int) line.b.x, (int) line.b.y, color, thick);
	}
	
	public static void drawLineOnTexture( Texture2D texture, int x1, int y1, int x2, int y2, Color color, int thick) {
		int dx = Mathf.Abs(x2-x1);
		int dy = Mathf.Abs(y2-y1);
		
		int d;
		int incE;
		int incNE;
		int x;
		int yStart;
		int incYW;
		int xEnd;
		int incX;
		int width;
		
		int yEndDist;
		int y;
		int x_;
		
		
		if ( dy <= dx ) {
			// the dy <= dx case
			if ( dx == 0 && dy == 0) {
				width = 1;
			} else {
				// The run along y is thick / cos(angle), so the slanted band keeps roughly the
				// requested thickness; e.g. thick 2 at 45 degrees gives (int)2.83 = 2.
				double cosLine = Mathf.Cos(Mathf.Atan2( dy, dx ));
				if (cosLine != 0.0) {
					width =(int) ((float)thick/cosLine);
				} else {
					width = 1;
				}
				
				if (width == 0) {
					width = 1;
				}
			}
			
			// Midpoint decision variable: a negative value keeps the row, otherwise the minor
			// coordinate steps once.
			d = 2*dy-dx;
			incE = 2*dy;
			incNE = 2*(dy-dx);
			// Always walks from the endpoint with the smaller x; incYW records whether the
			// endpoints were swapped.
			if ( x1 > x2 ) {
				x = x2;
				yStart = y2;
				incYW = -1;
				xEnd = x1;
			} else {
				x = x1;
				yStart = y1;
				incYW = 1;
				xEnd = x2;
			}
	
			//draw the initial vertical line
	
			yEndDist = yStart - (width/2);
			// The run is centered on yStart: width 3 at yStart 10 covers rows 9 to 11.
			y = yEndDist;
			while ( y < yEndDist+width ) {
				if (texture.GetPixel(x,y).a != 1.0f) {
					texture.SetPixel(x,y,color);
				}
				y++;
			}
			
			// Decides whether y rises as x rises; e.g. from (5,0) to (0,3) the walk starts at
			// (0,3) with incYW -1, the product is -3, and y falls.
			if ( (y2 - y1)*incYW > 0 ) {
				//initial conditions for slope < 1
				while (x < xEnd ) {
					x++;
					if (d < 0) {
						d = d + incE;
					} else {
						yStart++;
						d = d + incNE;
					}
	
					//draw the line
					yEndDist = yStart - (width/2);
					y = yEndDist;
					while ( y < yEndDist+width ) {
						if (texture.GetPixel(x,y).a != 1.0f) {
							texture.SetPixel(x,y,color);
						}
						y++;
					}
				}
			} else {
				//initial conditions for slope > -1
				while (x < xEnd ) {
					x++;
					if (d < 0) {
						d = d + incE;
					} else {
						yStart = yStart - 1;
						d = d + incNE;
					}
	
					//draw the line
					yEndDist = yStart - (width/2);
					y = yEndDist;
					while ( y < yEndDist+width ) {
						if (texture.GetPixel(x,y).a != 1.0f) {
							texture.SetPixel(x,y,color);
						}
						y++;
					}
				}
			}
		} else {
			//the dy > dx case
	
			double sinLine = Mathf.Sin(Mathf.Atan2( dy, dx ));
			// Here dy > dx, so the angle exceeds 45 degrees and the run is horizontal, with length
			// thick / sin(angle).
			if (sinLine != 0.0) {
				width =(int) ((float)thick/sinLine);
			} else {
					width = 1;
			}
	
			if (width == 0) {
				width = 1;
			}
	
			d = 2*dx-dy;
			incE = 2*dx;
			incNE = 2*(dx-dy);
			// Mirror of the shallow case with the axes swapped: the walk starts from the smaller
			// y, and xEnd holds the end y.
			if ( y1 > y2 ) {
				y = y2;
				x = x2;
				xEnd = y1;
				incX = -1;
			} else {
				y = y1;
				x = x1;
				xEnd = y2;
				incX = 1;
			}
	
			//draw the initial horizontal line
	
			x_ = x - (width/2);
			int i = x_;
			while ( i < x_+width ) {
				if (texture.GetPixel(i,y).a != 1.0f) {
					texture.SetPixel(i,y,color);
				}
				i++;
			}
			// A positive product means x grows as y grows, so x steps by +1; otherwise it steps by
			// -1.
			if ( (x2 - x1)*incX > 0 ) {
				while (y < xEnd ) {
					y++;
					if (d < 0) {
						d = d + incE;
					} else {
						x = x + 1;
						d = d + incNE;
					}
					
					//draw the line
					x_ = x - (width/2);
					i = x_;
					while ( i < x_+width ) {
						if (texture.GetPixel(i,y).a != 1.0f) {
							texture.SetPixel(i,y,color);
						}
						i++;
					}
				}
			} else {
				while (y < xEnd ) {
					y++;
					if (d < 0) {
						d = d + incE;
					} else {
						x = x - 1;
						d = d + incNE;
					}
					
					//draw the line
					x_ = x - (width/2);
					i = x_;
					while ( i < x_+width ) {
						if (texture.GetPixel(i,y).a != 1.0f) {
							texture.SetPixel(i,y,color);
						}
						i++;
					}
				}
			}
		}
	}
}
