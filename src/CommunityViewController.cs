/*
 * Sets a SpriteText label to the fixed text "community" when the scene starts.
 */
using UnityEngine;

public class CommunityViewController : MonoBehaviour {
	public SpriteText communityLabel;

	public void Start() {
		communityLabel.Text = "community";
	}
}
