/*
 * Classifies a location string as a web URL or a local file and decides how it should be loaded:
 * as raw data, an asset bundle or a resource. FileCheck returns the resolved path and reports both
 * classifications through its ref parameters, and relative local names fall back to the shared
 * search path when they are not found from the working directory.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class ZUtil : MonoBehaviour
{
    /// <summary>
    /// Prefix joined with "/" to relative local names that are not found from the current
    /// directory.
    /// </summary>
    public static string datasearchpath = "";

    public static string FileCheck(string filename, ref string filetype, ref string datatype)
    {
        string filenamewithPath = "";
        filetype = "";
        datatype = "";
        // Only lowercase scheme prefixes match, because the regex is case-sensitive by default.
        if ((Regex.IsMatch(filename, "^http://")) || (Regex.IsMatch(filename, "^https://")))
        {
            filetype = "URL";
            filenamewithPath = filename;
        }
        else if (Regex.IsMatch(filename, "^[A-Z]:"))
        {
            // A leading capital drive letter marks an absolute path, and backslashes become
            // forward slashes, e.g. "C:\d\a.csv" becomes "C:/d/a.csv".
            filetype = "LocalfileA";
            filenamewithPath = Regex.Replace(filename, "\\\\", "/");
        }
        else
        {
            filetype = "LocalfileR";
            filenamewithPath = Regex.Replace(filename, "\\\\", "/");
        }
        if (filetype == "URL")
        {
            // A URL with an extension is raw data, while one without, e.g. ".../bundle", is an
            // asset bundle.
            if (!string.IsNullOrEmpty(Path.GetExtension(filename)))
            {
                datatype = "Rawdata";
            }
            else
            {
                datatype = "Assetbundle";
            }
        }
        else if (filetype == "LocalfileA")
        {
            filetype = "Localfile";
            if (!string.IsNullOrEmpty(Path.GetExtension(filename)))
            {
                datatype = "Rawdata";
            }
            else
            {
                datatype = "Assetbundle";
            }
        }
        else if (filetype == "LocalfileR")
        {
            filetype = "Localfile";
            if (!string.IsNullOrEmpty(Path.GetExtension(filename)))
            {
                datatype = "Rawdata";
                // The working directory is tried first, and if the file is missing the search-path
                // prefix is used without checking that it exists.
                string fp = Path.GetFullPath(filenamewithPath);
                if (!File.Exists(fp))
                {
                    filenamewithPath = datasearchpath + "/" + filenamewithPath;
                }
                else
                {
                    filenamewithPath = fp;
                }
            }
            else
            {
                string fp = Path.GetFullPath(filenamewithPath);
                if (!File.Exists(fp))
                {
                    filenamewithPath = datasearchpath + "/" + filenamewithPath;

                    // A name without an extension is an asset bundle only if a file exists at one
                    // of the two locations.
                    if (File.Exists(filenamewithPath))
                    {
                        datatype = "Assetbundle";
                    }
                }
                else
                {
                    filenamewithPath = fp;
                    datatype = "Assetbundle";
                }

                // Otherwise the original name is returned as given and marked "Resource", e.g.
                // "Prefabs\Cube" keeps its backslash.
                if (datatype != "Assetbundle")
                {
                    filenamewithPath = filename;
                    datatype = "Resource";
                }
            }
        }

        return filenamewithPath;
    }
}
