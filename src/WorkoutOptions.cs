	/*
	 * Holds a workout's chosen audio theme and primary visual cue, which starts as "dial" while
	 * the theme starts null.
	 */
	using UnityEngine;
	
	public class WorkoutOptions
	{
		private AudioTheme audioTheme_;
		private string primaryVisualCue_;

		public WorkoutOptions() {
			audioTheme = null;
			primaryVisualCue = "dial";
		}
		
		public AudioTheme audioTheme {
			get {
				return this.audioTheme_;
			}
			set {
				this.audioTheme_ = value;
			}
		}
		public string primaryVisualCue {
			get {
				return this.primaryVisualCue_;
			}
			set {
				this.primaryVisualCue_ = value;
			}
		}
	}
