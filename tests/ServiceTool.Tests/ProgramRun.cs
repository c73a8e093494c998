using System;
using System.IO;
using System.Threading;

namespace ServiceTool.Tests
{
    /// <summary>
    /// Starts ServiceTool.exe through its own Main, each time in a new AppDomain, so that the program
    /// reads and saves its user settings through ServiceTool.exe.config, as a real restart does.
    /// </summary>
    internal static class ProgramRun
    {
        /// <summary>
        /// Starts the program once for each step, beginning with no saved settings; a step is a
        /// lambda that captures nothing and runs in the program's AppDomain.
        /// </summary>
        public static void Starts(params Action<UiHost>[] steps)
        {
            var settings = Path.Combine(Path.GetTempPath(), "ServiceTool.Tests.settings");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", settings);
            if (Directory.Exists(settings))
            {
                Directory.Delete(settings, true);
            }
            foreach (var step in steps)
            {
                // No shadow copy, as in a real start: Mono's is not safe while two threads load one file.
                var setup = AppDomain.CurrentDomain.SetupInformation;
                setup.ShadowCopyFiles = "false";
                var domain = AppDomain.CreateDomain("ServiceTool", null, setup);
                var main = new Thread(() => domain.ExecuteAssembly(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServiceTool.exe")));
                main.SetApartmentState(ApartmentState.STA);
                main.Start();
                domain.SetData("step", step);
                domain.DoCallBack(RunStep);
                main.Join(20000);
                // The domain stays loaded; its log4net would keep ServiceTool.log open for the rest of the run.
                domain.DoCallBack(log4net.LogManager.Shutdown);
            }
        }

        private static void RunStep()
        {
            try
            {
                using (var host = UiHost.OfProgram())
                {
                    ((Action<UiHost>)AppDomain.CurrentDomain.GetData("step"))(host);
                }
            }
            catch (Exception e)
            {
                // xunit's assertion exceptions cannot cross AppDomains.
                throw new Exception(e.ToString());
            }
        }
    }
}
