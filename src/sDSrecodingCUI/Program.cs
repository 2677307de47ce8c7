/*
 * Command-line front end that reads options into locals, then lists capture devices, configures
 * and starts a DirectShowRecording whose Start result becomes the process exit code, or prints
 * errors and the usage text. MovieType holds the formats that the -Type option selects. IntArgs
 * parses numeric option values and moves the argument cursor only on success. Usage writes a
 * version header and the option summary to standard error.
 */
namespace sDSrecodingCUI
{
	using System;
    using System.Collections.Generic;
	using System.Windows.Forms;
	using System.Diagnostics;
	using System.Reflection;
    using System.Runtime.InteropServices;
	using belvolio.Common;

    /// <summary>
    /// Main maps -Type names onto these values: msvideo/msvideo1, asf, mpeg4/mp4, mpeg/mpeg1, webm
    /// and webmx.
    /// </summary>
    public enum MovieType
    {
        msvideo1 = 0, asf = 1, vix_mp4 = 2, webm = 3, webm_xiph = 4, roxio_mpeg1 = 5
    }
	class Program
	{
        /// <summary>
        /// Options are matched case-insensitively. Every option consumes its own tokens by
        /// advancing ii itself.
        /// </summary>
        static void Main(string[] args)
        {
            // An empty fname means no -File was given, and the checks after parsing then refuse to
            // record.
            string fname = "";
            bool isListing = false;
            bool isPreview = false;
            // Preview size and location stay -1 when not given and are passed to SetPreviewSize
            // and SetPreviewLocation as they are.
            int pHeight = -1;
            int pWidth = -1;
            int pX = -1;
            int pY = -1;
            // Device indexes start at -1; the recording branch sums them and needs the sum above
            // -2, so at least one must be changed.
            int vIndex = -1;
            int aIndex = -1;
            // Media-type indexes start at -2 rather than -1 and are handed to the recorder
            // unchanged.
            int vMIndex = -2;
            int aMIndex = -2;
            int rTime = 0;
            // The recorder's own default format is used unless a valid -Type name overrides it.
            MovieType mt = DirectShowRecording.DefaultType;
            bool useCSC = false;
            bool useMJPG = false;
            // The loop has no increment because every branch advances ii by at least one, which
            // keeps it finite. A repeated option simply overwrites its variable, so the last value
            // wins.
            for (int ii = 0; ii < args.Length; )
            {
                string work = args[ii].ToLower();
                switch (work)
                {
                    case "-list":
                        isListing = true;
                        // Flags take no value, so this step consumes the flag only.
                        ii++;
                        break;
                    case "-preview":
                        isPreview = true;
                        ii++;
                        break;
                    case "-usecsc":
                        useCSC = true;
                        ii++;
                        break;
                    case "-usemjpg":
                    case "-usemjpeg":
                        useMJPG = true;
                        ii++;
                        break;
                    case "-file":
                        ii++;
                        // When the value is missing, ii is already past the end, so the loop stops
                        // and fname keeps its earlier value.
                        if (ii >= args.Length) break;
                        // The next token is taken as it stands, even if it looks like an option:
                        // "-File -List" sets fname to "-List".
                        fname = args[ii];
                        ii++;
                        break;
                    case "-previewheight":
                        ii++;
                        if (ii >= args.Length) break;
                        // IntArgs steps ii past the number only when it parses, so a bad number is
                        // read next as a parameter of its own.
                        IntArgs(args[ii],ref ii,ref pHeight);
                        break;
                    case "-previewwidth":
                        ii++;
                        if (ii >= args.Length) break;
                        IntArgs(args[ii], ref ii, ref pWidth);
                        break;
                    case "-previewx":
                        ii++;
                        if (ii >= args.Length) break;
                        IntArgs(args[ii], ref ii, ref pX);
                        break;
                    case "-previewy":
                        ii++;
                        if (ii >= args.Length) break;
                        IntArgs(args[ii], ref ii, ref pY);
                        break;
                    case "-vindex":
                        ii++;
                        if (ii >= args.Length) break;
                        IntArgs(args[ii], ref ii, ref vIndex);
                        break;
                    case "-aindex":
                        ii++;
                        if (ii >= args.Length) break;
                        IntArgs(args[ii], ref ii, ref aIndex);
                        break;
                    case "-vmindex":
                        ii++;
                        if (ii >= args.Length) break;
                        IntArgs(args[ii], ref ii, ref vMIndex);
                        break;
                    case "-amindex":
                        ii++;
                        if (ii >= args.Length) break;
                        IntArgs(args[ii], ref ii, ref aMIndex);
                        break;
                    case "-recordingtime":
                        ii++;
                        if (ii >= args.Length) break;
                        IntArgs(args[ii], ref ii, ref rTime);
                        break;
                    case "-type":
                        ii++;
                        if (ii >= args.Length) break;
                        // An unrecognised type name leaves mt unchanged and does not advance ii,
                        // so it is read next as a parameter of its own.
                        switch (args[ii].ToLower())
                        {
                            case "msvideo":
                            case "msvideo1":
                                mt = MovieType.msvideo1;
                                ii++;
                                break;
                            case "asf":
                                mt = MovieType.asf;
                                ii++;
                                break;
                            case "mpeg4":
                            case "mp4":
                                mt = MovieType.vix_mp4;
                                ii++;
                                break;
                            case "mpeg":
                            case "mpeg1":
                                mt = MovieType.roxio_mpeg1;
                                ii++;
                                break;
                            case "webm":
                                mt = MovieType.webm;
                                ii++;
                                break;
                            case "webmx":
                                mt = MovieType.webm_xiph;
                                ii++;
                                break;
                        }
                        break;
                    // An unknown parameter consumes itself only.
                    default:
                        Console.Error.WriteLine("unknown parameter: " + args[ii]);
                        ii++;
                        break;
                }
            }
            DirectShowRecording ma;
            // -List wins over every other option: it lists and returns without checking the file
            // or indexes.
            if (isListing)
            {
                ma = new DirectShowRecording();
                ma.Listing();
                return;
            }
            if (!(String.IsNullOrEmpty(fname)))
            {
                // With both indexes left at -1 the sum is -2 and recording is refused. "-vIndex 0"
                // alone gives 0 + -1 = -1, and recording goes ahead.
                if ((0 < fname.Length) && (-2 < (vIndex + aIndex)))
                {
                    Console.Error.WriteLine("If error, try -useCSC or -useMJPG option.");
                    ma = new DirectShowRecording();
                    ma.outputFile = fname;
                    ma.IsPreview = isPreview;
                    // Preview size and location are applied only with -Preview; otherwise any
                    // -PreviewX, -PreviewY, -PreviewWidth or -PreviewHeight values are ignored.
                    if (isPreview)
                    {
                        ma.SetPreviewSize(pWidth, pHeight);
                        ma.SetPreviewLocation(pX, pY);
                    }
                    // All settings are assigned before Start, which is called once with them in
                    // place.
                    ma.audioIndex = aIndex;
                    ma.videoIndex = vIndex;
                    ma.audioMediaIndex = aMIndex;
                    ma.videoMediaIndex = vMIndex;
                    ma.RecodingTime = (uint)rTime;
                    ma.movieType = mt;
                    ma.IsUseColorSpaceConverter = useCSC;
                    ma.IsUseMJPG = useMJPG;
                    Environment.ExitCode = ma.Start();
                    return;
                }
            }
            // Reached when no file was given or both device indexes are still at their defaults.
            // The messages below say which condition failed before the usage text.
            if (String.IsNullOrEmpty(fname))
            {
                Console.Error.WriteLine("No OutputFile Selected");
            }
            // Only the video index is checked here; an audio index alone still counts as no device
            // for this message.
            if (-1 == vIndex)
            {
                Console.Error.WriteLine("No Caputure Device Selected");
            }
            Usage();
            return;
        }

        /// <summary>
        /// Parses str into ansInt and advances index past it. On a parse failure neither ref value
        /// changes, so the caller rereads the same token as a new option.
        /// </summary>
        static void IntArgs( string str, ref int index, ref int ansInt)
        {
            try
            {
                // Empty text, non-digits and values outside the int range such as "99999999999"
                // all throw here and fall into the catch.
                ansInt = int.Parse(str);
                index++;
                return;
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Prints the header (file name and version, then the compiled and running runtime with
        /// pointer width) and the option list, all to standard error so it stays apart from
        /// standard output.
        /// </summary>
        static void Usage()
        {
            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(
            Assembly.GetExecutingAssembly().Location);
            // Splitting on the backslash and taking the last segment yields the bare file name of
            // the entry assembly.
            String[] imagepath = Assembly.GetEntryAssembly().Location.Split('\\');
            string fname = imagepath[imagepath.Length - 1];
            Console.Error.WriteLine(fname + " ver " + fvi.FileVersion);
            Console.Error.WriteLine("                            created by author@mail.example\n");
            Console.Error.WriteLine(fname + " [options]\n");
            String work;
            work = Assembly.GetExecutingAssembly().ImageRuntimeVersion;
            Console.Error.WriteLine("      Compiled ver." + work);
            work = RuntimeEnvironment.GetSystemVersion();
            // A pointer size of 4 means a 32-bit process and 8 a 64-bit one; any other size is
            // printed as a number.
            if (IntPtr.Size == 4)
            {
                work += "(Win32)";
            }
            else if (IntPtr.Size == 8)
            {
                work += "(Win64)";
            }
            else
            {
                work = work + "(IntPtr.Size=" + IntPtr.Size.ToString() + ")";
            }
            Console.Error.WriteLine("           Run ver." + work);
            Console.Error.WriteLine("-----------------------------------------");
            Console.Error.WriteLine("      -List                  : Display CaptureDevice Listing");
            Console.Error.WriteLine("      -vIndex  <<num>>       : VideoCaptureDevice Index");
            Console.Error.WriteLine("      -aIndex  <<num>>       : AudioCaptureDevice Index");
            Console.Error.WriteLine("      -vmIndex <<num>>       : VideoCaptureMediaType Index");
            Console.Error.WriteLine("      -amIndex <<num>>       : AudioCaptureMediaType Index");
            Console.Error.WriteLine("      -File <<fileName>>     : Output File");
            Console.Error.WriteLine("      -Preview               : Recording with Preview");
            Console.Error.WriteLine("      -PreviewHeight <<num>> : Preview Height");
            Console.Error.WriteLine("      -PreviewWidth  <<num>> : Preview Width");
            Console.Error.WriteLine("      -PreviewX      <<num>> : Preview Location X");
            Console.Error.WriteLine("      -PreviewY      <<num>> : Preview Location Y");
            Console.Error.WriteLine("      -RecordingTime <<Sec>> : RecordingTime");
            Console.Error.WriteLine("      -useCSC                : Use ColorSpaceConverter in Preview");
            Console.Error.WriteLine("      -useMJPG               : Use MotionJPEG DeCompressor through CAMERA");
            Console.Error.WriteLine("      -Type <<MovieType>>    :");
            Console.Error.WriteLine("                         MSVideo : Microsoft Video 1 & Microsoft ADPCM");
            Console.Error.WriteLine("                             ASF : WindowsMediaVideo");
            Console.Error.WriteLine("                           MPEG1 : Roxio MPEG1 DirectShow Filter");
            Console.Error.WriteLine("                            WebM : WebM & Mpeg2Audio&Vorbis");
            Console.Error.WriteLine("                           WebMX : WebM & Xiph.Org Vorbis");
            Console.Error.WriteLine("             Default is ASF");
        }
    }
}
