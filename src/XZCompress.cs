/*
 * Compresses a file or folder into an .xz archive by running 7-Zip as a child process. Compress_XZ
 * resets isDone and errorCode, builds the command line and queues Execute on the main-thread
 * dispatcher, so it returns true before the archiver starts. Callers poll isDone, then read
 * errorCode: the process exit code, or -1 if it could not start.
 */
using System;
using System.Diagnostics;
using System.IO;

public class XZCompress
{
	
	public bool isDone;
	public int errorCode;
	
	public bool Compress_XZ(string sourcePath, string destination)
	{
		string fileName = "";
		string parameters = "";

		string assetPath = Path.GetFullPath(sourcePath);
		isDone = false;
		errorCode = 0;

		fileName = "\"C:\\Program Files\\7-Zip\\7z.exe\"";
		// With destination out and source a.txt this gives: a -txz "out.xz" "<absolute path of
		// a.txt>".
		parameters = "a -txz " + "\"" + destination + ".xz\"" + " " + "\"" + assetPath+ "\"";
		
		Singleton<UnityMainThreadDispatcher>.Instance.Enqueue(() => 
		{
			Execute(fileName, parameters);
		});
		
		return true;
	}

	public void ExitProcessEventHandler (object sender, System.EventArgs e)
	{
		UnityEngine.Debug.Log("ExitProcessEventHandler!");
		Process myProcess = sender as Process;
		// The Exited event runs on a thread-pool thread, not necessarily the Unity main thread.
		errorCode = myProcess.ExitCode;
		isDone = true;
		UnityEngine.Debug.Log("Done!");
	}
	
	public void ErrorEventHandler(object sender, DataReceivedEventArgs e)
	{
		UnityEngine.Debug.Log("Error!" + e);
		Process myProcess = sender as Process;
		errorCode = myProcess.ExitCode;
		isDone = true;
	}


	void Execute(string fileName, string parameters = "")
	{
		UnityEngine.Debug.Log("Execute " + fileName + " " + parameters);

		Process myProcess = new Process();	
		myProcess.StartInfo.FileName = fileName;
		myProcess.StartInfo.UseShellExecute = false;
		myProcess.StartInfo.Arguments = parameters;
		myProcess.StartInfo.WorkingDirectory = ".";
		myProcess.EnableRaisingEvents = true;
		myProcess.Exited += new EventHandler(ExitProcessEventHandler);
		myProcess.ErrorDataReceived += new DataReceivedEventHandler(ErrorEventHandler);
		
		// An archiver that cannot start ends the run with an error code, so a poll does not wait
		// for ever.
		try
		{
			myProcess.Start();
		}
		catch (Exception e)
		{
			UnityEngine.Debug.Log("Error!" + e);
			errorCode = -1;
			isDone = true;
		}
	}
}
