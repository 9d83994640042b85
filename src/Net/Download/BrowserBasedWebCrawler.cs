using System.IO;
using System;
using System.Linq;
using System.Text;
using System.Timers;
using System.Windows.Forms;
using System.Collections.Generic;
namespace System.Net.Download
{
	/// <summary>
	/// Make web query and process the result. If the target page works on AJAX, this class provides a controllable broswer to query on them.
	/// </summary>
	public class BrowserBasedWebCrawler : WebBrowserBasedQuery
	{
		private StringBuilder _msgBuilder;
		private List<WebCrawlerTask> _tasks = new List<WebCrawlerTask>();
		private WebCrawlerTask _currItem;
		private WebCrawlerMessages _status = WebCrawlerMessages.Status_Paused;
		/// <summary>
		/// Save state: 0 means a save may start, 1 means a save is running and 2 means the last
		/// save finished. Save starts unless one is running.
		/// </summary>
		private byte _savingStatus;
		/// <summary>
		/// Gets/sets the URLs of the web seed page.
		/// </summary>
		public string[] SeedPages { get; set; }

		/// <summary>
		/// Fired when a message has been generated.
		/// </summary>
		public event Action<WebCrawlerMessages, object> MessageGenerated;

		public WebCrawlerTask this[string taskName]
		{
			get
			{
				foreach (var item in _tasks)
				{
					// Names match case-insensitively and the first match wins. Returns null when
					// no task matches.
					if (taskName.ToLower() == item.Name.ToLower())
						return item;
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the curent processing message.
		/// </summary>
		/// <remarks>
		/// This message doesn't give whether the current process is sucessfull.
		/// You should use event <see cref="MessageGenerated"/> to handle each 
		/// messages and learn the current process is sucessfull or not.
		/// </remarks>
		public WebCrawlerMessages Status
		{
			get { return this._status; }
		}


		/// <summary>
		/// Gets the task currently being executed.
		/// </summary>
		public WebCrawlerTask ActiveTask
		{
			get { return this._currItem; }
		}

		/// <summary>
		/// Gets a task by its name.
		/// </summary>
		/// <param name="name">The name of the task.</param>
		/// <returns>If find the specified task, returns it, or returns null.</returns>
		public WebCrawlerTask GetTask(string name)
		{
			return this._tasks.FirstOrDefault(n => n.Name.ToLower() == name.ToLower());
		}

		private void _testUrlForAll(string url)
		{
			if (StringEx.IsNullOrEmptyOrBlank(url))
				return;

			foreach (var item in this._tasks)
			{
				// The task that raised the link is skipped. The first other task that accepts it
				// stops the loop, so a link goes to at most one task.
				if (item == this._currItem)
					continue;
				if (item.AddLink(url))
					break;
			}
		}

		/// <summary>
		/// Adds a task.
		/// </summary>
		/// <param name="task">The task.</param>
		/// <param name="testLinkForAllTasks">Whether test a new link by all exisitng tasks.</param>
		public void AddTask(WebCrawlerTask task, bool testLinkForAllTasks = true)
		{
			// Task messages are forwarded as ProcessDetails with the payload {msg, argu}.
			task.MessageGenerated += (msg, argu) =>
			{
				if (this.MessageGenerated != null)
					this.MessageGenerated(WebCrawlerMessages.ProcessDetails,
						new object[] { msg, argu });
			};
			_tasks.Add(task);
			task.LinkNotIdentified += _testUrlForAll;
		}
		/// <summary>
		/// Removes a task.
		/// </summary>
		/// <param name="taskName">The name of the task.Nothing happes when the task doesn't exist.</param>
		public void RemoveTask(string taskName)
		{
			// The name match here is case-sensitive, and only the first match is removed along
			// with its link handler.
			for (int i = 0; i < _tasks.Count; i++)
				if (_tasks[i].Name == taskName)
				{
					_tasks[i].LinkNotIdentified -= _testUrlForAll;
					_tasks.RemoveAt(i);
					break;
				}
		}
		/// <summary>
		/// Removes a task.
		/// </summary>
		/// <param name="taskIndex">The index of the task.</param>
		public void RemoveTask(int taskIndex)
		{
			_tasks[taskIndex].LinkNotIdentified -= _testUrlForAll;
			_tasks.RemoveAt(taskIndex);
		}
		/// <summary>
		/// Clears all the tasks.
		/// </summary>
		public void ClearTask()
		{
			for (int i = 0; i < _tasks.Count; i++)
				_tasks[i].LinkNotIdentified -= _testUrlForAll;
			_tasks.Clear();
		}

		/// <summary>
		/// Gets the task at the specified index.
		/// </summary>
		/// <param name="taskIndex">The index of the task.</param>
		/// <returns>The task.</returns>
		public WebCrawlerTask this[int taskIndex]
		{
			get { return _tasks[taskIndex]; }
		}

		protected override void QueryFailureProcess()
		{
			while (this._savingStatus == 1) ;
			this._savingStatus = 0;
			if (this.IsTimeout && this.MessageGenerated != null)
				this.MessageGenerated(WebCrawlerMessages.Error_Timeout, null);
			// The failure counts against the current task, then the next link is picked.
			this._currItem.ReportFailure();
			this._newQuery();
		}

		protected override void QueryResultProcess()
		{
			var browser = this.Browser;
			while (this._savingStatus == 1) ;
			this._savingStatus = 0;
			// In test mode the timer stops and NextTest takes over, beginning at step 0
			// (validate).
			if (this._testMode)
			{
				this._queryTimer.Stop();
				if (this.MessageGenerated != null)
					this.MessageGenerated(WebCrawlerMessages.Debug_PageReady, null);
				this._stepIdx = 0;
				return;
			}
			this._nextScript = null;
			if (!_currItem.Validate(browser))
			{
				if (this.MessageGenerated != null)
					this.MessageGenerated(WebCrawlerMessages.Error_PageValidationFailed, null);
				QueryFailureProcess();
				return;
			}
			while (!this._currItem.IsReady) ;
			this._nextScript = _currItem.NextCommand(browser);
			// A null script means the page is done: success is reported and another link is
			// picked. Otherwise the script runs on the same page and this handler runs again on
			// its result.
			if (this._nextScript == null)
			{
				this._currItem.ReportSuccess(null);
				this._thisLinkCount++;
				this._allLinkCount++;
				double interval;
				interval = (DateTime.Now - this._recTime).TotalMinutes;
				// Speed is links per minute, refreshed only after more than 1.5 minutes. For
				// example, 30 links over 2 minutes gives 15.
				if (interval > 1.5)
				{
					this._speed = this._thisLinkCount / interval;
					this._thisLinkCount = 0;
					this._recTime = DateTime.Now;
				}
				// Average since Start. For example, 120 links over 8 minutes gives 15.
				this._averageSpeed = this._allLinkCount / (DateTime.Now - this._startUpTime).TotalMinutes;
				this._newQuery();
				return;
			}
			BeginQuery(this._nextScript);
		}

		public override void BeginQuery(string query)
		{
			try { base.BeginQuery(query); }
			catch
			{
				if (this.MessageGenerated != null)
					this.MessageGenerated(WebCrawlerMessages.Error_QueryFailed, null);
			}
		}

		/// <summary>
		/// Step index: -1 means not stepping, 0 validate, 1 terminate, 3 find a script, 4 run it.
		/// Step 2 does nothing.
		/// </summary>
		private int _stepIdx = -1;
		public void NextTest()
		{
			if (!this.TestMode)
				throw new InvalidOperationException();
			switch (this._stepIdx)
			{
				case 0://Validate
					if (!this._currItem.Validate(this.Browser))
					{
						if (this.MessageGenerated != null)
							this.MessageGenerated(WebCrawlerMessages.Error_PageValidationFailed, null);
						QueryFailureProcess();
						// After a validation failure, the next step terminates.
						this._stepIdx = 1;
					}
					else
					{
						if (this.MessageGenerated != null)
							this.MessageGenerated(WebCrawlerMessages.Debug_PageValidationSucceeded, null);
						this._stepIdx = 3;
					}
					break;
				case 1://Termniate
					this._stepIdx = -1;
					_newQuery();
					break;
				case 2://Execute
					break;
				case 3://Find step
					while (!this._currItem.IsReady) ;
					this._nextScript = _currItem.NextCommand(this.Browser);
					if (this._nextScript == null)
					{
						if (this.MessageGenerated != null)
							this.MessageGenerated(WebCrawlerMessages.Debug_NoMoreScript, null);
						this._stepIdx=1;
					}
					else
					{
						if (this.MessageGenerated != null)
							this.MessageGenerated(WebCrawlerMessages.Debug_ScriptFound, this._nextScript);
						this._stepIdx = 4;
					}
					break;
				case 4:
					this._stepIdx=3;
					// After a script runs, the next step looks for another script.
					BeginQuery(this._nextScript);
					if (this.MessageGenerated != null)
						this.MessageGenerated(WebCrawlerMessages.Debug_ScriptExecuted, this._nextScript);
					break;
			}
		}
		private double _speed, _averageSpeed;
		/// <summary>
		/// Gets the speed of in the last 90 seconds (reported in last minute).
		/// </summary>
		public double LiveSpeed
		{
			get { return this._speed; }
		}
		/// <summary>
		/// Gets the average speed.
		/// </summary>
		public double AverageSpeed
		{
			get { return this._averageSpeed; }
		}

		private bool _testMode = false;
		public bool TestMode
		{
			get { return this._testMode; }
			set
			{
				// TestMode can only change while no step sequence is under way.
				if (this._stepIdx == -1)
					this._testMode = value;
				else
					throw new InvalidOperationException();
			}
		}

		private int _allLinkCount, _thisLinkCount;
		private DateTime _recTime, _startUpTime;
		private string _nextScript;
		private System.Timers.Timer _queryTimer = new System.Timers.Timer(10000);
		private void _newQuery()
		{
			this._queryTimer.Stop();
			// Pausing saves and stops picking links, and the save callback then moves the status
			// to Paused. While Paused, nothing is queried.
			if (_status == WebCrawlerMessages.Status_Pausing)
			{
				this.Save();
				return;
			}
			else if (this._status == WebCrawlerMessages.Status_Paused)
				return;
			IEnumerable<WebCrawlerTask> tasksWithUnprocess;
			tasksWithUnprocess = this._tasks.Where(n => n.UnprocessedLinkCount > 0);
			if (tasksWithUnprocess.Count() == 0)
			{
				this._status = WebCrawlerMessages.Status_Completed;
				if (this.MessageGenerated != null)
					this.MessageGenerated(WebCrawlerMessages.Status_Completed, null);
				this.Save();
				return;
			}
			// If tasks still have links but none is ready, it waits one timer interval (10
			// seconds) and saves in the meantime.
			var readyTasks = tasksWithUnprocess.Where(n => n.IsReady);
			var count = readyTasks.Count();
			if (count == 0)
			{
				if (this.MessageGenerated != null)
					this.MessageGenerated(WebCrawlerMessages.TasksNotReady,
						this._queryTimer.Interval);
				this._queryTimer.Start();
				this.Save();
				return;
			}
			// A ready task is picked at random, so ready tasks share the crawl.
			var i = RandomEx.GetRandom().Next(0, count);
			this._currItem = readyTasks.ElementAt(i);
			CrawlerData data = this._currItem.NextQuery();
			if (data == null)
			{
				this._queryTimer.Start();
				return;
			}
			if (data._dataType == CrawlerDataTypes.File)
			{
				if (this.MessageGenerated != null)
					this.MessageGenerated(WebCrawlerMessages.NewFileQuery, data.Url);
				DownloadEx.BeginDownload(new DownloadInfo(data.Url.StartsWith("http://") || data.Url.StartsWith("https://") ? data.Url : "http://" + data.Url,
						null, new MemoryStream(), 1024, 100000, null), info =>
					{
						if (info.Status == DownloadState.Completed)
						{
							var stream = info.Stream as MemoryStream;
							this._currItem.ReportSuccess(stream.ToArray());
						}
						else
						{
							if (this.MessageGenerated != null)
							{
								if (info.Status == DownloadState.TimeoutOrStopped)
									this.MessageGenerated(WebCrawlerMessages.Error_Timeout, null);
								else
									this.MessageGenerated(WebCrawlerMessages.Error_DownloadFailed, null);
							}
							this._currItem.ReportFailure();
						}
						// After a download, the next link is picked on the next timer tick, not at
						// once.
						_queryTimer.Start();
					}, null);
			}
			else
			{
				if (!StringEx.IsNullOrEmptyOrBlank(data.Url))
				{
					if (this.MessageGenerated != null)
						this.MessageGenerated(WebCrawlerMessages.NewPageQuery, data.Url);
					// Browser settings come from the chosen task before every page query.
					this.TimeOut = this._currItem.Timeout;
					this.TimeOutAsFailure = this._currItem.TimeoutAsFailure;
					this.Scrolling = this._currItem.Scrolling;
					this.ScrollTrips = this._currItem.ScrollTrips;
					this.ScrollSteps = this._currItem.ScrollSteps;
					this.PageScrollWait = this._currItem.PageScrollWait;
					BeginQuery(data.Url);
				}
				else
					this._queryTimer.Start();
			}
		}
		public void Start()
		{
			// Only runs from Paused and resets counters; otherwise it is ignored.
			if (this._status == WebCrawlerMessages.Status_Paused)
			{
				foreach (var item in this.SeedPages)
				{
					// Each seed entry is split on ':' into a task name and a seed. Entries whose
					// task doesn't exist are skipped.
					var pair = StringEx.BiSplit(item, ':');
					var task = this[pair.Value1];
					if (task != null)
						task.AddSeed(pair.Value2);
				}
				this._status = WebCrawlerMessages.Status_InProgress;
			}
			else
				return;
			this._startUpTime = this._recTime = DateTime.Now;
			this._allLinkCount=0;
			this._thisLinkCount=0;
			// -1 marks a speed not yet measured.
			this._speed = -1;
			this._averageSpeed = -1;
			this._newQuery();
		}

		public void Pause()
		{
			// With no query running (paused or completed) nothing would finish the pause, so it
			// is paused at once.
			this._status = this._status == WebCrawlerMessages.Status_InProgress || this._status == WebCrawlerMessages.Status_Pausing ? WebCrawlerMessages.Status_Pausing : WebCrawlerMessages.Status_Paused;
			if (this.MessageGenerated != null)
				this.MessageGenerated(this._status, null);
		}

		/// <summary>
		/// Gets whether the data has been saved.
		/// </summary>
		public bool Updated
		{
			get { return this._savingStatus == 2; }
		}
		/// <summary>
		/// Saves the caculated links.
		/// </summary>
		public void Save()
		{
			if (this._savingStatus != 1)
			{
				if (this.MessageGenerated != null)
					this.MessageGenerated(WebCrawlerMessages.DataSaving, DateTime.Now);
				this._savingStatus = 1;

				Action a = () =>
					{
						foreach (var item in this._tasks)
						{
							// If one task fails to save, the failure is reported and the remaining
							// tasks are still saved.
							try
							{
								item.SaveLinks();
								item.SaveInfo(false);
							}
							catch
							{
								if (this.MessageGenerated != null)
									this.MessageGenerated(WebCrawlerMessages.Error_SaveFailed, item.Name);
							}
						}
					};
				// The save runs off the calling thread. Its callback sets status 2 and completes a
				// pending pause.
				a.BeginInvoke(ar =>
					{
						this._savingStatus = 2;
						if (this.MessageGenerated != null)
							this.MessageGenerated(WebCrawlerMessages.DataSaved, DateTime.Now);
						if (this._status == WebCrawlerMessages.Status_Pausing)
						{
							this._status = WebCrawlerMessages.Status_Paused;
							if (this.MessageGenerated != null)
								this.MessageGenerated(WebCrawlerMessages.Status_Paused, null);
						}
					}, null);
			}
		}
		public BrowserBasedWebCrawler(WebBrowser browser)
			: base(browser, 2000, 60000, 5)
		{
			AutoRetry = false;
			AutoContinue = false;
			// Timer ticks pick the next link, and base messages are forwarded as QueryDetails.
			this._queryTimer.Elapsed += (o, e) =>
				{
					this._newQuery();
				};
			_msgBuilder = new StringBuilder();
			base.MessageGenerated += (msg, argu) =>
				{
					if (this.MessageGenerated != null)
						this.MessageGenerated(WebCrawlerMessages.QueryDetails,
							new object[] { msg, argu });
				};
		}
	}
}
