using UnityEngine;
using System;
using System.IO;
using System.Text.RegularExpressions;

/// <summary>
/// Turns a script file name into a URL, an absolute or search path relative disk path, or a
/// resource path.
/// </summary>
public class TFilePath : MonoBehaviour {
	/// <summary>
	/// Base folder tried for relative disk paths that are not found from the current directory.
	/// </summary>
	public static string datasearchpath = "";
	private TFILE_TYPE JudgePathType(string filename)
	{
		if(JudgeIsURL(filename))
		{
			return TFILE_TYPE.URL;
		}
		else if(Regex.IsMatch (filename, @"^[A-Z]:"))
		{
			return TFILE_TYPE.LOCALFILE;
		}
		// separate extension
		else if (String.IsNullOrEmpty(Path.GetExtension(filename)) == false)
		{
			return TFILE_TYPE.LOCALFILE;
		}
		// default. return resource.
		else
		{
			return TFILE_TYPE.RESOURCE;
		}
	}
	private bool JudgeIsURL(string filename) {
		// <summary>
		// Judge from character string, whether it is path of URI form.
		// </summary>

		// Check head.
		if (Regex.IsMatch (filename, @"^http://") == true
				|| Regex.IsMatch (filename, @"^file:///") == true
				|| Regex.IsMatch (filename, @"^https://") == true)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	public void FILENAME_PATH(ref string filepath , ref TFILE_TYPE filetype)
	{
		filetype = JudgePathType(filepath);
		string path = null;

		switch ( filetype )
		{
			case TFILE_TYPE.URL:
				if ( JudgeIsURL ( filepath ) == true )
				{
					path = filepath;
				}
				break;
			case TFILE_TYPE.LOCALFILE:
				// Replace path separator
				string truepath = Regex.Replace ( filepath , @"\\", "/" );
				// A relative path is kept from the current folder only if the file exists there;
				// otherwise it is joined to datasearchpath.
				if ( !Path.IsPathRooted ( truepath ) )
				{
					// Confirm the filepath ( at current folder ? )
					string fullpath = Path.GetFullPath(truepath);
					if ( !File.Exists(fullpath) )
					{
						// Append base tvmlpath
						truepath = datasearchpath + "/" + truepath ;
					}
					else
					{
						// set back current path
						truepath = fullpath ;
					}
				}
				path = truepath ;
				break;
			case TFILE_TYPE.RESOURCE:
				// in case of RESOURCE, Replace separator (if included)
				string relativepath = Regex.Replace ( filepath , @"\\", "/" );
				path = relativepath;
				break;
			case TFILE_TYPE.ANOTHER:
				// Reserved
				break;
		}
		// The ANOTHER case leaves the path null.
		filepath = path;
	}

	public bool MOVIEFILEPATH_VALID( string filepath )
	{
		bool ret = false ;
		string[] tmpChkString = filepath.Split('.');
		// Takes the text after the last dot; a name without a dot yields the whole name.
		string CurrentExtension = tmpChkString[tmpChkString.Length - 1];

		// 이하의 절차를 남겨 두는 것은 향후 확장(TFILE_TYPE에 mp*이 추가되던가, 더 상세하게 분류된다거나)을 상정해서 입니다.
		string[] ExtensionsList = Enum.GetNames (typeof( MOVIE_FILE_TYPE ));
		foreach ( string chkfmt in ExtensionsList )
		{
			if ( chkfmt.CompareTo( CurrentExtension ) == 0 )
			{
				break;
			}
		}
		ret = true ;

		return ret ;
	}

	public bool IMAGEFILEPATH_VALID( string filepath )
	{
		bool ret = false ;
		string[] tmpChkString = filepath.Split('.');
		string CurrentExtension = tmpChkString[tmpChkString.Length - 1];

		// 이하의 절차를 남겨 두는 것은 향후 확장(TFILE_TYPE에 mp*이 추가되던가, 더 상세하게 분류된다거나)을 상정해서 입니다.
		string[] ExtensionsList = Enum.GetNames (typeof( IMAGE_FILE_TYPE ));
		foreach ( string chkfmt in ExtensionsList )
		{
			if ( chkfmt.CompareTo( CurrentExtension ) == 0 )
			{
				break;
			}
		}
		ret = true ;

		return ret ;
	}

}
