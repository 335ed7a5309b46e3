// Stand-in for vTuner.exe, the tuning application that gpuinit starts; it is not part of this
// project. It only shows that it was started, and from which folder.
using System;
using System.IO;
using System.Reflection;

namespace vTuner
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("vTuner started in {0}", Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
        }
    }
}
