/*
 * Builds a one-line version banner: ToStrMain fills six strings (entry file name, its folder, file
 * version, compiled runtime, running runtime, pointer width) and ToStr joins them. The file
 * version and compiled runtime come from the assembly holding this code, but the name and folder
 * come from the entry assembly.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;

namespace belvolio.Common
{
	public class GetVersion
	{
		public static string ToStr()
		{
			String[] workA = ToStrMain();
			// Index 1, the folder, is left out of the banner.
			return workA[0] + " ver." + workA[2] + " (Compiled ver." + workA[3] +
						"/Run ver." + workA[4] + "{" + workA[5] + "})";
		}

		public static string[] ToStrMain()
		{
			string[] workStr = new string[6];
			int ii;
			for (ii = 0; ii < workStr.Length; ii++)
			{
				workStr[ii] = "";
			}
			FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(
				Assembly.GetExecutingAssembly().Location);
			String[] imagepath = Assembly.GetEntryAssembly().Location.Split('\\');
			workStr[0] = imagepath[imagepath.Length-1];
			// Blanking the last segment leaves the folder with a trailing backslash: C:\a\b.exe
			// gives "C:\a\".
			imagepath[imagepath.Length - 1] = "";
			workStr[1] = String.Join("\\", imagepath);
			workStr[2] = fvi.FileVersion;
			workStr[3] = Assembly.GetExecutingAssembly().ImageRuntimeVersion;
			workStr[4] = RuntimeEnvironment.GetSystemVersion();
			if(IntPtr.Size==4)
			{
				workStr[5] = "(Win32)";
			}
			else if(IntPtr.Size==8)
			{
				workStr[5] = "(Win64)";
			}
			else
			{
				workStr[5] = "(IntPtr.Size=" + IntPtr.Size.ToString() + ")";
			}
			return workStr;
		}
	}
}
