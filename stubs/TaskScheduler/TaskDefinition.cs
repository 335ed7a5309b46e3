// Stand-in for the TaskScheduler NuGet package (namespace Microsoft.Win32.TaskScheduler): the task
// definition and its parts, only the members Norrano.TaskScheduler sets, kept so that a registered task
// can be read back.
using System;
using System.Collections.Generic;

namespace Microsoft.Win32.TaskScheduler
{
    public enum TaskRunLevel
    {
        LUA,
        Highest
    }

    /// <summary>
    /// What a task is: description, principal, settings, triggers and actions.
    /// </summary>
    public class TaskDefinition
    {
        #region Member Variables
        private readonly TaskRegistrationInfo m_registrationInfo = new TaskRegistrationInfo();
        private readonly TaskPrincipal m_principal = new TaskPrincipal();
        private readonly TaskSettings m_settings = new TaskSettings();
        private readonly TriggerCollection m_triggers = new TriggerCollection();
        private readonly ActionCollection m_actions = new ActionCollection();
        #endregion

        internal TaskDefinition()
        {
        }

        #region Member Properties
        public TaskRegistrationInfo RegistrationInfo { get { return m_registrationInfo; } }
        public TaskPrincipal Principal { get { return m_principal; } }
        public TaskSettings Settings { get { return m_settings; } }
        public TriggerCollection Triggers { get { return m_triggers; } }
        public ActionCollection Actions { get { return m_actions; } }
        #endregion
    }

    public class TaskRegistrationInfo
    {
        public string Description { get; set; }
    }

    public class TaskPrincipal
    {
        public TaskRunLevel RunLevel { get; set; } = TaskRunLevel.LUA;
    }

    public class TaskSettings
    {
        public bool StartWhenAvailable { get; set; }
    }

    public class TriggerCollection
    {
        #region Member Variables
        private readonly List<Trigger> m_triggers = new List<Trigger>();
        #endregion

        #region Member Method
        public TTrigger Add<TTrigger>(TTrigger unboundTrigger) where TTrigger : Trigger
        {
            m_triggers.Add(unboundTrigger);
            return unboundTrigger;
        }
        #endregion

        #region Member Properties
        public int Count { get { return m_triggers.Count; } }
        public Trigger this[int index] { get { return m_triggers[index]; } }
        #endregion
    }

    public class ActionCollection
    {
        #region Member Variables
        private readonly List<Action> m_actions = new List<Action>();
        #endregion

        #region Member Method
        public TAction Add<TAction>(TAction action) where TAction : Action
        {
            m_actions.Add(action);
            return action;
        }
        #endregion

        #region Member Properties
        public int Count { get { return m_actions.Count; } }
        public Action this[int index] { get { return m_actions[index]; } }
        #endregion
    }

    public abstract class Trigger
    {
    }

    /// <summary>
    /// Starts the task when the system boots, after Delay.
    /// </summary>
    public class BootTrigger : Trigger
    {
        public TimeSpan Delay { get; set; } = TimeSpan.Zero;
    }

    /// <summary>
    /// Starts the task when a user logs on, after Delay.
    /// </summary>
    public class LogonTrigger : Trigger
    {
        public TimeSpan Delay { get; set; } = TimeSpan.Zero;
    }

    public abstract class Action
    {
    }

    /// <summary>
    /// Runs a program with its arguments in a working directory.
    /// </summary>
    public class ExecAction : Action
    {
        public ExecAction(string path, string arguments = null, string workingDirectory = null)
        {
            Path = path;
            Arguments = arguments;
            WorkingDirectory = workingDirectory;
        }

        public string Path { get; set; }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }
    }
}
