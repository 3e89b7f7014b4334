using UnityEngine;

/// <summary>
/// Logs profiler data to a fixed path on Android external storage and shows the heap size on
/// screen.
/// </summary>
public class ProfilerInfo : MonoBehaviour
{
    private void Start()
    {
        // Set the path on the SD card. Note that the directory must exist
        // or the file cannot be created. However, this cannot be checked
        // at run-time before Log has been opened for writing so you must
        // check this manually
        Profiler.logFile = "/sdcard/UnityProfilerLog.log";

        // Enable binary logging, causing all data gathered each frame to
        // be saved to disk
        Profiler.enableBinaryLog = true;

        // Enable the profiler. This will begin gathering data and, as a
        // result, recording it in the log file.
        Profiler.enabled = true;
    }

    private void OnGUI()
    {
        // Show the memory usage of the managed heap
        GUI.Label(new Rect(1, 1, 500, 20), "Profiler Heap Size:" + Profiler.usedHeapSize);
    }
}
