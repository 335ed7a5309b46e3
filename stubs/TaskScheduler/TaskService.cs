// Stand-in for the TaskScheduler NuGet package (namespace Microsoft.Win32.TaskScheduler): TaskService,
// TaskFolder and Task, only the members Norrano.TaskScheduler calls. The package drives the Windows Task
// Scheduler service; under Mono `new TaskService()` throws NotSupportedException. Here the registered
// tasks are kept in memory by path, shared by every TaskService in the process.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Win32.TaskScheduler
{
    /// <summary>
    /// The connection to the scheduler; every instance sees the same tasks.
    /// </summary>
    public class TaskService : IDisposable
    {
        #region Member Method
        /// <summary>
        /// The registered task at the path, or null.
        /// </summary>
        public Task GetTask(string taskPath)
        {
            return RootFolder.GetTask(taskPath);
        }

        /// <summary>
        /// An empty definition, not yet registered.
        /// </summary>
        public TaskDefinition NewTask()
        {
            return new TaskDefinition();
        }

        /// <summary>
        /// The tasks live in the process, so there is no connection to release.
        /// </summary>
        public void Dispose()
        {
        }
        #endregion

        #region Member Properties
        public TaskFolder RootFolder
        {
            get { return new TaskFolder(); }
        }
        #endregion
    }

    /// <summary>
    /// The root folder: registers and deletes tasks by path.
    /// </summary>
    public class TaskFolder
    {
        #region Member Variables
        // Task paths are not case-sensitive, as in the Windows Task Scheduler.
        private static readonly Dictionary<string, Task> m_tasks = new Dictionary<string, Task>(StringComparer.OrdinalIgnoreCase);
        #endregion

        #region Member Method
        /// <summary>
        /// Registers the definition at the path, replacing a task already there. The new task is enabled.
        /// </summary>
        public Task RegisterTaskDefinition(string path, TaskDefinition definition)
        {
            Task task = new Task(definition);
            m_tasks[path] = task;
            return task;
        }

        public void DeleteTask(string name, bool exceptionOnNotExists = true)
        {
            if (!m_tasks.Remove(name) && exceptionOnNotExists)
            {
                throw new FileNotFoundException("The task does not exist.", name);
            }
        }

        internal Task GetTask(string taskPath)
        {
            Task task = null;
            m_tasks.TryGetValue(taskPath, out task);
            return task;
        }
        #endregion
    }

    /// <summary>
    /// A registered task.
    /// </summary>
    public class Task : IDisposable
    {
        #region Member Variables
        private readonly TaskDefinition m_definition;
        private bool m_enabled = true;
        #endregion

        internal Task(TaskDefinition definition)
        {
            m_definition = definition;
        }

        /// <summary>
        /// The task stays registered; this object holds nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        #region Member Properties
        public bool Enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public TaskDefinition Definition
        {
            get { return m_definition; }
        }
        #endregion
    }
}
