/*
 * Places the main camera at a scene "start" pose on startup, follows the active exercise from
 * workout event methods, and, once edit mode is on, draws an IMGUI panel in OnGUI for adjusting
 * camera poses. The panel edits either the shared start transform or one of the current exercise's
 * camera points; positionIndex picks which, and -1 means start. Update tracks the Shift and Alt
 * keys: Shift doubles every step size, and Alt held during workoutDidPause turns on edit mode.
 * After each edit, storeCameraSettings writes every exercise's points and the start pose as a JSON
 * string into PlayerPrefs and calls the server event controller.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public class CameraController : MonoBehaviour
{
	/// <summary>
	/// Forms the suffix of the PlayerPrefs key, giving "custom_camera_backpain_yoga".
	/// </summary>
	const string appName = "backpain_yoga";
	public GameObject exercise;

	[HideInInspector]
	public ServerEventController serverEventController;
	public TextAsset preBakedCameras;

	/// <summary>
	/// Transform of the child named "start" under the "camera locations" object, found in Start;
	/// reading it before Start has run throws because start_ is still null.
	/// </summary>
	public Transform start {
		get {
			return start_.transform;
		}
	}

	GameObject start_;
	/// <summary>
	/// Index into exerciseDefinitions of the running exercise; it becomes -1 when the workout
	/// exercise name matches no lookupName.
	/// </summary>
	int exerciseIndex;
	/// <summary>
	/// -1 selects the start transform; 0 to cameras.Count-1 select a point; cameras.Count is the
	/// "add a position" button for one frame.
	/// </summary>
	int positionIndex;
	/// <summary>
	/// positionIndex as it was at the end of the previous edit-mode OnGUI pass, used to detect a
	/// change of selection.
	/// </summary>
	int oldPositionIndex;
	/// <summary>
	/// 0 while the single "start/end" grid button is selected, -1 while a point is selected; the
	/// two grids act as one radio group.
	/// </summary>
	int startButtonIndex;
	bool inEditMode;
	Workout activeWorkout_;
	List<ExerciseDefinition> exerciseDefinitions;
	/// <summary>
	/// Bare scene object whose transform only holds the undo snapshot of the selected pose.
	/// </summary>
	GameObject storedState;
	/// <summary>
	/// Holds references to the copied exercise's own point objects, not duplicates, so later edits
	/// to those points change what a paste produces.
	/// </summary>
	List<GameObject> clipBoard;
	bool shiftHeld;
	bool optionHeld;

	ApplicationController applicationController;

	/// <summary>
	/// All lists and indices are set here, so OnGUI and the workout methods depend on this having
	/// run first.
	/// </summary>
	void Start ()
	{
		start_ = GameObject.Find ("camera locations").transform.FindChild ("start").gameObject;
		clipBoard = new List<GameObject> ();
		storedState = new GameObject ();
		inEditMode = false;
		optionHeld = false;
		shiftHeld = false;
		exerciseIndex = 0;
		positionIndex = -1;
		oldPositionIndex = positionIndex;
		startButtonIndex = 0;
		// The list order sets the indices used by exerciseIndex and the order of exercises in the
		// saved JSON.
		exerciseDefinitions = new List<ExerciseDefinition> (exercise.transform.GetComponentsInChildren<ExerciseDefinition> ());
		applicationController = GameObject.Find ("Application").GetComponent<ApplicationController> ();
		// Replaces any inspector value with the application controller's event manager.
		serverEventController = applicationController.eventManager;
		// The camera starts at the start pose with world position and local Euler angles copied.
		Camera.main.transform.position = start_.transform.position;
		Camera.main.transform.localEulerAngles = start_.transform.localEulerAngles;
	}

	/// <summary>
	/// Records the workout that was passed and makes OnGUI draw the editor.
	/// </summary>
	void editModeEnabled (Workout workout)
	{
		inEditMode = true;
		activeWorkout_ = workout;
	}

	/// <summary>
	/// Both begin handlers map the exercise name to an index through setIndexFromName, so OnGUI
	/// edits that exercise's points.
	/// </summary>
	void workoutExerciseDidBegin (WorkoutExercise ex)
	{
		exerciseIndex = setIndexFromName (ex.name);
	}

	void workoutDidBeginAtExercise (WorkoutExercise ex)
	{
		exerciseIndex = setIndexFromName (ex.name);
	}

	/// <summary>
	/// These AR handlers only turn this object's Camera component on or off; no pose is changed.
	/// </summary>
	void exitARButtonHit ()
	{
		GetComponent<Camera> ().enabled = true;
	}
	
	void enterArButtonHit ()
	{
		GetComponent<Camera> ().enabled = false;
	}

	/// <summary>
	/// Resume, skip and stop all leave edit mode and reselect start, so the next edit session opens
	/// on the start pose.
	/// </summary>
	void workoutDidResume (Workout workout)
	{
		inEditMode = false;
		startButtonIndex = 0;
		positionIndex = -1;
	}

	void workoutExerciseDidSkip ()
	{
		inEditMode = false;
		startButtonIndex = 0;
		positionIndex = -1;
	}

	void workoutDidStop (Workout workout)
	{
		inEditMode = false;
		startButtonIndex = 0;
		positionIndex = -1;
	}

	/// <summary>
	/// Edit mode opens only when a pause arrives while Alt is down, as tracked by Update.
	/// </summary>
	void workoutDidPause (Workout workout)
	{
		if (optionHeld) {
			editModeEnabled (workout);
		}
	}

	/// <summary>
	/// Despite its name it assigns nothing; it returns the index of the first definition with a
	/// matching lookupName, or -1.
	/// </summary>
	int setIndexFromName (string name)
	{
		int result = -1;
		int i;
		
		for (i = 0; i < exerciseDefinitions.Count; i++) {
			if (exerciseDefinitions [i].lookupName == name) {
				result = i;
				break;
			}
		}
		
		return result;
	}

	/// <summary>
	/// Returns the first definition whose lookupName matches, or null.
	/// </summary>
	ExerciseDefinition getDefintionFromName (string name)
	{
		ExerciseDefinition result = null;
		int i;
		
		for (i = 0; i < exerciseDefinitions.Count; i++) {
			if (exerciseDefinitions [i].lookupName == name) {
				result = exerciseDefinitions [i];
				break;
			}
		}
		
		return result;
	}

	/// <summary>
	/// Key-down and key-up events set the flags, so a modifier already held before this object ran
	/// reads as released until it is pressed again.
	/// </summary>
	void Update ()
	{
		if (Input.GetKeyDown (KeyCode.LeftShift) || Input.GetKeyDown (KeyCode.RightShift)) {
			shiftHeld = true;
		}
		if (Input.GetKeyUp (KeyCode.LeftShift) || Input.GetKeyUp (KeyCode.RightShift)) {
			shiftHeld = false;
		}
		
		
		if (Input.GetKeyDown (KeyCode.LeftAlt) || Input.GetKeyDown (KeyCode.RightAlt)) {
			optionHeld = true;
		}
		if (Input.GetKeyUp (KeyCode.LeftAlt) || Input.GetKeyUp (KeyCode.RightAlt)) {
			optionHeld = false;
		}
		
	}

	/// <summary>
	/// IMGUI runs this several times per frame, once per GUI event, so each branch below may run
	/// more than once per frame.
	/// </summary>
	void OnGUI ()
	{
		if (inEditMode) {
			ExerciseDefinition ed = getDefintionFromName (exerciseDefinitions [exerciseIndex].lookupName);
			
			GUI.Label (
				new Rect (
						Screen.width - 82.5f,
						Screen.height - 100,
						35.0f,
						35.0f
				),
				"pos"
				);
			// RepeatButton reports true for as long as it is held, so the pose moves one step per
			// pass: 0.005 units, or 0.01 with Shift, along the object's own axes because Translate
			// defaults to local space.
			if (GUI.RepeatButton (
							new Rect (
								Screen.width - 50,
								Screen.height - 100,
						25.0f,
						25.0f
						),
				"x+"
				)) {
				if (shiftHeld) {
					if (positionIndex < 0) {
						start.Translate (Vector3.right * 0.01f);
					} else {
						ed.cameras [positionIndex].transform.Translate (Vector3.right * 0.01f);
					}
				} else {
					if (positionIndex < 0) {
						start.Translate (Vector3.right * 0.005f);
					} else {
						ed.cameras [positionIndex].transform.Translate (Vector3.right * 0.005f);
					}
				}
				storeCameraSettings ();
			}
			if (GUI.RepeatButton (
							new Rect (
								Screen.width - 115,
								Screen.height - 100,
						25.0f,
						25.0f
						),
				"-x"
				)) {
				if (shiftHeld) {
					if (positionIndex < 0) {
						start.Translate (Vector3.right * -0.01f);
					} else {
						ed.cameras [positionIndex].transform.Translate (Vector3.right * -0.01f);
					}
				} else {
					if (positionIndex < 0) {
						start.Translate (Vector3.right * -0.005f);
					} else {
						ed.cameras [positionIndex].transform.Translate (Vector3.right * -0.005f);
					}
				}
				storeCameraSettings ();
			}
			if (GUI.RepeatButton (
							new Rect (
								Screen.width - 82.5f,
								Screen.height - 125,
						25.0f,
						25.0f
						),
				"y+"
				)) {
				if (shiftHeld) {
					if (positionIndex < 0) {
						start.Translate (Vector3.up * 0.01f);
					} else {
						ed.cameras [positionIndex].transform.Translate (Vector3.up * 0.01f);
					}
				} else {
					if (positionIndex < 0) {
						start.Translate (Vector3.up * 0.005f);
					} else {
						ed.cameras [positionIndex].transform.Translate (Vector3.up * 0.005f);
					}
				}
				storeCameraSettings ();
			}
			if (GUI.RepeatButton (
							new Rect (
							Screen.width - 82.5f,
								Screen.height - 75,
						25.0f,
						25.0f
						),
				"-y"
				)) {
				if (shiftHeld) {
					if (positionIndex < 0) {
						start.Translate (Vector3.up * -0.01f);
					} else {
						ed.cameras [positionIndex].transform.Translate (Vector3.up * -0.01f);
					}
				} else {
					if (positionIndex < 0) {
						start.Translate (Vector3.up * -0.005f);
					} else {
						ed.cameras [positionIndex].transform.Translate (Vector3.up * -0.005f);
					}
				}
				storeCameraSettings ();
			}
			if (GUI.RepeatButton (
							new Rect (
								Screen.width - 50,
								Screen.height - 135,
						25.0f,
						25.0f
						),
				"z+"
				)) {
				if (shiftHeld) {
					if (positionIndex < 0) {
						start.Translate (Vector3.forward * 0.01f);
					} else {
						ed.cameras [positionIndex].transform.Translate (Vector3.forward * 0.01f);
					}
				} else {
					if (positionIndex < 0) {
						start.Translate (Vector3.forward * 0.005f);
					} else {
						ed.cameras [positionIndex].transform.Translate (Vector3.forward * 0.005f);
					}
				}
				storeCameraSettings ();
			}
			if (GUI.RepeatButton (
							new Rect (
								Screen.width - 115,
								Screen.height - 60,
						25.0f,
						25.0f
						),
				"-z"
				)) {
				if (shiftHeld) {
					if (positionIndex < 0) {
						start.Translate (Vector3.forward * -0.01f);
					} else {
						ed.cameras [positionIndex].transform.Translate (Vector3.forward * -0.01f);
					}
				} else {
					if (positionIndex < 0) {
						start.Translate (Vector3.forward * -0.005f);
					} else {
						ed.cameras [positionIndex].transform.Translate (Vector3.forward * -0.005f);
					}
				}
				storeCameraSettings ();
			}
		
			//rotation
			GUI.Label (
							new Rect (
								Screen.width - 82.5f,
								Screen.height - 250,
					35.0f,
						35.0f
					),
				"rot"
				);
			// Rotation buttons step 0.1 degrees, or 0.2 with Shift, in local space; the "x" pair
			// turns about the up axis and the "y" pair about the left axis.
			if (GUI.RepeatButton (
							new Rect (
								Screen.width - 50,
								Screen.height - 250,
						25.0f,
						25.0f
						),
				"x+"
				)) {
				if (shiftHeld) {
					if (positionIndex < 0) {
						start.Rotate (Vector3.up, 0.2f);
					} else {
						ed.cameras [positionIndex].transform.Rotate (Vector3.up, 0.2f);
					}
				} else {
					if (positionIndex < 0) {
						start.Rotate (Vector3.up, 0.1f);
					} else {
						ed.cameras [positionIndex].transform.Rotate (Vector3.up, 0.1f);
					}
				}
				storeCameraSettings ();
			}
			if (GUI.RepeatButton (
							new Rect (
								Screen.width - 115,
								Screen.height - 250,
						25.0f,
						25.0f
						),
				"-x"
				)) {
				if (shiftHeld) {
					if (positionIndex < 0) {
						start.Rotate (Vector3.up, -0.2f);
					} else {
						ed.cameras [positionIndex].transform.Rotate (Vector3.up, -0.2f);
					}
				} else {
					if (positionIndex < 0) {
						start.Rotate (Vector3.up, -0.1f);
					} else {
						ed.cameras [positionIndex].transform.Rotate (Vector3.up, -0.1f);
					}
				}
				storeCameraSettings ();
			}
			if (GUI.RepeatButton (
							new Rect (
							Screen.width - 82.5f,
								Screen.height - 275,
						25.0f,
						25.0f
						),
				"y+"
				)) {
				if (shiftHeld) {
					if (positionIndex < 0) {
						start.Rotate (Vector3.left, 0.2f);
					} else {
						ed.cameras [positionIndex].transform.Rotate (Vector3.left, 0.2f);
					}
				} else {
					if (positionIndex < 0) {
						start.Rotate (Vector3.left, 0.1f);
					} else {
						ed.cameras [positionIndex].transform.Rotate (Vector3.left, 0.1f);
					}
				}
				storeCameraSettings ();
			}
			if (GUI.RepeatButton (
							new Rect (
							Screen.width - 82.5f,
								Screen.height - 225,
						25.0f,
						25.0f
						),
				"-y"
				)) {
				if (shiftHeld) {
					if (positionIndex < 0) {
						start.Rotate (Vector3.left, -0.2f);
					} else {
						ed.cameras [positionIndex].transform.Rotate (Vector3.left, -0.2f);
					}
				} else {
					if (positionIndex < 0) {
						start.Rotate (Vector3.left, -0.1f);
					} else {
						ed.cameras [positionIndex].transform.Rotate (Vector3.left, -0.1f);
					}
				}
				storeCameraSettings ();
			}
			if (GUI.RepeatButton (
							new Rect (
								Screen.width - 50,
								Screen.height - 285,
						25.0f,
						25.0f
						),
				"z+"
				)) {
				if (shiftHeld) {
					if (positionIndex < 0) {
						start.Rotate (Vector3.forward, 0.2f);
					} else {
						ed.cameras [positionIndex].transform.Rotate (Vector3.forward, 0.2f);
					}
				} else {
					if (positionIndex < 0) {
						start.Rotate (Vector3.forward, 0.1f);
					} else {
						ed.cameras [positionIndex].transform.Rotate (Vector3.forward, 0.1f);
					}
				}
				storeCameraSettings ();
			}
			if (GUI.RepeatButton (
							new Rect (
								Screen.width - 115,
								Screen.height - 210,
						25.0f,
						25.0f
						),
				"-z"
				)) {
				if (shiftHeld) {
					if (positionIndex < 0) {
						start.Rotate (Vector3.forward, -0.2f);
					} else {
						ed.cameras [positionIndex].transform.Rotate (Vector3.forward, -0.2f);
					}
				} else {
					if (positionIndex < 0) {
						start.Rotate (Vector3.forward, -0.1f);
					} else {
						ed.cameras [positionIndex].transform.Rotate (Vector3.forward, -0.1f);
					}
				}
				storeCameraSettings ();
			}
		
			// The single-button grid returns 0 when clicked and otherwise returns the index passed
			// in, so a -1 stays -1 until the user clicks it.
			string[] startButtons = {"start/end"};
			startButtonIndex = GUI.SelectionGrid (new Rect (
				25.0f,
				65.0f,
				150.0f,
				300.0f
			), startButtonIndex, startButtons, 1);
			// While start is selected this resets positionIndex before the point grid is drawn, so
			// the point grid keeps showing nothing selected.
			if (startButtonIndex != -1) {
				positionIndex = -1;
			}

			List<string> buttons = new List<string> ();
			for (int i = 0; i < ed.cameras.Count; i++) {
				buttons.Add ("pos" + (i + 1));
			}
			buttons.Add ("add a position");
			// With no points only "add a position" exists, so start is forced.
			if (buttons.Count <= 1) {
				positionIndex = -1;
			}
			// Example: with 2 points the labels are pos1, pos2 and "add a position" at indices 0,
			// 1 and 2.
			positionIndex = GUI.SelectionGrid (new Rect (
				 145.0f,
				 75.0f,
				 100,
				 280
		), positionIndex, buttons.ToArray (), 1);
			// Keeps the two grids exclusive: a point selection clears the start grid, and no point
			// selection reselects start.
			if (positionIndex != -1) {
				startButtonIndex = -1;
			} else {
				startButtonIndex = 0;
			}
			// Clicking "add" appends a copy of the last point, or of start when there are none;
			// positionIndex already equals the new point's index, so on the next pass it shows as
			// selected. Example: 2 points, click index 2, cameras grows to 3 and "pos3" is
			// selected.
			if (positionIndex == buttons.Count - 1) {
				GameObject newPos = new GameObject ();
				if (ed.cameras.Count == 0) {
					newPos.transform.position = start.position;
					newPos.transform.localRotation = start.localRotation;
				} else {
					newPos.transform.position = ed.cameras [ed.cameras.Count - 1].transform.position;
					newPos.transform.localRotation = ed.cameras [ed.cameras.Count - 1].transform.localRotation;	
				}
				ed.cameras.Add (newPos);
			} else if (positionIndex < buttons.Count - 1 && positionIndex >= 0) {
				Camera.mainCamera.transform.position = ed.cameras [positionIndex].transform.position;
				Camera.mainCamera.transform.localRotation = ed.cameras [positionIndex].transform.localRotation;
			} else if (positionIndex < 0) {
				Camera.mainCamera.transform.position = start.position;
				Camera.mainCamera.transform.localRotation = start.localRotation;
			}
			// Deleting moves the selection to the previous entry; deleting pos1 at index 0 gives
			// -1, which is start. Start itself is never deleted.
			if (GUI.Button (
							new Rect (
								144.0f,
								380.0f,
						45.0f,
						45.0f
						),
				"del"
				)) {
				if (positionIndex >= 0) {
					GameObject go = ed.cameras [positionIndex];
					ed.cameras.RemoveAt (positionIndex);
					Destroy (go.gameObject);
					positionIndex--;
				}
				storeCameraSettings ();
			}
			// A new selection takes the undo snapshot of the newly selected pose, so undo returns
			// to the pose it had when it was selected.
			if (oldPositionIndex != positionIndex) {
				if (positionIndex < 0) {
					storedState.transform.position = start.position;
					storedState.transform.localRotation = start.localRotation;
				} else {
					storedState.transform.position = ed.cameras [positionIndex].transform.position;
					storedState.transform.localRotation = ed.cameras [positionIndex].transform.localRotation;
				}
				storeCameraSettings ();
			}
			// Writes the snapshot back into the selected target; the snapshot stays, so repeated
			// undos give the same pose.
			if (GUI.Button (
							new Rect (
								194.0f,
								380.0f,
						45.0f,
						45.0f
						),
				"undo"
				)) {
				if (positionIndex < 0) {
					start.position = storedState.transform.position;
					start.localRotation = storedState.transform.localRotation;
				} else {
					ed.cameras [positionIndex].transform.position = storedState.transform.position;
					ed.cameras [positionIndex].transform.localRotation = storedState.transform.localRotation;
				}
				storeCameraSettings ();
			}
			if (GUI.Button (
							new Rect (
								32.0f,
								380.0f,
						45.0f,
						45.0f
						),
				"copy"
				)) {
				clipBoard = new List<GameObject> (ed.cameras);
				storeCameraSettings ();
			}
		
			if (GUI.Button (
							new Rect (
								82.0f,
								380.0f,
						45.0f,
						45.0f
						),
				"paste"
				)) {
				// Builds new objects from the clipboard's current poses, so the pasted exercise
				// does not share point objects with the source.
				ed.cameras.Clear ();
				for (int i = 0; i < clipBoard.Count; i++) {
					GameObject go = new GameObject ();
					go.transform.position = clipBoard [i].transform.position;
					go.transform.localRotation = clipBoard [i].transform.localRotation;
					ed.cameras.Add (go);
				}
				// Keeps the selection in range. Example: index 3 with 2 points pasted gives 1, and
				// an empty clipboard gives -1, which is start.
				positionIndex = Mathf.Min (positionIndex, ed.cameras.Count - 1);
				storeCameraSettings ();
				
			}
			oldPositionIndex = positionIndex;
			// Sent on every edit-mode GUI pass; DontRequireReceiver avoids an error when no object
			// handles the message.
			applicationController.notificationTarget.BroadcastMessage ("startPositionChanged", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Builds the JSON by string concatenation over every exercise, not only the one being edited,
	/// and runs on every pass of a held button. Point positions are world space, and rotations are
	/// local Euler angles in degrees.
	/// </summary>
	void storeCameraSettings ()
	{
		string jsonString = "{ \"exercises\":[";
		int i, j;
		for (i = 0; i < exerciseDefinitions.Count; i++) {
			// num_of_points is written as a quoted string, while order and coordinates are bare
			// numbers.
			jsonString = jsonString + "{ \"name\":\"" + exerciseDefinitions [i].lookupName + "\", \"num_of_points\":\"" + exerciseDefinitions [i].cameras.Count + "\", \"points\":[";
			for (j = 0; j < exerciseDefinitions [i].cameras.Count; j++) {
				// Invariant culture keeps '.' as the decimal separator, so the numbers stay valid
				// JSON under locales that use a comma.
				jsonString = jsonString + "{ \"order\":" + j + ", \"position\":{ \"x\":" + exerciseDefinitions [i].cameras [j].transform.position.x.ToString (CultureInfo.InvariantCulture) + ", \"y\":" + exerciseDefinitions [i].cameras [j].transform.position.y.ToString (CultureInfo.InvariantCulture) + ", \"z\":" + exerciseDefinitions [i].cameras [j].transform.position.z.ToString (CultureInfo.InvariantCulture) + "}, \"rotation\":{ \"x\":" + exerciseDefinitions [i].cameras [j].transform.localEulerAngles.x.ToString (CultureInfo.InvariantCulture) + ", \"y\":" + exerciseDefinitions [i].cameras [j].transform.localEulerAngles.y.ToString (CultureInfo.InvariantCulture) + ", \"z\":" + exerciseDefinitions [i].cameras [j].transform.localEulerAngles.z.ToString (CultureInfo.InvariantCulture) + "}";
				// A comma is added only between items, never after the last one; an exercise with
				// no points gives "points":[].
				jsonString = jsonString + ((j + 1 >= exerciseDefinitions [i].cameras.Count) ? "}" : "}, ");
			}
			jsonString = jsonString + ((i + 1 >= exerciseDefinitions.Count) ? "]}" : "]}, ");
		}
		jsonString = jsonString + "], ";
		jsonString = jsonString + "\"start_position\":{ \"x\":" + start_.transform.position.x.ToString (CultureInfo.InvariantCulture) + ", \"y\":" + start_.transform.position.y.ToString (CultureInfo.InvariantCulture) + ", \"z\":" + start_.transform.position.z.ToString (CultureInfo.InvariantCulture) + "},";
		jsonString = jsonString + "\"start_rotation\":{ \"x\":" + start_.transform.localEulerAngles.x.ToString (CultureInfo.InvariantCulture) + ", \"y\":" + start_.transform.localEulerAngles.y.ToString (CultureInfo.InvariantCulture) + ", \"z\":" + start_.transform.localEulerAngles.z.ToString (CultureInfo.InvariantCulture) + "}";
		jsonString = jsonString + "}";
		
		// Each save replaces the previous string under the same key; the server call comes only
		// after it is written.
		PlayerPrefs.SetString ("custom_camera_" + appName, jsonString);
			
		serverEventController.postCameraSettingsToServer ();
		
	}

	/// <summary>
	/// Drops every backslash and keeps a double quote only when it is not the first character, the
	/// last kept character is not '}' or ']', and a next character exists and is not '[' or '{'.
	/// Example: "{\"a\":1}" in quotes becomes {"a":1}.
	/// </summary>
	string cleanUpForJson (string jsonString)
	{
		string output = string.Empty;
		for (int i = 0; i < jsonString.Length; i++) {
			if (jsonString [i] != '\\' && jsonString [i] != '"') {
				output += jsonString [i];
			} else if (jsonString [i] == '"' && i - 1 >= 0 && output [output.Length - 1] != '}' && output [output.Length - 1] != ']' && (i + 1) < jsonString.Length && jsonString [i + 1] != '[' && jsonString [i + 1] != '{') {
				output += jsonString [i];
			}
		}
		
		return output;
	}

	/// <summary>
	/// Same search as setIndexFromName: the first matching index, or -1.
	/// </summary>
	int exerciseIndexFromName (string name)
	{
		int i;
		int index = -1;
		
		for (i = 0; i < exerciseDefinitions.Count; i++) {
			if (name == exerciseDefinitions [i].lookupName) {
				index = i;
				break;
			}
		}
		
		return index;
	}
}
