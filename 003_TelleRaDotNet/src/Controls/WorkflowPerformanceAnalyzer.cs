/*
 * Times the workflow lines of one task version and aggregates the timings per line. Callers pair
 * BeforeLineRun and AfterLineRun around each line: the first pushes a timestamped
 * LinePerformanceEntry onto a stack, and the second ends the top entry and merges it into a
 * dictionary of LinePerformanceMetrics. Both use a key made of step name, event type and line
 * number, so nested lines must finish in reverse order of starting. The display side rebuilds the
 * same key from a LibraryWorkflow to look up its metrics, and a metrics object can map its key
 * back to the workflow line.
 */
namespace TelleRa.DotNet.Controls
{
    using TelleRa.DotNet.Authoring;
    using TelleRa.DotNet.AppRuntime;
    using TelleRa.DotNet.Workflow;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Bound to the task ID and version captured at construction; calls for any other task or
    /// version are ignored.
    /// </summary>
    public class WorkflowPerformanceAnalyzer
    {
        #region Member Variables

        private long taskID;
        private long taskVersion;

        /// <summary>
        /// Lines that have started but not yet ended; the top is always the innermost running line.
        /// </summary>
        private Stack<LinePerformanceEntry> activeLines = new Stack<LinePerformanceEntry>();
        /// <summary>
        /// Aggregated results keyed by "step:eventType:line", locked separately from activeLines so
        /// that reading results does not contend with stack updates.
        /// </summary>
        private Dictionary<string, LinePerformanceMetrics> metrics = new Dictionary<string, LinePerformanceMetrics>();

        #endregion Member Variables

        #region Contructor

        public WorkflowPerformanceAnalyzer(LibraryTask ForTask)
        {
            this.taskID = ForTask.ID;
            this.taskVersion = ForTask.TaskVersionNumber;
        }

        #endregion Contructor

        #region Properties

        public Int64 TaskID
        {
            get { return this.taskID; }
        }

        public Int64 TaskVersion
        {
            get { return this.taskVersion; }
        }

        #endregion Properties

        #region Public Methods

        public void BeforeLineRun(WorkflowExecuteInfo ExecuteInfo, TaskInfo LibraryAppInfo)
        {
            // Lines whose FunctionID is "*CMT" are skipped here and in AfterLineRun alike;
            // skipping them in only one place would unbalance the stack.
            if (ExecuteInfo.FunctionID == "*CMT")
            {
                return;
            }

            // This filter must stay identical to the one in AfterLineRun, or an end would be
            // matched against the wrong pushed entry.
            if ((LibraryAppInfo.LibraryTaskID == this.taskID) && (LibraryAppInfo.LibraryTaskVersion == this.taskVersion))
            {
                lock(this.activeLines) 
                {
                    this.activeLines.Push(new LinePerformanceEntry(ExecuteInfo));
                }
            }
        }

        public void AfterLineRun(WorkflowExecuteInfo ExecuteInfo, string WithError, TaskInfo LibraryAppInfo)
        {
            if (ExecuteInfo.FunctionID == "*CMT")
            {
                return;
            }

            if ((LibraryAppInfo.LibraryTaskID == this.taskID) && (LibraryAppInfo.LibraryTaskVersion == this.taskVersion))
            {
                lock (this.activeLines) 
                {
                    // Peek is used so the stack is left untouched when the keys differ and the
                    // exception is thrown. An AfterLineRun with nothing pushed, such as after
                    // EndRecording, makes Peek throw InvalidOperationException.
                    LinePerformanceEntry entry = this.activeLines.Peek();
                    if (entry.Key == LinePerformanceEntry.CreateKeyForLineInfo(ExecuteInfo))
                    {
                        entry.End(WithError);
                        LinePerformanceEntry lineEntry = this.activeLines.Pop();
                        // MergeIntoMetrics takes the metrics lock while the activeLines lock is
                        // still held, so locks are always taken in the order activeLines, then
                        // metrics.
                        this.MergeIntoMetrics(lineEntry);
                    }
                    else
                    {
                        throw new Exception("Something is wrong.  A line was ended that wasn't at the top of the call stack.");
                    }
                }
            }
        }

        /// <summary>
        /// Drops collected results only; lines still on the stack will merge into the emptied
        /// dictionary when they end.
        /// </summary>
        public void Clear()
        {
            lock (this.metrics)
            {
                this.metrics.Clear();
            }
        }

        /// <summary>
        /// Discards in-progress entries without merging them; results already collected are kept.
        /// </summary>
        public void EndRecording()
        {
            lock (this.activeLines)
            {
                this.activeLines.Clear();
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// The first completed run of a key creates its metrics object, and later runs add to it.
        /// </summary>
        private void MergeIntoMetrics(LinePerformanceEntry Entry)
        {
            lock (this.metrics)
            {
                if (this.metrics.ContainsKey(Entry.Key))
                {
                    this.metrics[Entry.Key].Merge(Entry);
                }
                else
                {
                    this.metrics.Add(Entry.Key, new LinePerformanceMetrics(Entry));
                }
            }
        }

        /// <summary>
        /// Get the metrics that exists for line (if any) and return.
        /// </summary>
        /// <param name="WorkflowLine"></param>
        /// <returns></returns>
        public LinePerformanceMetrics GetMetricsForLine(LibraryWorkflow WorkflowLine)
        {
            // The key must match the format of CreateKeyForLineInfo exactly, or the lookup finds
            // nothing and null is returned.
            string key = LinePerformanceEntry.CreateKeyForWorkflowLine(WorkflowLine);
            lock (this.metrics)
            {
                if (this.metrics.ContainsKey(key))
                {
                    return this.metrics[key];
                }

                return null;
            }
        }

        /// <summary>
        /// Get all of the performance data for each line and return.
        /// </summary>
        public List<LinePerformanceMetrics> Lines
        {
            // Returns a new list, so callers can enumerate it without holding the lock, but the
            // metrics objects in it are the same instances that later runs keep updating.
            get
            {
                List<LinePerformanceMetrics> l = new List<LinePerformanceMetrics>();
                lock (this.metrics)
                {
                    foreach(LinePerformanceMetrics o in this.metrics.Values)
                    {
                        l.Add(o);
                    }
                }
                return l;
            }
        }

        #endregion Private Methods
    }

    /// <summary>
    /// One timed run of one line, created when the line starts and completed by End.
    /// </summary>
    public class LinePerformanceEntry
    {
        #region Member Variables

        private DateTime startDate;
        private DateTime endDate;
        private string error;
        private string key;

        #endregion Member Variables

        #region Contructor

        public LinePerformanceEntry(WorkflowExecuteInfo ExecuteInfo) 
        {
            this.key = LinePerformanceEntry.CreateKeyForLineInfo(ExecuteInfo);
            this.startDate = DateTime.Now;
            // Utility.NullDate is the marker DurationInSeconds checks to report an entry that has
            // not ended.
            this.endDate = Utility.NullDate;
        }

        #endregion Contructor

        #region Public Methods

        public void End(string WithError)
        {
            this.endDate = DateTime.Now;
            this.error = WithError;
        }
        
        #endregion

        #region Public Properties

        public string Key
        {
            get { return this.key; }
        }

        public double DurationInSeconds
        {
            // An entry started at 10:00:00.0 and ended at 10:00:02.5 gives 2.5; before End it
            // gives -1.
            get { return (Utility.IsNullDate(this.endDate) ? -1 : this.endDate.Subtract(this.startDate).TotalSeconds); }
        }

        public string Error
        {
            get { return this.error; }
        }

        #endregion Public Properties

        #region Static Methods

        public static string CreateKeyForLineInfo(WorkflowExecuteInfo ExecuteInfo)
        {
            return ((ExecuteInfo.StepName == null ? "{TASK}" : ExecuteInfo.StepName) + ":" + Convert.ToInt32(ExecuteInfo.EventType).ToString() + ":" + ExecuteInfo.LineNumber);
        }

        public static string CreateKeyForWorkflowLine(LibraryWorkflow WorkflowLine)
        {
            LibraryTask task = WorkflowLine.ParentTask;
            // A line's grandparent is either the task itself or a step. EvaluationOrder takes the
            // place of the runtime LineNumber, so the two must count lines the same way for keys
            // to match.
            if (WorkflowLine.Parent.Parent is LibraryTask)
            {
                return "{TASK}" + ":" + Convert.ToInt32(WorkflowLine.WorkflowType).ToString() + ":" + WorkflowLine.EvaluationOrder.ToString();
            }
            else
            {
                LibraryStep step = (LibraryStep)WorkflowLine.Parent.Parent;
                return step.StepName + ":" + Convert.ToInt32(WorkflowLine.WorkflowType).ToString() + ":" + WorkflowLine.EvaluationOrder.ToString();
            }
        }

        #endregion Static Methods
    }

    /// <summary>
    /// Running totals over every completed run of one key, plus the key's parts parsed back out for
    /// display and lookup.
    /// </summary>
    public class LinePerformanceMetrics
    {
        #region Member Variables

        private string key;
        private long runCount;
        private double totalSeconds;
        private double maxSeconds;
        private long errorCount;

        private string stepName;
        private WorkflowEventType eventType;
        private long lineNumber;

        private List<string> errorMessages = new List<string>();

        #endregion Member Variables

        #region Constructor

        public LinePerformanceMetrics(LinePerformanceEntry Entry)
        {
            this.key = Entry.Key;
            // runCount starts at zero, so a new metrics object always begins with a count of one.
            this.runCount = this.runCount + 1;
            this.totalSeconds = Entry.DurationInSeconds;
            this.maxSeconds = Entry.DurationInSeconds;
            if (Entry.Error != null && Entry.Error.Length > 0)
            {
                this.AddError(Entry.Error);
            }

            // The key is split back into its three parts. A step name containing ':' gives more
            // than three parts and reaches the exception below.
            string[] parts = this.key.Split(":".ToCharArray());
            if (parts.Length == 3)
            {
                // "{TASK}" maps back to a null stepName, which GetWorkflowLine uses to choose the
                // task's own workflow.
                this.stepName = (parts[0] == "{TASK}" ? null : parts[0]);
                this.eventType = (WorkflowEventType)Convert.ToInt32(parts[1]);    
                this.lineNumber = Convert.ToInt64(parts[2]);
            }
            else
            {
                throw new Exception("Unexpected error.  Metrics line key isn't in the proper format.");
            }
        }

        #endregion Constructor

        #region Merge

        public void Merge(LinePerformanceEntry Entry)
        {
            if (Entry.Key != this.key)
            {
                throw new Exception("The line performance entry cannot be merged into the line metrics because it's not for this line.");
            }

            this.runCount = this.runCount + 1;
            this.totalSeconds = this.totalSeconds + Entry.DurationInSeconds;

            if (Entry.DurationInSeconds > this.maxSeconds)
            {
                this.maxSeconds = Entry.DurationInSeconds;
            }

            if (Entry.Error != null && Entry.Error.Length > 0)
            {
                this.AddError(Entry.Error);
            }
        }

        #endregion Merge

        #region Public Properties

        public double AverageDuration
        {
            // runCount is at least one from the constructor, so there is no division by zero. Runs
            // of 1.0, 2.0 and 3.0 seconds give 6.0 / 3 = 2.0.
            get { return this.totalSeconds / this.runCount; }
        }

        public double TotalTime
        {
            get { return totalSeconds; }
        }

        public double MaxTime
        {
            get { return maxSeconds; }
        }

        public long RunCount
        {
            get { return this.runCount; }
        }

        public long ErrorCount
        {
            get { return this.errorCount; }
        }

        /// <summary>
        /// Returns the live list, newest message first, holding at most ten entries.
        /// </summary>
        public List<string> ErrorMessages
        {
            get { return this.errorMessages; }
        }

        public string StepName
        {
            get { return this.stepName; }
        }

        public WorkflowEventType EventType
        {
            get { return this.eventType; }
        }

        public long LineNumber
        {
            get { return this.lineNumber; }
        }

        #endregion Public Properties

        #region Public Methods

        public LibraryWorkflow GetWorkflowLine(LibraryTask Task)
        {
            List<LibraryWorkflow> li = null;
            if (this.stepName == null)
            {
                li = Task.Workflow.GetInExecuteOrder(this.eventType);
            }
            else
            {
                li = Task.LibrarySteps[this.stepName].LibraryWorkflow.GetInExecuteOrder(this.eventType);
            }
            
            // lineNumber is used as an index into the lines in execution order for the event type;
            // an index beyond the current list, such as after lines were removed, returns null.
            if (this.lineNumber < li.Count)
            {
                return li[Convert.ToInt32(this.lineNumber)];
            }
            else
            {
                return null;
            }
        }

        #endregion Public Methods

        #region Private Methods

        private void AddError(string ErrorMessage)
        {
            this.errorCount = this.errorCount + 1;
            // Each message is prefixed with the local time and inserted at the front, so the trim
            // below removes the oldest.
            this.errorMessages.Insert(0, DateTime.Now.ToString()+ ": " + ErrorMessage);
            // errorCount keeps counting past the cap: after 12 errors it is 12 while the list
            // holds the latest 10.
            while (this.errorMessages.Count > 10)
            {
                this.errorMessages.RemoveAt(this.errorMessages.Count - 1);
            }
        }

        #endregion Private Methods
    }
}
