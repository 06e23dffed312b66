// Stand-in for Google Play's expansion-file (OBB) downloader plugin; the host points ExpansionFolder at a folder.
using System;
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
    // null = no external storage.
    public static string ExpansionFolder;

    public static bool RunningOnAndroid()
    {
        return Application.platform == RuntimePlatform.Android;
    }

    public static string GetExpansionFilePath()
    {
        return ExpansionFolder;
    }

    public static string GetMainOBBPath(string expansionFilePath)
    {
        return FindObb(expansionFilePath, "main.");
    }

    public static string GetPatchOBBPath(string expansionFilePath)
    {
        return FindObb(expansionFilePath, "patch.");
    }

    /// <summary>
    /// Only logs here; the plugin starts the download on the device.
    /// </summary>
    public static void FetchOBB()
    {
        Debug.Log("[obb] download of the expansion files asked for");
    }

    static string FindObb(string folder, string prefix)
    {
        if (!Directory.Exists(folder))
            return null;
        var files = Directory.GetFiles(folder, prefix + "*.obb");
        Array.Sort(files, StringComparer.Ordinal);
        return files.Length > 0 ? files[0] : null;
    }
}
