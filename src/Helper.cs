/*
 * Maps a breathing step to the dial color that the skin assigns to its kind. Any other step, such
 * as a chime or delay step, gets Color.clear and so draws as transparent.
 */
using UnityEngine;


public class Helper {
  public Helper() {
  }
  
  public static Color colorForActivity(AppSkin skin, WorkoutStep activity) {
    Color color = Color.clear;
    
    if (activity is InhaleActivity) {
      color = skin.dialInhaleColor;
    } else if (activity is InhaleRetainActivity) {
      color = skin.dialInhaleRetainColor;
    } else if (activity is ExhaleActivity) {
      color = skin.dialExhaleColor;
    } else if (activity is ExhaleRetainActivity) {
      color = skin.dialExhaleRetainColor;
    }
    
    return color;
  }
}
