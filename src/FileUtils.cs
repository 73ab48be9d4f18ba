/*
 * Static helpers that read text from a full path, from a Resources asset, or from the persistent
 * data folder, and write text to that folder. Reading from persistent data builds the path and
 * passes it to ReadTextFile, so it gets the same error handling.
 */
using System;
using System.IO;
using UnityEngine;
using System.IO.Compression;
using System.Security.Cryptography;

public class FileUtils :MonoBehaviour
{
	public FileUtils ()
	{
	}

	public static string ReadTextFile(string FileName)
	{
		try
		{
			StreamReader inp_stm = new StreamReader(FileName);
			string txt = inp_stm.ReadToEnd();
			inp_stm.Close();
			return txt;
		}
		catch (Exception e)
		{
			Debug.LogError("error reading file: " + FileName);
			Debug.LogError(e.Message);
			// A file that fails to open or read is logged with its path and message, and an empty
			// string is returned. Callers cannot tell a failed read from an empty file.
			return string.Empty;
		}
	}

    public static string ReadTextAsset(string FileName)
    {
        TextAsset file = Resources.Load<TextAsset>(FileName);
        return file.text;
    }

    public static string ReadWritableTextFile(string FileName)
    {
        string path = Application.persistentDataPath + "/" + FileName;
        return ReadTextFile(path);
    }

    public static void WriteTextFile(string FileName, string text)
    {
        string path = Application.persistentDataPath + "/" + FileName;
        StreamWriter writestream = new StreamWriter(path);
        writestream.Write(text);
        writestream.Close();
    }

	public static bool DeleteFile(string FileName) 
	{
		try
		{
			// File.Delete raises nothing when the file is absent, so that case still returns true.
			// Only IOException is caught; other exceptions reach the caller.
			File.Delete (FileName);
			return true;
		}
		catch (IOException e)
		{
			Debug.LogError(e.Message);
			return false;
		}
	}

}
