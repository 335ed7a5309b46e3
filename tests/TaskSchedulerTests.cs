/*
 * Exercises TaskSchedulerManagement and reads the results back through the Task Scheduler
 * library's TaskService, so the checks see what was actually registered. Every test uses one task
 * name in the root folder, and Dispose deletes that task after each test without failing when none
 * was made. The tests cover the description, run level, start-when-available setting, action,
 * trigger and delay, the refusal of blank names, and enabling, querying and deleting the task.
 */
using System;
using Microsoft.Win32.TaskScheduler;
using Norrano.TaskScheduler;
using Xunit;

namespace Norrano.Tests
{
    /// <summary>
    /// TaskSchedulerManagement over the task-scheduler stand-in; tasks are read back through TaskService.
    /// </summary>
    public class TaskSchedulerTests : IDisposable
    {
        private const string TASK_PATH = "NorranoTestTask";
        private const string PROGRAM = @"C:\Norrano\gpuro.exe";
        private readonly TaskSchedulerManagement m_management = new TaskSchedulerManagement();

        public void Dispose()
        {
            // Passing false lets tests that never created the task, or that already deleted it,
            // finish without an exception.
            new TaskService().RootFolder.DeleteTask(TASK_PATH, false);
        }

        private static TaskDefinition ReadBack()
        {
            // Reads the definition from the scheduler itself rather than from the object under
            // test.
            return new TaskService().GetTask(TASK_PATH).Definition;
        }

        [Fact]
        public void CreateBasicTask_RegistersDescriptionRunLevelSettingsAndAction()
        {
            // A startup task with no delay must register the highest run level,
            // StartWhenAvailable, and one exec action that carries the path and arguments.
            Assert.True(m_management.CreateBasicTask(TASK_PATH, "Runs once", true, TimeSpan.Zero, PROGRAM, "/once"));

            TaskDefinition td = ReadBack();
            Assert.Equal("Runs once", td.RegistrationInfo.Description);
            Assert.Equal(TaskRunLevel.Highest, td.Principal.RunLevel);
            Assert.True(td.Settings.StartWhenAvailable);
            Assert.Equal(1, td.Actions.Count);
            ExecAction action = Assert.IsType<ExecAction>(td.Actions[0]);
            Assert.Equal(PROGRAM, action.Path);
            Assert.Equal("/once", action.Arguments);
        }

        /// <summary>
        /// A startup task gets a boot trigger that keeps the requested delay. A logon trigger turns
        /// a requested 120 seconds into 30 while zero stays zero.
        /// </summary>
        [Theory]
        [InlineData(true, 0, typeof(BootTrigger), 0)]
        [InlineData(true, 120, typeof(BootTrigger), 120)]
        [InlineData(false, 0, typeof(LogonTrigger), 0)]
        [InlineData(false, 120, typeof(LogonTrigger), 30)]
        public void CreateBasicTask_TriggerAndDelay(bool bRunAtStartup, int delaySeconds, Type triggerType, int expectedSeconds)
        {
            Assert.True(m_management.CreateBasicTask(TASK_PATH, "", bRunAtStartup, TimeSpan.FromSeconds(delaySeconds), PROGRAM, ""));

            TaskDefinition td = ReadBack();
            Assert.Equal(1, td.Triggers.Count);
            Assert.IsType(triggerType, td.Triggers[0]);
            // The cast depends on the trigger type, because BootTrigger and LogonTrigger each
            // declare their own Delay.
            TimeSpan delay = bRunAtStartup ? ((BootTrigger)td.Triggers[0]).Delay : ((LogonTrigger)td.Triggers[0]).Delay;
            Assert.Equal(TimeSpan.FromSeconds(expectedSeconds), delay);
        }

        [Fact]
        public void CreateBasicTask_ExistingTask_AnswersTrueWithoutRegisteringAgain()
        {
            Assert.True(m_management.CreateBasicTask(TASK_PATH, "first", true, TimeSpan.Zero, PROGRAM, ""));
            // The second call still returns true, but the first registration stays, as the
            // description read back shows.
            Assert.True(m_management.CreateBasicTask(TASK_PATH, "second", false, TimeSpan.Zero, PROGRAM, ""));

            Assert.Equal("first", ReadBack().RegistrationInfo.Description);
        }

        [Fact]
        public void CreateBasicTask_BlankArguments_GiveActionWithoutArguments()
        {
            // Whitespace-only arguments produce an action whose arguments are null or empty.
            Assert.True(m_management.CreateBasicTask(TASK_PATH, "", true, TimeSpan.Zero, PROGRAM, "   "));

            Assert.True(string.IsNullOrEmpty(((ExecAction)ReadBack().Actions[0]).Arguments));
        }

        [Theory]
        [InlineData("   ", PROGRAM)]
        [InlineData(TASK_PATH, "   ")]
        public void CreateBasicTask_BlankPathOrProgram_AnswersFalse(string taskPath, string program)
        {
            // A whitespace-only task path or program returns false, and nothing is registered
            // under that path.
            Assert.False(m_management.CreateBasicTask(taskPath, "", true, TimeSpan.Zero, program, ""));
            Assert.Null(new TaskService().GetTask(taskPath));
        }

        [Fact]
        public void Enable_SetsTheTaskState()
        {
            // Enabling a task that does not exist returns false.
            Assert.False(m_management.Enable(TASK_PATH, true));
            m_management.CreateBasicTask(TASK_PATH, "", true, TimeSpan.Zero, PROGRAM, "");

            Assert.True(m_management.Enable(TASK_PATH, false));
            Assert.False(new TaskService().GetTask(TASK_PATH).Enabled);
            Assert.True(m_management.Enable(TASK_PATH, true));
            Assert.True(new TaskService().GetTask(TASK_PATH).Enabled);
        }

        [Fact]
        public void IsEnabled_ReadsTheTaskState()
        {
            Assert.False(m_management.IsEnabled(TASK_PATH));
            m_management.CreateBasicTask(TASK_PATH, "", true, TimeSpan.Zero, PROGRAM, "");
            Assert.True(m_management.IsEnabled(TASK_PATH));

            // Disables the task through TaskService directly, so IsEnabled must read the live
            // state.
            new TaskService().GetTask(TASK_PATH).Enabled = false;
            Assert.False(m_management.IsEnabled(TASK_PATH));
        }

        [Fact]
        public void IsExist_AnswersWhetherATaskIsAtThePath()
        {
            Assert.False(m_management.IsExist(TASK_PATH));
            m_management.CreateBasicTask(TASK_PATH, "", true, TimeSpan.Zero, PROGRAM, "");
            Assert.True(m_management.IsExist(TASK_PATH));
        }

        [Fact]
        public void Delete_RemovesTheTask_AndIgnoresAMissingOne()
        {
            m_management.CreateBasicTask(TASK_PATH, "", true, TimeSpan.Zero, PROGRAM, "");

            m_management.Delete(TASK_PATH);
            Assert.Null(new TaskService().GetTask(TASK_PATH));
            // A second delete of a task that is already gone must not throw; the test passes only
            // if no exception escapes.
            m_management.Delete(TASK_PATH);
        }
    }
}
