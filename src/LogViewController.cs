/*
 * Shows a month calendar of logged practice counts fetched from a server, and a grid of lotus
 * icons coloured by how long each exercise was done. When the panel becomes active or a month
 * arrow is pressed, drawCalendar clears a 6-by-7 day grid, shows a loading sprite and asks
 * serverEventController for counts covering every visible date. logDataRetrieved fills the grid
 * from a date-to-count map, and logDataError hides the grid and shows the no-login text. savedDay
 * carries the month being drawn from the request to its result, and updateVisual separately reads
 * stored durations through WorkoutLog to choose each lotus's material.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using JsonFx.Json;
using UnityEngine;

public class LogViewController : MonoBehaviour {
	
	/// <summary>
	/// Date whose month is shown; the arrows move it by whole months.
	/// </summary>
	private DateTime currentCalendarDay_;
	public SpriteText monthLabel;
	/// <summary>
	/// Maps month numbers 1 to 12 to the names used in the header label.
	/// </summary>
	private Dictionary<int, string> months_;
	
	/// <summary>
	/// Lotus materials indexed 0 to 4 by duration band in updateLotusAtPositionWithDuration.
	/// </summary>
	public Material[] materials;
	
	/// <summary>
	/// Lotus buttons laid out in rows of five, with row r and column c at index r*5+c.
	/// </summary>
	public UIButton[] lotuses;
	
	public ServerEventController serverEventController;
	
	public GameObject loadingSprite;
	public GameObject errorText;
	
	private DateTime savedDay;
	private bool initialized_;
	
	/// <summary>
	/// Builds the month-name table, sets the shown date to today, and loads the no-login text while
	/// hiding it and the loading sprite. It does not set initialized_; drawCalendar sets it after
	/// its first run.
	/// </summary>
	public void intializeLog()
	{
		months_ = new Dictionary<int, string>();
		months_.Add(1,"January");
		months_.Add(2,"February");
		months_.Add(3,"March");
		months_.Add(4,"April");
		months_.Add(5,"May");
		months_.Add(6,"June");
		months_.Add(7,"July");
		months_.Add(8,"August");
		months_.Add(9,"September");
		months_.Add(10,"October");
		months_.Add(11,"November");
		months_.Add(12,"December");
		
		currentCalendarDay_ = DateTime.Today;
		errorText.GetComponent<SpriteText>().Text = GameObject.Find("Application").GetComponent<ApplicationController>().activeLanguage.noLoginText;
		errorText.SetActiveRecursively(false);
		loadingSprite.SetActiveRecursively(false);
		
		savedDay = new DateTime();
		savedDay = currentCalendarDay_;
	}
	
	/// <summary>
	/// The requested range covers the whole 42-cell grid. padding is the weekday of the 1st, with
	/// Sunday as 0. For a 31-day month starting on a Wednesday, padding is 3 and endPadding is
	/// 42-3-31=8, so the range runs from three days before the 1st to the 8th of the next month.
	/// </summary>
	private void drawCalendar(DateTime today){
		savedDay = today;
		// On the first call intializeLog resets savedDay and currentCalendarDay_ to today, so the
		// first grid shows the current month whatever date was passed.
		if(!initialized_){
			intializeLog();
		}
		monthLabel.Text = months_[savedDay.Month] + " " + savedDay.Year;
		DateTime firstDayOfMonth = new DateTime(savedDay.Year, savedDay.Month, 1);
		int padding = (int)firstDayOfMonth.DayOfWeek;
		int endPadding = 42 - padding - DateTime.DaysInMonth(firstDayOfMonth.Year,firstDayOfMonth.Month);
		
		padding = padding * -1;
		serverEventController.getLogFromServer(firstDayOfMonth.AddDays(padding).ToString(), firstDayOfMonth.AddMonths(1).AddDays(endPadding).AddDays(-1).ToString());		
		SpriteText[] dayCounts = transform.FindChild("DayCounts").GetComponentsInChildren<SpriteText>();
		SpriteText[] dayNumbers = transform.FindChild("DayNumbers").GetComponentsInChildren<SpriteText>();
		
		// Expects DayCounts and DayNumbers to hold the same number of text children.
		for (int i = 0; i < dayCounts.Length; i++) {
			dayCounts[i].Text = string.Empty;
			dayNumbers[i].Text = string.Empty;
		}
		
		loadingSprite.SetActiveRecursively(true);
		initialized_ = true;
	}
	
	/// <summary>
	/// Fills the grid row by row. Cells are named by their row and column digits, so "25" is row 2,
	/// column 5. Keys in information have the form "M/D/YYYY" without leading zeros.
	/// </summary>
	private void logDataRetrieved(Dictionary<string, int> information)
	{
		DateTime firstDayOfMonth = new DateTime(savedDay.Year, savedDay.Month, 1);
		int padding = (int)firstDayOfMonth.DayOfWeek;
		
		DateTime lastDayOfMonth = new DateTime(savedDay.Year, savedDay.Month, 1).AddMonths(1).AddDays(-1);
		
		GameObject dayNumbersContainer = transform.FindChild("DayNumbers").gameObject;
		GameObject dayCountsContainer = transform.FindChild("DayCounts").gameObject;
		dayNumbersContainer.SetActiveRecursively(true);
		dayCountsContainer.SetActiveRecursively(true);
		
		// ctr counts cells in grid order, ctrForMonth counts the days of the month already placed,
		// and ctrForPostMonthDays numbers the trailing next-month days from 1.
		int ctr = 0;
		int ctrForMonth = 0;
		int ctrForPostMonthDays = 1;			
		for (int i = 0; i < 6; i++) {
			for (int j = 0; j < 7; j++) {
				string name = i.ToString() + j.ToString();
				GameObject tempDayNumGameObject = (dayNumbersContainer.transform.FindChild(name)).gameObject;
				GameObject tempDayCountGameObject = (dayCountsContainer.transform.FindChild(name)).gameObject;
				
				if(tempDayNumGameObject!=null){
					Color countColor = tempDayCountGameObject.GetComponent<SpriteText>().renderer.material.color;
					countColor.a = 0.5f;
					// Each count cell starts as a half-transparent "*". One of the branches below
					// then replaces it with that day's count, or empties it when there is none.
					tempDayCountGameObject.GetComponent<SpriteText>().Text = "*";
					tempDayCountGameObject.GetComponent<SpriteText>().renderer.material.color = countColor;
					// Leading cells before the 1st and cells after the last day get no number
					// here; in-month cells pre-increment ctrForMonth, so it equals the day shown.
					if ((ctrForMonth == 0 && ctr < padding) || ctrForMonth >= lastDayOfMonth.Day) {
						tempDayNumGameObject.GetComponent<SpriteText>().Text = string.Empty;
					} else {
						tempDayNumGameObject.GetComponent<SpriteText>().Text = ++ctrForMonth + "";
					}
					Color color = tempDayNumGameObject.GetComponent<SpriteText>().renderer.material.color;
					if(tempDayNumGameObject.GetComponent<SpriteText>().Text.Length == 0){
						// A leading cell at position ctr is padding-ctr days before the 1st; with
						// padding 3, cell 0 is three days earlier and cell 2 is the day before.
						// Days outside the month are faded to alpha 0.2.
						if(ctr <padding){
							int minusWeekdays = ((int)firstDayOfMonth.DayOfWeek-ctr); 
							DateTime tempDate = firstDayOfMonth.AddDays(minusWeekdays * -1);
							tempDayNumGameObject.GetComponent<SpriteText>().Text = tempDate.Day.ToString();
							tempDayNumGameObject.GetComponent<SpriteText>().renderer.material.color = new Color(color.r,color.g,color.b,0.2f);
							string dateString = tempDate.Month+"/"+tempDate.Day+"/"+tempDate.Year;
							tempDayCountGameObject.GetComponent<SpriteText>().Text = (information.ContainsKey(dateString))?Convert.ToString(information[dateString]):string.Empty;
						}
						else if(ctrForMonth >= lastDayOfMonth.Day){
							tempDayNumGameObject.GetComponent<SpriteText>().renderer.material.color = new Color(color.r,color.g,color.b,0.2f);
							tempDayNumGameObject.GetComponent<SpriteText>().Text = ctrForPostMonthDays.ToString();
							DateTime tempDate = lastDayOfMonth.AddDays(ctrForPostMonthDays);
							string dateString = tempDate.Month+"/"+tempDate.Day+"/"+tempDate.Year;
							tempDayCountGameObject.GetComponent<SpriteText>().Text = (information.ContainsKey(dateString))?Convert.ToString(information[dateString]):string.Empty;
							ctrForPostMonthDays++;
						}
					}
					else{
						tempDayNumGameObject.GetComponent<SpriteText>().renderer.material.color = new Color(color.r,color.g,color.b,1);
						// ctrForMonth has already been incremented, so the 1st plus ctrForMonth
						// minus one is the day shown in this cell.
						DateTime tempDate = firstDayOfMonth.AddDays(ctrForMonth).AddDays(-1);
						string dateString = tempDate.Month+"/"+tempDate.Day+"/"+tempDate.Year;
						tempDayCountGameObject.GetComponent<SpriteText>().Text = (information.ContainsKey(dateString))?Convert.ToString(information[dateString]):string.Empty;
					}
					
				}
				ctr++;
			}
		}
		loadingSprite.SetActiveRecursively(false);
	}

	/// <summary>
	/// Hides the loading sprite and both grids and shows the no-login text loaded earlier.
	/// </summary>
	private void logDataError() {
		loadingSprite.SetActiveRecursively(false);
		errorText.SetActiveRecursively(true);
		GameObject dayNumbersContainer = transform.FindChild("DayNumbers").gameObject;
		GameObject dayCountsContainer = transform.FindChild("DayCounts").gameObject;
		dayNumbersContainer.SetActiveRecursively(false);
		dayCountsContainer.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// AddMonths keeps the day but clamps it to the target month's length, for example 31 January
	/// becomes 28 or 29 February; only the month and year are used when drawing.
	/// </summary>
	private void didSelectMonthRight(){
		currentCalendarDay_ = currentCalendarDay_.AddMonths(1);	
		drawCalendar(currentCalendarDay_);
	}
	
	private void didSelectMonthLeft(){
		currentCalendarDay_ = currentCalendarDay_.AddMonths(-1);
		drawCalendar(currentCalendarDay_);
	}
	
	/// <summary>
	/// Deserializes the stored log from WorkoutLog.getLogData and looks up the key "ex-count", so
	/// exercise 10 with count 3 reads "10-3". A missing key, or a value that is not a boxed int, is
	/// caught and yields 0.
	/// </summary>
	private int getDurationForExerciseAndCount(JsonReader log, int ex, int count)
	{
		int ret = 0;
		Dictionary<string,object> dict = WorkoutLog.getLogData().Deserialize<Dictionary<string,object>>();
		try
		{
			ret = (int)dict[ex+"-"+count];
		}
		catch(System.Exception)
		{
		}
		return ret;
	}
	
	public void menuWillAppear()
	{
		updateVisual();
	}
	
	/// <summary>
	/// Reloads the no-login text from the active language pack and hides the error and loading
	/// indicators, then requests the shown month and redraws the lotuses.
	/// </summary>
	public void panelDidBecomeActive(UIPanel panel) {
		errorText.GetComponent<SpriteText>().Text = GameObject.Find("Application").GetComponent<ApplicationController>().activeLanguage.noLoginText;
		errorText.SetActiveRecursively(false);
		loadingSprite.SetActiveRecursively(false);
		drawCalendar(currentCalendarDay_);
		updateVisual();
	}
	
	/// <summary>
	/// Clears the stored workout log and refreshes the lotus icons from it.
	/// </summary>
	public void didSelectReset()
	{
		WorkoutLog.resetLog();
		updateVisual();
	}
	
	/// <summary>
	/// Fills seven rows for exercises 1, 2, 10, 11, 12, 20 and 21, with columns 0 to 2 taking
	/// counts 2, 3 and 4. Only the first three of each row's five slots are set here.
	/// </summary>
	private void updateVisual()
	{
		JsonReader logData = WorkoutLog.getLogData();
		for(int i = 0; i < 3; i ++)
			updateLotusAtPositionWithDuration(0,i,getDurationForExerciseAndCount(logData,1,i+2));
		for(int i = 0; i < 3; i ++)
			updateLotusAtPositionWithDuration(1,i,getDurationForExerciseAndCount(logData,2,i+2));
		for(int i = 0; i < 3; i ++)
			updateLotusAtPositionWithDuration(2,i,getDurationForExerciseAndCount(logData,10,i+2));
		for(int i = 0; i < 3; i ++)
			updateLotusAtPositionWithDuration(3,i,getDurationForExerciseAndCount(logData,11,i+2));
		for(int i = 0; i < 3; i ++)
			updateLotusAtPositionWithDuration(4,i,getDurationForExerciseAndCount(logData,12,i+2));
		for(int i = 0; i < 3; i ++)
			updateLotusAtPositionWithDuration(5,i,getDurationForExerciseAndCount(logData,20,i+2));
		for(int i = 0; i < 3; i ++)
			updateLotusAtPositionWithDuration(6,i,getDurationForExerciseAndCount(logData,21,i+2));
		
	}
	
	/// <summary>
	/// Hides the lotus when duration is 0 or less; otherwise it picks a material by seconds: up to
	/// 1800 gives 0, up to 3600 gives 1, up to 10800 gives 2, up to 28800 gives 3, and anything
	/// above gives 4. For example, row 2, column 1 with 5400 shows lotuses[11] with materials[2].
	/// </summary>
	private void updateLotusAtPositionWithDuration(int r, int c, float duration)
	{
		lotuses[(r * 5) + c].renderer.enabled = (duration > 0) ? true : false;
		
		if(duration > 0)
		{
			Debug.Log((r*5+c) + " = " + duration);
			if(duration > 0 && duration <= (1800))
			{
				lotuses[(r * 5) + c].renderer.material = materials[0];
			}
			else if(duration > (1800) && duration <= (60 * 60)) //half hour to hour
			{
				lotuses[(r * 5) + c].renderer.material = materials[1];
			}
			else if(duration >(60 * 60) && duration <= ((3 * 60) * 60)) // hour to three hours
			{
				lotuses[(r * 5) + c].renderer.material = materials[2];
			}
			else if(duration > ((3 * 60) * 60) && duration <= ((8 * 60) * 60)) // three hours to eight hours
			{
				lotuses[(r * 5) + c].renderer.material = materials[3];
			}
			else if(duration > ((8 * 60) * 60))
			{
				lotuses[(r * 5) + c].renderer.material = materials[4];
			}
		}
	}

}
