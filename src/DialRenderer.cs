/*
 * Turns a WorkoutExercise into a pie dial on a square texture and advances the fill as the
 * exercise progresses. updateWithExcercise rebuilds the pie's pieces, one per step, from each
 * step's running share of the exercise length. render() redraws the whole dial at once. The
 * coroutine render(guid, percentage, color) paints only the arc between the last reported progress
 * and the new one. exercisePercentComplete_ carries that last progress between calls and is reset
 * whenever the pieces are rebuilt. skin must be set before the pieces are built, since step colors
 * come from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DialRenderer {
  private static int TEXTURE_DIM            = 1024;
  private static float TWO_PI               = 2 * Mathf.PI;
  /// <summary>
  /// White with zero alpha, so a cleared texture is fully transparent.
  /// </summary>
  private static Color CLEAR_COLOR          = new Color(1,1,1,0);

  private Texture2D texture_;
  private PieIndicator pie_;
  private AppSkin skin_;
  private WorkoutExercise exercise_;
  /// <summary>
  /// Progress already painted, as a fraction of the exercise; the next incremental render starts
  /// its arc here.
  /// </summary>
  private float exercisePercentComplete_;
  
  public DialRenderer() {
    exercisePercentComplete_  = 0;
    texture_                  = new Texture2D(TEXTURE_DIM, TEXTURE_DIM);
    // withBorders and initialize each return the same PieIndicator, so this chain yields a pie
    // with border thickness 2 that is ready to draw.
    pie_                      = new PieIndicator(texture_, CLEAR_COLOR).withBorders(true, 2).initialize();
  }
  
  public DialRenderer(int textureDim, bool border, int borderThickness) {
    exercisePercentComplete_  = 0;
    texture_                  = new Texture2D(textureDim, textureDim);
    pie_                      = new PieIndicator(texture_, CLEAR_COLOR).withBorders(border, borderThickness).initialize();
  }
  
  /* Accessors */
  public Texture2D texture {
    get {
      return texture_;
    }
    set {
      texture_ = value;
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
  
  public WorkoutExercise exercise {
    get {
      return exercise_;
    }
    set {
      exercise_ = value;
    }
  }
  
  public void clearTexture() {
    clearTexture(CLEAR_COLOR);
  }
  
  /// <summary>
  /// Swaps in the requested color for this one clear and then restores the previous color, because
  /// drawBorders clears with the pie's own color every time.
  /// </summary>
  public void clearTexture(Color clearColor) {
    Color originalClearColor = pie_.clearColor;
    pie_.clearColor = clearColor;
    pie_.clearTexture();
    pie_.clearColor = originalClearColor;
  }

  public void drawBorders() {
    pie_.drawBorders();
  }
  
  /// <summary>
  /// Fills the given step's piece from the last progress to the new progress, then yields once.
  /// Angles are negative fractions of a full turn, and fillArcByLine clamps the stop angle to the
  /// piece's boundary. Example: last progress 0.2, new progress 0.45, and a piece ending at -0.4
  /// (about -2.513 rad). The arc runs from -1.257 toward -2.827 but stops at -2.513. An unknown
  /// guid skips the drawing but still updates the stored progress.
  /// </summary>
  public IEnumerator render(Guid guid, float percentage, Color color) {
    Piece piece = pie_.findPieceByGuid(guid);
    if (piece != null && piece.percentageOfPie < percentage)
      pie_.fillArcByLine(pie_.findPieceByGuid(guid), -(exercisePercentComplete_ * TWO_PI), -(percentage * TWO_PI));
    
    exercisePercentComplete_    = percentage;
    yield return 0;
  }
  
  /// <summary>
  /// A null exercise leaves the pie untouched. Each boundary is the negative running total of step
  /// time divided by exercise time: steps of 4, 2 and 4 give pieces ending at -0.4, -0.6 and -1.0.
  /// </summary>
  public void updateWithExcercise(WorkoutExercise exercise) {
    if (exercise != null) {
      exercisePercentComplete_    = 0;
      exercise_                   = exercise;
      float exerciseDuration      = exercise_.duration();
      float currentDuration       = 0;
    
      pie_.clearPieces();
    
      foreach (WorkoutStep step in exercise_.steps) {
        currentDuration += step.duration;
        pie_.addPiece(step.guid, step.name, Helper.colorForActivity(skin_, step), -(currentDuration * (1 / exerciseDuration)));
      }
    }
  }
  
  /// <summary>
  /// drawBorders clears the texture first, so it has to run before fillByLine or the fill would be
  /// wiped.
  /// </summary>
  public void render() {
    updateWithExcercise(exercise_);
    pie_.drawBorders();
    pie_.fillByLine();
  }
}
