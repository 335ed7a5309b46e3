namespace Norrano.EasyTune.GraphicsCard.Preference
{
    /// <summary>
    /// Explicit values form three groups: 0 to 3 for vTuner, 4 to 5 for HW Monitor and 6 for
    /// Overclocking, which gpuinit reads. Each entry keeps its own number.
    /// </summary>
    public enum MainPreferenceFeature : int
    {
        #region vTuner

        // EasyTune Auto Start
        vTunerAutoStart = 0,

        // EasyTune Minimiz
        vTunerMinimize = 1,

        // Sync All
        vTunerSyncAll = 2,

        // Temperature Unit
        vTunerTemperatureUnit = 3,

        #endregion vTuner

        #region HW Monitor

        // HW Monitor Auto Start
        hwMonitorAutoStart = 4,

        // HW Monitor Minimiz
        hwMonitorMinimize = 5,

        #endregion HW Monitor

        #region Overclocking

        // Start vTuner at start-up (gpuinit)
        Overclocking = 6

        #endregion Overclocking
    }
}
