	/*
	 * Holds a workout session's name, scratch name, description, stock flag and id, a counts value
	 * and an ordered list of exercises, which WorkoutProcessor walks in list order. The exercise
	 * list is created empty in the constructor and has no setter, so it is never null. Callers
	 * change its contents through the returned list.
	 */
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	
	public class WorkoutSession
	{
		private string name_;
		private string scratchName_;
		private string description_;
		private string author_;
		private string createDate_;
		private string source_;
		private List<WorkoutExercise> exercises_;
		private bool isStock_;
		private int stockId_;
		private int counts_;

		public WorkoutSession() {
			this.name_ = String.Empty;
			this.description_ = String.Empty;
			this.scratchName = String.Empty;
			this.isStock_ = false;
			this.stockId_ = 0;
			this.counts_ = 0;
			this.exercises_ = new List<WorkoutExercise>();
		}
		
		public string name {
			get {
				return this.name_;
			}
			set {
				this.name_ = value;
			}
		}
		
		public string scratchName {
			get {
				return this.scratchName_;
			}
			set {
				this.scratchName_ = value;
			}
		}
		
		public string description {
			get {
				return this.description_;
			}
			set {
				this.description_ = value;
			}
		}
		
		public bool isStock {
			get {
				return this.isStock_;
			}
			set {
				this.isStock_ = value;
			}
		}
		
		public int stockId {
			get {
				return this.stockId_;
			}
			set {
				this.stockId_ = value;
			}
		}
		public int counts {
			get {
				return this.counts_;
			}
			set {
				this.counts_ = value;
			}
		}
		public List<WorkoutExercise> exercises {
			get {
				return this.exercises_;
			}
		}
	}
