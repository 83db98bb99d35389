/*
 * Stands in for the publisher SDK's plugin objects reached through PluginManager: the ads plugin
 * (never shows an ad), the analytics plugin (keeps the user properties it is given), the share
 * plugin (writes saved images into a folder) and the internal SDK (counts rating requests).
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class AdsPlugin
{
    /// <summary>Ad types asked for, in order.</summary>
    public readonly List<int> requestedAdTypes = new List<int>();

    /// <summary>No ad is ever shown: records the request and returns false.</summary>
    public bool ShowAd(int adType)
    {
        requestedAdTypes.Add(adType);
        return false;
    }
}

public class AnalyticsPlugin
{
    /// <summary>The latest value given for each property.</summary>
    public readonly Dictionary<string, string> userProperties = new Dictionary<string, string>();

    public void SetUserProperty(string name, string value)
    {
        if (name != null)
        {
            userProperties[name] = value;
        }
    }
}

public class SharePlugin
{
    /// <summary>Folder the albums are made in.</summary>
    public string saveRoot = Path.Combine(Application.persistentDataPath, "SavedImages");
    public string lastSavedPath;

    /// <summary>Writes the first length bytes of png to saveRoot/album/timestamp.png.</summary>
    public void SaveImage(string album, byte[] png, int length)
    {
        if (png == null)
        {
            return;
        }
        int count = Math.Max(0, Math.Min(length, png.Length));
        string folder = Path.Combine(saveRoot, string.IsNullOrEmpty(album) ? "Album" : album);
        Directory.CreateDirectory(folder);
        string stamp = DateTime.Now.ToString("yyyyMMdd_HHmmss_fff");
        string path = Path.Combine(folder, stamp + ".png");
        for (int i = 1; File.Exists(path); i++)
        {
            path = Path.Combine(folder, stamp + "_" + i + ".png");
        }
        using (FileStream fs = new FileStream(path, FileMode.CreateNew, FileAccess.Write))
        {
            fs.Write(png, 0, count);
        }
        lastSavedPath = path;
    }
}

public class InternalSDK
{
    public int rateUsCount;

    /// <summary>Records that the store rating page was asked for.</summary>
    public void rateUs()
    {
        rateUsCount++;
    }
}
