using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using belvolio.Common;
using DirectShowLib;
using Xunit;

namespace sDSrecodingCUI.Tests {
	/// <summary>One test a job, run as a user runs it.</summary>
	public class JobTests : Cli {
		[Fact]
		public void List_ShowsDevicesTheirMediaTypesAndGoodFilterGroups() {
			Run(null, "-List");

			Assert.Equal(0, exitCode);
			Assert.Contains("  0: Stand-in Video Capture(CLSid=", stdout);
			Assert.Contains("       0:(YUY2) 30frame/sec, Color=16,  640x480", stdout);
			Assert.Contains("       0:(PCM) 2Cannel, 16Bit,  44100Hz", stdout);
			Assert.Equal(6, stdout.Split('\n').Count(l => l.TrimEnd().EndsWith(" is good")));
		}

		[Theory]
		[InlineData("MSVideo", "Video Capture Device > Video Compression > AVI Mux > File writer", "Sound Capture Device > Sound Compression > AVI Mux > File writer")]
		[InlineData("ASF", "Sound Capture Device > WMV File Writer", "Video Capture Device > WMV File Writer")]
		[InlineData("MP4", "Video Capture Device > Video Compression > 3ivx MPEG-4 Media Muxer > File writer", "Sound Capture Device > Sound Compression > 3ivx MPEG-4 Media Muxer > File writer")]
		[InlineData("MP4", "Video Capture Device > Video Compression > 3ivx MPEG-4 Media Muxer > File writer", null)]
		[InlineData("MPEG1", "Video Capture Device > Video Compression > Roxio MPEG1 Muxer > ROXIO MPEG Writer", "Sound Capture Device > Sound Compression > Roxio MPEG1 Muxer > ROXIO MPEG Writer")]
		[InlineData("WebM", "Video Capture Device > Video Compression > WebM Muxer Filter > File writer", "Sound Capture Device > Microsoft MPEG-2 Audio Encoder > Microsoft DTV-DVD Audio Decoder > Sound Compression > WebM Muxer Filter > File writer")]
		[InlineData("WebMX", "Video Capture Device > Video Compression > WebM Muxer Filter > File writer", "Sound Capture Device > Sound Compression > WebM Muxer Filter > File writer")]
		public void Record_EachType_WritesTheFileThroughItsFilters(string type, string videoPath, string audioPath) {
			Run(null, "-File out.bin -vIndex 0 " + (audioPath == null ? "" : "-aIndex 0 ") + "-Type " + type + " -RecordingTime 1");

			Assert.Equal(0, exitCode);
			// Assert.Equal compares in order, so the file must hold the video path and then the
			// audio path, except for ASF where the sound path comes first; in the video-only case
			// the null audio path is dropped.
			Assert.Equal(new[] { videoPath, audioPath }.Where(p => p != null), Written("out.bin"));
			Assert.Contains("Video is (", stdout);
			Assert.Contains("Recording Time is 00:00:01", stderr);
		}

		[Fact]
		public void Record_EnterEndsItBeforeTheTimeLimit() {
			Stopwatch watch = Stopwatch.StartNew();
			Run("\n", "-File out.avi -vIndex 0 -Type MSVideo -RecordingTime 30");

			// Eight seconds is below the ten that Run waits before it closes standard input, so
			// only the Enter can pass this check, not the closed input or the 30-second limit.
			Assert.True(watch.Elapsed < TimeSpan.FromSeconds(8), "ended after " + watch.Elapsed);
			Assert.Equal(0, exitCode);
			Assert.Equal(new[] { "Video Capture Device > Video Compression > AVI Mux > File writer" }, Written("out.avi"));
		}

		/// <summary>Standard input on which Enter never comes</summary>
		private class NoEnter : TextReader {
			/// <summary>
			/// Blocks the reading thread forever, so the program never reads an Enter and its
			/// recording ends only by the time limit.
			/// </summary>
			public override string ReadLine() {
				Thread.Sleep(Timeout.Infinite);
				return null;
			}
		}

		/// <summary>In the program's domain: no Enter, and count the Color Space Converters made.</summary>
		private static void CountConverters() {
			Console.SetIn(new NoEnter());
			// The count lives in domain data because this method runs inside the program's domain,
			// and the test reads it from outside with GetData.
			AppDomain.CurrentDomain.SetData("made", 0);
			List<DsDevice> legacy = DsDevice.Installed[FilterCategory.LegacyAmFilterCategory];
			int index = legacy.FindIndex(d => d.Name == "Color Space Converter");
			DsDevice csc = legacy[index];
			// The new entry keeps the name but gets a new factory: each call bumps the count and
			// then binds the original entry's moniker, so the program still gets the filter it
			// would have had.
			legacy[index] = new DsDevice(csc.Name, () => {
				AppDomain.CurrentDomain.SetData("made", (int)AppDomain.CurrentDomain.GetData("made") + 1);
				Guid iid = Guid.Empty;
				object filter;
				csc.Mon.BindToObject(null, null, ref iid, out filter);
				return filter;
			});
		}

		/// <summary>In the program's domain: what its preview window shows.</summary>
		private static void ReadWindow() {
			// Single throws unless exactly one PreviewForm is open in the program's domain.
			PreviewForm form = Application.OpenForms.OfType<PreviewForm>().Single();
			AppDomain.CurrentDomain.SetData("title", form.Text);
			AppDomain.CurrentDomain.SetData("version", GetVersion.ToStr());
			AppDomain.CurrentDomain.SetData("bounds", form.Bounds);
			AppDomain.CurrentDomain.SetData("info", form.Controls[0].Text);
			form.Close();
		}

		[Theory]
		[InlineData("-aIndex 0", 0, true)]
		[InlineData("-useCSC", 1, false)]
		public void Preview_OpensTheWindowThereWithTheFormatTexts(string option, int converters, bool audio) {
			// CountConverters runs in the program's domain before Main, so the program builds its
			// graph from the changed catalogue.
			AppDomain program = Start("-File p.avi -vIndex 0 -Type MSVideo -Preview -PreviewWidth 500 -PreviewX 40 -PreviewY 30 -RecordingTime 2 " + option, CountConverters);
			try {
				program.DoCallBack(ReadWindow);

				Assert.Equal(program.GetData("version"), program.GetData("title"));
				Rectangle bounds = (Rectangle)program.GetData("bounds");
				Assert.Equal(new Point(40, 30), bounds.Location);
				Assert.Equal(500, bounds.Width);
				string info = (string)program.GetData("info");
				Assert.Contains("Video: 30frame/sec, Color=16,  640x480", info);
				Assert.Equal(audio, info.Contains("Audio:"));
				Assert.Equal(audio, info.Contains("Audio: 2Cannel, 16Bit,  44100Hz"));
				Assert.Contains(" / 00:00:02", info);
				// -useCSC makes exactly one Color Space Converter, and the audio case without it
				// makes none.
				Assert.Equal(converters, program.GetData("made"));
				Assert.Equal("Video Capture Device > Smart Tee > Video Compression > AVI Mux > File writer", Written("p.avi")[0]);
			} finally {
				AppDomain.Unload(program);
			}
		}

		[Theory]
		[InlineData("", true, true)]
		[InlineData("-File out.avi", false, true)]
		[InlineData("-vIndex 0", true, false)]
		public void Usage_SaysWhatIsMissing(string args, bool noFile, bool noDevice) {
			// The cases give no arguments, only a file, or only a video device, and each missing
			// piece has its own message.
			Run(null, args);

			Assert.Equal(noFile, stderr.Contains("No OutputFile Selected"));
			Assert.Equal(noDevice, stderr.Contains("No Caputure Device Selected"));
			Assert.Contains("      -List                  : Display CaptureDevice Listing", stderr);
			Assert.Contains("             Default is ASF", stderr);
			Assert.False(File.Exists(Path.Combine(dir, "out.avi")));
		}

		[Fact]
		public void GetVersion_ToStr_NamesTheProgramItsVersionAndRuntimes() {
			// Output in the program's domain goes to TextWriter.Null, so the listing that -List
			// prints is thrown away.
			AppDomain program = Start("-List", () => Console.SetOut(TextWriter.Null));
			try {
				program.DoCallBack(() => AppDomain.CurrentDomain.SetData("version", GetVersion.ToStr()));

				// The string must hold, in this order, the program name, the assembly version, the
				// compiled runtime version, the running runtime version and Win32 or Win64 in
				// braces.
				Assert.Matches(@"^.+ ver\.1\.0\.0\.0 \(Compiled ver\.v4\.0\.30319/Run ver\.v[0-9.]+\{\(Win(32|64)\)\}\)$", (string)program.GetData("version"));
			} finally {
				AppDomain.Unload(program);
			}
		}

		[Fact]
		public void MediaTypeStr_NamesMajorTypesSubtypesItsOwnGuidsAndUnknown() {
			Assert.Equal("Audio", dsCommon.MediaTypeStr(MediaType.Audio));
			Assert.Equal("MJPG", dsCommon.MediaTypeStr(MediaSubType.MJPG));
			Assert.Equal("Microsoft MPEG4 ver1", dsCommon.MediaTypeStr(new Guid("3467706D-0000-0010-8000-00AA00389B71")));
			Assert.Equal("Unknown", dsCommon.MediaTypeStr(new Guid("01234567-89ab-cdef-0123-456789abcdef")));
		}
	}
}
