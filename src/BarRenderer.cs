/*
 * Draws a horizontal progress bar for a WorkoutExercise into a Texture2D, one colored segment per
 * step, using BresenhamLine and colors from Helper.colorForActivity. render() calls draw, which
 * paints the whole exercise at once with segments sized by step durations. render(Guid, ...)
 * instead extends the bar piece by piece for the step with that guid, keeping the previous end in
 * percentageComplete_. updateWithExcercise resets that progress so the next incremental render
 * clears the texture first. The parameterless constructor leaves the texture null, so one must be
 * assigned before rendering.
 */
using System;
using UnityEngine;

public class BarRenderer {

	private Texture2D texture_;
	private int thickness_;
	private AppSkin skin_;
	private float scaleFactor_;
	private Color clearColor_;
	/// <summary>
	/// White with zero alpha; since BresenhamLine skips pixels whose alpha is exactly 1, cleared
	/// pixels stay drawable.
	/// </summary>
	private static Color CLEAR_COLOR = new Color(1.0f, 1.0f, 1.0f, 0.0f);
	/// <summary>
	/// End of the last incrementally drawn segment as a fraction of the width; 0 makes the next
	/// render call clear the texture.
	/// </summary>
	private float percentageComplete_;
	private WorkoutExercise exercise_;

	public BarRenderer()
	{
		thickness_ = 2;
		clearColor_ = CLEAR_COLOR;
		scaleFactor_ = 1.0f;
	}

	public BarRenderer(int textureDim, int thickness)
	{
		thickness_ = thickness;
			
		clearColor_ = CLEAR_COLOR;
		scaleFactor_ = 1.0f;
		texture_ = new Texture2D(textureDim, textureDim);
	}

	public BarRenderer(Texture2D texture, int thickness)
	{
		texture_ = texture;
		thickness_ = thickness;
		scaleFactor_ = 1.0f;
		clearColor_ = CLEAR_COLOR;
	}
	
	public float scaleFactor {
		get {
			return scaleFactor_;
		}
		set {
			scaleFactor_ = value;
		}
	}
	
	public AppSkin skin {
		get {
			return skin_;
		}
		set {
			skin_ = value;
		}
	}
	
	public Color clearColor {
		get { return clearColor_; }
		set {
			clearColor_ = value;
		}
	}
	
	public Texture2D texture {
		get { return texture_; }
		set { 
			texture_ = value;
		}
	}
	
	public int thickness {
		get { return thickness_; }
		set { thickness_ = value; }
	}
	
	public WorkoutExercise exercise {
		get { return exercise_; }
		set {
			exercise_ = value;
		}
	}
	
	/// <summary>
	/// A null exercise is ignored and leaves the previous exercise and progress in place.
	/// </summary>
	public void updateWithExcercise (WorkoutExercise exercise) {
		if (exercise != null) {
			percentageComplete_ = 0f;
			exercise_ = exercise;
		}
	}

	public void render (Guid guid, float percentage, Color color) {
		// The incoming value is sign-flipped, so a caller passing -0.5 draws to half the texture
		// width.
		percentage *= -1f;
		if (percentageComplete_ == 0.0f) {
			clearTexture ();
		}
		foreach (WorkoutStep curStep in exercise_.steps) {
			if (curStep.guid.Equals(guid) ) {
				Line line = new Line();
				line.a.y = thickness_;
				line.b.y = thickness_;
				// The segment runs on row y = thickness from the previous end to the new one; e.g.
				// width 200, previous 0.25 and new 0.5 give x from 50 to 100.
				line.a.x = Mathf.RoundToInt(percentageComplete_ * texture_.width);
				line.b.x = Mathf.RoundToInt(percentage * texture_.width);
				BresenhamLine.drawLineOnTexture(texture_,
			    	                          line,
			        	                      Helper.colorForActivity (skin_, curStep),
			            	                  thickness_);
				texture_.Apply();
				// Updated only when a step matched; if no step has the guid, nothing is drawn.
				percentageComplete_ = percentage;
				break;
			}
		}
	}
	
	public void render () {
		draw ();
	}
	
	public void clearTexture() {
		if (texture_ != null) {
			Color[] pixelColors = new Color[texture_.width * texture_.height];
			for(int i = 0; i < pixelColors.Length; i++) {
				pixelColors[i] = clearColor_;
			}
			texture_.SetPixels(pixelColors);
			texture_.Apply();
		}
	}
	
	private void draw () {
		if (exercise_ != null && texture_ != null) {
			clearTexture();
			// Below scale 1 the bar is centered: width 200 and scale 0.5 give textureWidth 100 and
			// xOffset 50.
			int textureWidth = Mathf.RoundToInt(texture_.width * scaleFactor_);
			int xOffset = (scaleFactor_ < 1.0f)
										? Mathf.RoundToInt((texture_.width - textureWidth)/2)
										: 0;
		
			Line line = new Line();
			line.a.y = thickness_;
			line.b.y = thickness_;
			line.a.x = xOffset;
			float duration = exercise_.duration();
			float time = 0.0f;
			foreach (WorkoutStep curStep in exercise_.steps) {
				time += curStep.duration;
				// Running end of this step as a fraction of exercise_.duration(); each segment
				// starts where the previous one ended.
				float percentage = time/duration;
				line.b.x = Mathf.RoundToInt(percentage * textureWidth) + xOffset;
				Color c = Helper.colorForActivity (skin_, curStep);
				// Forced opaque so later segments, which share an endpoint pixel, leave pixels
				// already drawn unchanged.
				c.a = 1.0f;
				BresenhamLine.drawLineOnTexture(texture_,
				                          line,
				                          c,
				                          thickness_);
				line.a.x = line.b.x;
			}
			texture_.Apply();
		}
	}
}
