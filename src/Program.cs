/*
 * Launches a firmware update tool that is chosen by the Windows version. Main joins its own
 * arguments into one string and asks getOSVersion for a code. The switch then acts on that code: 1
 * launches the Windows 7 tool, 2 launches the Windows 8 tool, and any other value prints a notice.
 * RunUpdate starts the chosen executable but does not wait for it to exit, so the starter ends
 * right after the launch.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace Micron_mSATA_Win7orWin8
{
    class Program
    {
        static string ProcessArguments( string[] args) 
	    { 
		    // Each argument is appended with one trailing space, so {"/a", "/b"} yields "/a /b "
		    // and an empty args array yields an empty string. An empty argument, or one with a space,
		    // tab or quote, is quoted and escaped so that the tool receives it whole.
		    string arguments = ""; 
		    foreach( string s in args) 
		    { 
			    string a = s;
			    if (a.Length == 0 || a.IndexOfAny(new[] { ' ', '\t', '"' }) >= 0)
				    a = "\"" + Regex.Replace(Regex.Replace(a, @"(\\*)""", @"$1$1\"""), @"(\\+)$", "$1$1") + "\"";
			    arguments += a + " "; 
		    } 
		    return arguments; 
	    }

        static int getOSVersion()
        {
            // Only the recognised cases below set 1, 2 or 3. Anything else keeps 0, such as an NT
            // major version outside 3 to 6 or a 6.x minor above 2.
            int iRetVal = 0;	// assume unsupported OS version
            OperatingSystem OSInfo = System.Environment.OSVersion;
            Version VerInfo = OSInfo.Version;

            // Win95, Win98, WinME?
            if (OSInfo.Platform == PlatformID.Win32Windows)
                iRetVal = 3;

            // Win2000, WinXP, Win2003 Server, WinVista, Win2008 Server, Win7
            else if (OSInfo.Platform == PlatformID.Win32NT)
            {
                switch (VerInfo.Major)
                {
                    // WinXP, Win2003 server
                    case 3:
                    case 4:
                    case 5:
                        iRetVal = 1;
                        break;

                    // Win Vista, Win2008 server, Win 7
                    case 6:
                        {
                            // Major 6 is split by its minor number: 6.0 and 6.1 give 1, 6.2 gives
                            // 2, and any other minor leaves 0.
                            if (VerInfo.Minor == 0 || VerInfo.Minor == 1)
                                iRetVal = 1;

                            // Win8, Win2012 server
                            else if (VerInfo.Minor == 2)
                                iRetVal = 2;

                            break;
                        }

                    default:
                        break;
                }
            }
            return iRetVal;
        }

        static void RunUpdate(string sProgram, string sArgs)
        {
            try
            {
                Process p;
                p = new Process();
                // With shell execute off, FileName must name an executable itself rather than a
                // document to be opened by its associated program.
                p.StartInfo.UseShellExecute = false;
                
                p.StartInfo.FileName = sProgram;
                p.StartInfo.Arguments = sArgs;
                p.StartInfo.CreateNoWindow = false;
                p.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                p.StartInfo.RedirectStandardOutput = false;

                // Run the external process
                p.Start();
            } 
            catch (Exception e)
            {
                // Any failure to start, such as a missing file, is only printed here, and the
                // starter still exits normally.
                Console.WriteLine(" Running Micron update utility problem - " + e.Message);
            }
        }

        static void Main(string[] args)
        {
            Console.WriteLine("HP Micron mSATA firmware update starter utility, version 1.00");

            string sProgArgs = ProcessArguments(args);
            
            switch (getOSVersion()) 
	        {
	            // windows 7 or 2008 server
	            case 1:
                    { 
                        RunUpdate("W7_1.0.0.83_HP_07MH_FWUpdate.exe", sProgArgs); 
                        break;
	            }

	            // windows 8 or 2012 server
	            case 2:
	            {
                    RunUpdate("W8_1.0.0.35_HP_07MH_FWUpdate.exe", sProgArgs);
		            break;
	            }

	            // windows 95-ME or less than 2000
	            case 3:
	            // Codes 0 and 3 both reach this notice, so an unrecognised version is reported the
	            // same way as Windows 95 to ME.
	            default:
	            {
	                Console.WriteLine(" The Micron mSATA firmware update utility only works on Windows Vista and later Windows operating systems.");
                    break;
                }
            }
        }
    }
}
