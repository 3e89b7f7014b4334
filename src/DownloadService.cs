/*
 * Fetches a URL through the Service base class and writes the received bytes to a file. It then
 * raises Downloaded with that file's path.
 */
using UnityEngine;
using System.IO;

public class DownloadService : FLU.Service
{
    public delegate void DownloadedHandler(string path);
    public event DownloadedHandler Downloaded;

    string path;

    public void download(string url, string p)
    {
        path = p;

        // With no path given, the name after the URL's last '/' is placed under
        // persistentDataPath, so a URL ending in /x/a.zip is saved as persistentDataPath +
        // "/a.zip".
        if (path == null)
        {
            path = Application.persistentDataPath + "/" + url.Substring(url.LastIndexOf("/") + 1);
        }

        Debug.Log("Downloading " + url + " into " + path);

        Execute(url);
    }

    #region FLU.Service

    protected override void OnData(byte[] data)
    {
        // Raising the base Data event comes first, before the file exists on disk.
        base.OnData(data);

        try
        {
            FileStream stream = new FileStream(path, FileMode.Create);
            stream.Write(data, 0, data.Length);
            stream.Close();
        }
        catch(System.Exception e)
        {
            Debug.Log("Failed to download: " + e.ToString());
        }

        // This runs after the catch as well, so Downloaded is raised whether or not the write
        // succeeded.
        if (Downloaded != null)
        {
            Downloaded(path);
        }
    }

    /// <summary>
    /// Failures go only to the base Failed event; Downloaded is not raised.
    /// </summary>
    protected override void OnFailed(string error)
    {
        base.OnFailed(error);
    }

    #endregion
}
