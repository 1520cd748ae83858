namespace Norritia.WPF.Flow
{
	using System.Collections.Generic;

	/// <summary>
	/// Tracks, performs Undo and Redo operation of elementary tasks since a
	/// AddFlow creation.
	/// </summary>
	public class TaskManager
	{
		/// <summary>
		/// Tasks in index order. currentIndex points at the last applied task, -1 means none, and
		/// every task above it is a redo candidate.
		/// </summary>
		List<Task> tasks;
		int currentIndex = -1;
		/// <summary>
		/// Increases by one for each new action; tasks that share a Group are undone and redone
		/// together.
		/// </summary>
		int currentGroup = -1;
		Action currentCode = Action.None;

		bool actionOpen;
		bool internalActionOpen;
		bool canUndoRedo = true;
		int undoLimit;
		bool skipUndo;
		bool isUndoRedoing;// true => is doing an UndoRedo action

		internal TaskManager()
		{
			this.Tasks = new List<Task>();
		}

		/// <summary>
		/// True if the TaskManager can perform undo and redo tasks,
		/// false otherwise.
		/// Default value: true.
		/// </summary>
		public bool CanUndoRedo
		{
			get
			{
				return this.canUndoRedo;
			}
			set
			{
				this.canUndoRedo = value;
				if( !this.canUndoRedo )
					this.ClearCore();
			}
		}

		/// <summary>
		/// Gets, sets the max number of undo operations recorded in the TaskManager.
		/// Default value: 0.
		/// </summary>
		public int UndoLimit
		{
			get
			{
				return this.undoLimit;
			}
			set
			{
				this.undoLimit = value;
			}
		}

		/// <summary>
		/// Gets, sets the ability to skip, or not, the undo processes.
		/// Default value: false.
		/// </summary>
		public bool SkipUndo
		{
			get
			{
				return this.skipUndo;
			}
			set
			{
				this.skipUndo = value;
			}
		}

		/// <summary>
		/// Gets the next undo code, if any.
		/// </summary>
		public Action UndoCode
		{
			get
			{
				if( this.HasUndo() )
				{
					return this.Tasks[ this.currentIndex ].GetEffectiveCode();
				}
				return Action.None;
			}
		}

		/// <summary>
		/// Gets the next redo code, if any.
		/// </summary>
		public Action RedoCode
		{
			get
			{
				if( this.HasRedo() )
				{
					return this.Tasks[ this.currentIndex + 1 ].GetEffectiveCode();
				}
				return Action.None;
			}
		}

		/// <summary>
		/// Gets the next undo item, if any.
		/// </summary>
		public Item UndoItem
		{
			get
			{
				if( this.HasUndo() )
				{
					return this.Tasks[ this.currentIndex ].Item;
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the next redo item, if any.
		/// </summary>
		public Item RedoItem
		{
			get
			{
				if( this.HasRedo() )
				{
					return this.Tasks[ this.currentIndex + 1 ].Item;
				}
				return null;
			}
		}

		/// <summary>
		/// Gets a value that indicates whether the TaskManager can perform an undo.
		/// </summary>
		public bool CanUndo
		{
			get
			{
				return this.HasUndo();
			}
		}

		/// <summary>
		/// Gets a value that indicates whether the TaskManager can perform an redo.
		/// </summary>
		public bool CanRedo
		{
			get
			{
				return this.HasRedo();
			}
		}

		/// <summary>
		/// Performs Undo operation.
		/// </summary>
		public void Undo()
		{
			this.UndoCore();
		}

		/// <summary>
		/// Performs Redo operation.
		/// </summary>
		public void Redo()
		{
			this.RedoCore();
		}

		/// <summary>
		/// Starts an action with the given code.
		/// </summary>
		/// <param name="code">The code to associate with the action started.</param>
		public void BeginAction( int code )
		{
			this.BeginActionCore( code );
		}

		/// <summary>
		/// Ends the current action.
		/// </summary>
		public void EndAction()
		{
			this.EndActionCore();
		}

		/// <summary>
		/// Resets the Task manager.
		/// </summary>
		public void Clear()
		{
			this.ClearCore();
		}

		/// <summary>
		/// Adds a special internal code to the action being as a next code to take in account anyway.
		/// </summary>
		public void AddToLastAction()
		{
			this.AddToLastActionCore();
		}

		/// <summary>
		/// Submits a task to be associated with the current action.
		/// </summary>
		public void SubmitTask( Task task )
		{
			this.SubmitTaskCore( task );
		}

		/// <summary>
		/// Removes the last task that was created, useful if a creation was cancelled.
		/// </summary>
		public void RemoveLastTask()
		{
			this.RemoveLastTaskCore();
		}

		bool HasUndo()
		{
			if( !this.CanUndoRedo )
				return false;
			return this.currentIndex >= 0;
		}

		bool HasRedo()
		{
			if( !this.CanUndoRedo )
				return false;
			return this.currentIndex < this.Tasks.Count - 1;
		}

		/// <summary>
		/// Undoes the whole last group, not just one task, and then discards everything above the
		/// new currentIndex.
		/// </summary>
		void RemoveLastTaskCore()
		{
			this.Undo();
			while( this.currentIndex + 1 < this.Tasks.Count )
				this.Tasks.RemoveAt( this.Tasks.Count - 1 );
		}

		void UndoCore()
		{
			if( !this.CanUndoRedo )
				return;

			if( this.HasUndo() )
			{
				this.IsUndoRedoing = true;
				// The index is decremented before the task runs, so currentIndex already points at
				// the next undo candidate.
				var task = this.Tasks[ this.currentIndex-- ];
				task.Undo();
				while( this.HasUndo() )
				{
					var previous = this.Tasks[ this.currentIndex ];
					if( previous.Group != task.Group )
						break;
					else
					{
						this.currentIndex--;
						previous.Undo();
					}
				}
				this.IsUndoRedoing = false;
			}
		}

		void RedoCore()
		{
			if( !this.CanUndoRedo )
				return;

			if( this.HasRedo() )
			{
				this.IsUndoRedoing = true;
				// The loop steps one past the group and then steps back on a mismatch, so
				// currentIndex ends on the group's last task.
				this.currentIndex++;
				var task = this.Tasks[ this.currentIndex ];
				task.Redo();
				while( this.HasRedo() )
				{
					this.currentIndex++;
					var next = this.Tasks[ this.currentIndex ];
					if( next.Group != task.Group )
					{
						this.currentIndex--;
						break;
					}
					else
						next.Redo();
				}
				this.IsUndoRedoing = false;
			}
		}

		void BeginActionCore( int e )
		{
			// The negative check guards the cast to Action; a positive value outside the enum
			// still passes.
			if( e < 0 )
				throw new System.IndexOutOfRangeException();

			this.StartAction( (Action)e );
		}

		void EndActionCore()
		{
			this.StopAction();
		}

		/// <summary>
		/// Reopens the action flag without a new group, so tasks submitted next join the group of
		/// the last action.
		/// </summary>
		void AddToLastActionCore()
		{
			this.actionOpen = true;
		}

		bool StartAction( Action e )
		{
			var started = false;
			// Nested BeginAction calls are ignored while an action is open, so only the outermost
			// call starts a group.
			if( !this.actionOpen )
			{
				this.actionOpen = true;
				this.currentGroup++;
				this.currentCode = e;
				started = true;
			}
			return started;
		}

		void StopAction()
		{
			if( this.actionOpen )
			{
				this.actionOpen = false;
				this.currentCode = Action.None;
			}
		}

		internal void BeginInternalAction( Action e )
		{
			// An internal action is ignored while a user action is open, so its tasks join the
			// user's group.
			if( !this.actionOpen )
			{
				this.internalActionOpen = true;
				this.currentGroup++;
				this.currentCode = e;
			}
		}

		internal void EndInternalAction()
		{
			if( !this.actionOpen )
			{
				this.internalActionOpen = false;
				this.currentCode = Action.None;
			}
		}

		internal bool HasOpenAction()
		{
			return this.internalActionOpen || this.actionOpen;
		}

		void SubmitTaskCore( Task e )
		{
			if( e == null ) return;

			// Submitting a new task discards all redo tasks above currentIndex.
			while( this.currentIndex + 1 < this.Tasks.Count )
				this.Tasks.RemoveAt( this.Tasks.Count - 1 );
			this.Tasks.Add( e );
			this.currentIndex++;
			// Outside any action, each task gets a group of its own.
			if( !this.HasOpenAction() )
				this.currentGroup++;
			e.Group = this.currentGroup;
			e.GroupCode = this.currentCode;

			// Only when UndoLimit is positive: once the count reaches the limit, whole groups are
			// dropped from the front. The group still being filled is never dropped, so a single
			// large action can go over the limit.
			if( this.UndoLimit > 0 )
			{
				if( this.currentIndex >= this.UndoLimit )
				{
					var firstGroup = this.Tasks[ 0 ].Group;
					if( firstGroup != this.currentGroup )
					{
						this.Tasks.RemoveAt( 0 );
						this.currentIndex--;
						// Stops at index 0, so at least one task always remains.
						while( this.currentIndex > 0 )
						{
							if( this.Tasks[ 0 ].Group != firstGroup )
								break;
							this.Tasks.RemoveAt( 0 );
							this.currentIndex--;
						}
					}
				}
			}
		}

		void ClearCore()
		{
			this.Tasks.Clear();
			this.currentIndex = -1;
			this.currentGroup = -1;
			// The group counter is reset too, so groups restart from 0 after clearing.
			this.actionOpen = false;
			this.internalActionOpen = false;
		}

		internal int NextTaskIndex
		{
			get
			{
				return this.currentIndex + 1;
			}
		}

		internal bool IsRecording
		{
			get
			{
				// Tasks must not be recorded while an undo or redo is replaying, otherwise the
				// replayed changes would create new tasks and clear the redo list.
				return this.CanUndoRedo && !this.SkipUndo && !this.IsUndoRedoing;
			}
		}

		internal bool IsUndoRedoing
		{
			get
			{
				return this.isUndoRedoing;
			}
			private set
			{
				this.isUndoRedoing = value;
			}
		}

		internal List<Task> Tasks
		{
			get
			{
				return this.tasks;
			}
			set
			{
				this.tasks = value;
			}
		}
	}
}
