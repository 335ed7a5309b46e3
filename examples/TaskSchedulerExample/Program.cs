// Creates a scheduled task through Norrano.TaskScheduler, then queries, disables, enables and deletes it.
using System;
using Norrano.TaskScheduler;

namespace TaskSchedulerExample
{
    /// <summary>
    /// Takes one task through create, check, disable, enable and delete, printing the result of
    /// each step.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            const string taskPath = "NorranoExampleTask";
            TaskSchedulerManagement management = new TaskSchedulerManagement();

            // The result is printed, not checked, so the later steps run even if creation returned
            // false.
            bool bCreated = management.CreateBasicTask(taskPath, "Example task", false, TimeSpan.Zero,
                                                       @"C:\Program Files\Example\example.exe", "/silent");
            Console.WriteLine("CreateBasicTask: {0}", bCreated);
            Console.WriteLine("IsExist: {0}", management.IsExist(taskPath));
            Console.WriteLine("IsEnabled: {0}", management.IsEnabled(taskPath));

            // C# evaluates arguments left to right, so IsEnabled reads the state after Enable has
            // run.
            Console.WriteLine("Enable(false): {0}, IsEnabled: {1}", management.Enable(taskPath, false), management.IsEnabled(taskPath));
            Console.WriteLine("Enable(true): {0}, IsEnabled: {1}", management.Enable(taskPath, true), management.IsEnabled(taskPath));

            management.Delete(taskPath);
            // Printed after Delete, so it shows whether the task is gone.
            Console.WriteLine("Delete, IsExist: {0}", management.IsExist(taskPath));
        }
    }
}
