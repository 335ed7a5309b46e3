/*
 * Registers, queries, enables or disables, and removes Windows scheduled tasks by path through the
 * Microsoft.Win32.TaskScheduler wrapper. Each public method opens its own short-lived TaskService
 * in a using block, so no connection or task state is shared between calls and they can be called
 * in any order. Every method first rejects a null, empty or whitespace path and returns false or
 * does nothing rather than throwing. Enable and IsEnabled call IsExist before looking the task up
 * again, so they open two services per call.
 */
using System;
using Microsoft.Win32.TaskScheduler;

namespace Norrano.TaskScheduler
{
    /// <summary>
    /// Holds no fields, so one instance can serve any number of tasks.
    /// </summary>
    public class TaskSchedulerManagement
    {
        /// <summary>
        /// start to create task.
        /// </summary>
        /// <param name="taskPath">the task path.</param>
        /// <param name="taskDescription">the description of the task.</param>
        /// <param name="bRunAtStartup">if ture, trigger the boot boot; if fase, trigger the logon.</param>
        /// <param name="delayTask">delay time of the task.</param>
        /// <param name="startProgram">the program of the task start.</param>
        /// <param name="startProgramArgument">the arguments of the program task start.</param>
        /// <returns>if ture, success; if fase, failure.</returns>
        public bool CreateBasicTask(string taskPath,
                                    string taskDescription,
                                    bool bRunAtStartup,
                                    TimeSpan delayTask,
                                    string startProgram,
                                    string startProgramArgument)
        {
            bool bsuccess = false;
            TaskService tsservice = null;
            TaskDefinition td = null;
            // The zero span marks "no delay". A delayTask equal to it adds a trigger without a
            // Delay, and any other value takes the delayed branch below.
            TimeSpan defaultTimeSpan = TimeSpan.FromSeconds(0);

            if (string.IsNullOrEmpty(taskPath) || string.IsNullOrWhiteSpace(taskPath))
            {
                return bsuccess;
            }

            if (string.IsNullOrEmpty(startProgram) || string.IsNullOrWhiteSpace(startProgram))
            {
                return bsuccess;
            }

            using (tsservice = new TaskService())
            {
                //检查是否已存在~~
                if (null != tsservice.GetTask(taskPath))
                {
                    // An already registered task counts as success and is left untouched. A repeat
                    // call with another description, trigger or program changes nothing, so Delete
                    // must run first to replace it.
                    bsuccess = true;
                    return bsuccess;
                }

                // The definition is built only in memory. The scheduler is not changed until
                // RegisterTaskDefinition below.
                td = tsservice.NewTask();

                //设置Desc~~
                if (!string.IsNullOrEmpty(taskDescription) && !string.IsNullOrWhiteSpace(taskDescription))
                {
                    td.RegistrationInfo.Description = taskDescription;
                }
            
                //设置获得管理员权限~~
                td.Principal.RunLevel = TaskRunLevel.Highest;

                //如果开机过了再开机可以启动。如start-boot-startup,boot是create的task，当机器关机后且启动后，由于boot trigger过了，不会再被启动；这样设置是可以的
                td.Settings.StartWhenAvailable = true;

                //触发~~
                if (bRunAtStartup)
                {
                    // A delayTask of TimeSpan.Zero compares equal and adds a plain BootTrigger. A
                    // delayTask of TimeSpan.FromSeconds(45) takes the else branch and gives a boot
                    // trigger delayed by 45 seconds.
                    if (defaultTimeSpan.CompareTo(delayTask) == 0)
                    {
                        td.Triggers.Add(new BootTrigger() ); //如传入的是0，则立即生效
                    }
                    else
                    {
                        td.Triggers.Add(new BootTrigger
                        {
                            Delay = delayTask
                        });
                    }
                }
                else
                {
                    //loginui一出来service manager就启动的太快了  所以设置时间
                    if (defaultTimeSpan.CompareTo(delayTask) == 0)
                    {
                        td.Triggers.Add(new LogonTrigger());
                    }
                    else
                    {
                        td.Triggers.Add(new LogonTrigger
                        {
                            Delay = TimeSpan.FromSeconds(30)
                        });
                    }
                }

                // A whitespace-only argument string is treated as no argument, so the action gets
                // null. The working directory passed is always null.
                if (!string.IsNullOrEmpty(startProgramArgument) && !string.IsNullOrWhiteSpace(startProgramArgument))
                {
                    td.Actions.Add(new ExecAction(startProgram, startProgramArgument, null));
                }
                else
                {
                    td.Actions.Add(new ExecAction(startProgram, null, null));
                }
            

                //根目录新建任务~~
                tsservice.RootFolder.RegisterTaskDefinition(taskPath, td);

                // The result comes from reading the task back instead of trusting the registration
                // call. It reports what the scheduler holds under taskPath after registering.
                bsuccess = (null != tsservice.GetTask(taskPath));
            }

            return bsuccess;
        }

        /// <summary>
        /// enable or disable the task.
        /// </summary>
        /// <param name="taskPath">the task path.</param>
        /// <param name="bEnable">enable or disable</param>
        /// <returns>if ture, success; if fase, failure.</returns>
        public bool Enable(string taskPath, bool bEnable)
        {
            bool bSuccess = false;
            Task task = null;
            if (string.IsNullOrEmpty(taskPath) || string.IsNullOrWhiteSpace(taskPath))
            {
                return bSuccess;
            }

            // IsExist opens a separate service. The null check on the fresh lookup below still
            // covers a task that is deleted between the two calls.
            if (!IsExist(taskPath))
            {
                return bSuccess;
            }

            using (TaskService tsservice = new TaskService())
            using (task = tsservice.GetTask(taskPath))
            {
                if (null == task)
                {
                    return bSuccess;
                }

                // True means only that the task was found. When it already has the requested
                // state, nothing is written and true is still returned.
                bSuccess = true;
                if (task.Enabled != bEnable)
                {
                    task.Enabled = bEnable;
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// return the task is enabled or not.
        /// </summary>
        /// <param name="taskPath">the task path.</param>
        /// <returns>if ture, enabled; if fase, disabled.</returns>
        public bool IsEnabled(string taskPath)
        {
            bool bEnabled = false;
            Task task = null;

            if (string.IsNullOrEmpty(taskPath) || string.IsNullOrWhiteSpace(taskPath))
            {
                return bEnabled;
            }

            // A missing task returns false, the same result as a disabled one. Callers that must
            // tell the two apart have to call IsExist themselves.
            if (!IsExist(taskPath))
            {
                return bEnabled;
            }

            using (TaskService tsservice = new TaskService())
            using (task = tsservice.GetTask(taskPath))
            {
                if (null == task)
                {
                    return bEnabled;
                }

                // The value is read while the task object is still inside its using block, before
                // it is disposed.
                bEnabled = task.Enabled;
            }
            return bEnabled;
        }

        /// <summary>
        /// delete task.
        /// </summary>
        /// <param name="taskPath">the task path.</param>
        public void Delete(string taskPath)
        {
            if (string.IsNullOrEmpty(taskPath) || string.IsNullOrWhiteSpace(taskPath))
            {
                return;
            }

            using (TaskService ts = new TaskService())
            {
                // An absent task returns silently, so the void result gives callers no way to tell
                // a deletion from a no-op.
                if (null == ts.GetTask(taskPath))
                {
                    return;
                }
            
                // This line is reached only when the lookup above found the task. The true flag is
                // the wrapper's switch for raising an error on a missing task.
                ts.RootFolder.DeleteTask(taskPath, true);
            }
        }

        /// <summary>
        /// check the task is exited or not.
        /// </summary>
        /// <param name="taskPath">the task path.</param>
        /// <returns>if ture, success; if fase, failure.</returns>
        public bool IsExist(string taskPath)
        {
            bool bExist = false;

            if (string.IsNullOrEmpty(taskPath) || string.IsNullOrWhiteSpace(taskPath))
            {
                return bExist;
            }

            // The task from GetTask is disposed by the using statement. When it is null, the using
            // skips disposal, so no separate null guard is needed before the comparison.
            using (TaskService tsservice = new TaskService())
            using (Task task = tsservice.GetTask(taskPath))
            {
                bExist = (null != task);
            }
            return bExist;
        }
    }
}
