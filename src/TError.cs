/*
 * Builds error text in static state for later display. SetTVMLData and SetPlayRow record the
 * script lines and the current row. When a row is set, each GameObject overload of Log starts a
 * fresh message headed by that line; otherwise it appends. Each adds the object name, the text and
 * a ja-JP general-format timestamp. Log(string) writes only to the Unity console.
 */
using UnityEngine;
using System;


public class TError{
	private static string[] tvmlArray;
	/// <summary>
	/// -1 means no current row; a row set through SetPlayRow must be an index within the array
	/// given to SetTVMLData.
	/// </summary>
	private static int row = -1;
	private static string outputmessage="";

	public static string GetError()
	{
		return outputmessage;
	}
	public static void ResetError()
	{
		outputmessage="";
	}
	public static void Log(GameObject obj,string message,System.Exception e)
	{
		if(tvmlArray!=null&&row!=-1)
		{
			outputmessage=string.Format("Error!!\r\ntvml: {0}\r\n row : {1}\r\n" , tvmlArray[row] , row);
		}

		outputmessage+=string.Format("Object: {0}\r\nException Message : \r\n{1}" , obj.name , e.Message);
		outputmessage+="[" + DateTime.Now.ToString("G", new System.Globalization.CultureInfo("ja-JP")) + "] " + message + "\r\n";
	}
	public static void Log(GameObject obj,string message)
	{
		if(tvmlArray!=null&&row!=-1)
		{
			outputmessage=string.Format("Error!!\r\ntvml: {0}\r\n row : {1}\r\n" , tvmlArray[row] , row );
		}
		outputmessage+=string.Format("Object: {0}\r\nException Message : \r\n{1}\r\n" , obj.name , message);
		outputmessage+="[" + DateTime.Now.ToString("G", new System.Globalization.CultureInfo("ja-JP")) + "] " + message + "\r\n";
	}
	public static void Log(string message)
	{
		Debug.Log(string.Format("Exception Message : \r\n{0}" , message ));
		if(tvmlArray!=null&&row!=-1)
		{
			Debug.Log(string.Format("Error!!\r\ntvml: {0}\r\n row : {1}" , tvmlArray[row] , row ) );
		}
	}
	public static void SetTVMLData(string[] _tvmlArray)
	{
		tvmlArray=_tvmlArray;
	}
	public static void SetPlayRow(int _row)
	{
		row=_row;
	}
}
