// Stand-in for the maker's global FileRoutines (path helpers, "Open with" through xdg-open).
using System;
using System.Diagnostics;
using System.IO;

public static class FileRoutines
{
    /// <summary>
    /// The folder of path, ending with a directory separator ("/tmp/" for "/tmp/" itself).
    /// </summary>
    public static string GetFilePath(string path)
    {
        string directory = Path.GetDirectoryName(path);
        if (directory == null)
            return path;
        return directory.EndsWith(Path.DirectorySeparatorChar.ToString()) ? directory : directory + Path.DirectorySeparatorChar;
    }

    public static bool IsValidFileName(string fileName)
    {
        string normalized = null;
        return IsValidFileName(fileName, ref normalized);
    }

    /// <summary>
    /// True when fileName is a usable file path; normalized receives its full path.
    /// </summary>
    public static bool IsValidFileName(string fileName, ref string normalized)
    {
        if (string.IsNullOrWhiteSpace(fileName) || fileName.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            return false;
        string name = Path.GetFileName(fileName);
        if (name.Length == 0 || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            return false;
        try
        {
            normalized = Path.GetFullPath(fileName);
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// The extension of path with its dot; false when it has none.
    /// </summary>
    public static bool GetFileExtension(string path, ref string extension)
    {
        string result = Path.GetExtension(path);
        if (string.IsNullOrEmpty(result))
            return false;
        extension = result;
        return true;
    }

    /// <summary>
    /// Lets the desktop open the file with its associated program.
    /// </summary>
    public static void OpenWithDialog(string file)
    {
        ProcessStartInfo info = new ProcessStartInfo("xdg-open", "\"" + file.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"");
        info.UseShellExecute = false;
        Process.Start(info).Dispose();
    }
}
