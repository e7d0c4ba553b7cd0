// Stand-in for the gallery image picker plug-in: the host sets the path the person picks; Launch calls
// back with it, and with nothing picked it does not call back. Not the plug-in.
using System;
using System.IO;
using UnityEngine;

public static class Images
{
    /// <summary>Set by the host: the file the person picks, or null for none.</summary>
    public static string PickedPath;

    public static void Launch(int size, Action<string> callback)
    {
        if (PickedPath != null) callback(PickedPath);
    }

    /// <summary>The file decoded into a texture, null when it can't be read or decoded.</summary>
    public static Texture2D LoadImage(string path)
    {
        try
        {
            var texture = new Texture2D(1, 1);
            return texture.LoadImage(File.ReadAllBytes(path)) ? texture : null;
        }
        catch (IOException)
        {
            return null;
        }
    }
}
