/*
 * Checks the rules that the jobs rest on: refusals before recording, how options are read, the
 * filters a path gains, the time format and how the listing marks a missing filter. Most tests run
 * the program as a process; the last two call its classes in the test's own domain.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DirectShowLib;
using Xunit;

namespace sDSrecodingCUI.Tests {
	/// <summary>The rules and error paths that the jobs rest on.</summary>
	public class RuleTests : Cli {
		[Theory]
		[InlineData("-File old.avi -vIndex 0 -Type MSVideo", "old.avi is already Exist.")]
		[InlineData("-File out.avi -aIndex 0 -Type MSVideo", "Video Capture Device is not selected.")]
		[InlineData("-File out.avi -vIndex 0", "asf need Audio Capture Device.")]
		public void Start_RefusesAndExitsWithMinusOne(string args, string message) {
			// The file is written before every case, so the first case finds its name taken and
			// the others can show that it is left untouched.
			File.WriteAllText(Path.Combine(dir, "old.avi"), "kept");

			Run(null, args);

			// 255 is the low byte that a process exit code of -1 shows as.
			Assert.Equal(255, exitCode);
			Assert.Contains(message, stderr);
			Assert.False(File.Exists(Path.Combine(dir, "out.avi")));
			Assert.Equal(new[] { "kept" }, Written("old.avi"));
		}

		[Theory]
		[InlineData("-vIndex x -File out.avi", "unknown parameter: x")]
		[InlineData("-File out.avi -Type Foo", "unknown parameter: Foo")]
		public void Options_BadValueIsReadAsAnUnknownParameter(string args, string message) {
			Run(null, args);

			// A value that cannot be read is reported as an unknown parameter and its option stays
			// unset: -File still counts, while -vIndex x leaves no device chosen.
			Assert.Contains(message, stderr);
			Assert.DoesNotContain("No OutputFile Selected", stderr);
			Assert.Contains("No Caputure Device Selected", stderr);
		}

		[Fact]
		public void Options_MediaIndexesChooseTheTypesInAnyOrder() {
			// Options can come in any order; vmIndex 2 and amIndex 1 pick the third video type and
			// the second audio type.
			Run(null, "-RecordingTime 1 -Type MSVideo -vmIndex 2 -amIndex 1 -aIndex 0 -vIndex 0 -File out.avi");

			Assert.Equal(0, exitCode);
			Assert.Contains("Video is (RGB24) 15frame/sec,Color=24,320x240", stdout);
			Assert.Contains("Audio is 1Cannel,16Bit,22050Hz", stdout);
		}

		[Theory]
		[InlineData("MSVideo", "AVI Mux")]
		[InlineData("MP4", "3ivx MPEG-4 Media Muxer")]
		public void Options_UseMJPGInFrontPutsTheDecompressorInThePath(string type, string mux) {
			Run(null, "-useMJPG -File out.bin -vIndex 0 -Type " + type + " -RecordingTime 1");

			Assert.Contains("Video is (MJPG) 30frame/sec,Color=24,1280x720", stdout);
			Assert.Equal(new[] { "Video Capture Device > MJPEG Decompressor > Video Compression > " + mux + " > File writer" }, Written("out.bin"));
		}

		[Fact]
		public void Start_AFilterMissingBeforeTheRecordingIsThrownOn() {
			// File writer is removed in the program's domain before Main, and the
			// NullReferenceException that follows escapes ExecuteAssembly into this test before
			// any file is made.
			Assert.Throws<NullReferenceException>(() => Start("-File out.avi -vIndex 0 -Type MSVideo -RecordingTime 1",
				() => DsDevice.Installed[FilterCategory.LegacyAmFilterCategory].RemoveAll(d => d.Name == "File writer")));
			Assert.False(File.Exists(Path.Combine(dir, "out.avi")));
		}

		[Fact]
		public void CalcTime_GivesHoursMinutesSeconds() {
			// 3725 seconds is 1 hour (3600), 2 minutes (120) and 5 seconds.
			Assert.Equal("01:02:05", PreviewForm.CalcTime(3725));
		}

		[Fact]
		public void Listing_MissingFilterIsNgAndItsGroupsBad() {
			List<DsDevice> legacy = DsDevice.Installed[FilterCategory.LegacyAmFilterCategory];
			DsDevice avi = legacy.Find(d => d.Name == "AVI Decompressor");
			legacy.Remove(avi);
			StringWriter output = new StringWriter();
			TextWriter console = Console.Out;
			Console.SetOut(output);
			try {
				new DirectShowRecording().Listing();
			} finally {
				// The console and the catalogue are put back even on failure, because the tests
				// that run after this one in the same domain share both.
				Console.SetOut(console);
				legacy.Add(avi);
			}
			string text = output.ToString();

			Assert.Contains("NG: AVI Decompressor", text);
			Assert.Contains("MSVideoType is good", text);
			Assert.Contains("ASF-Type is bad", text);
			Assert.Contains("WebM Xiph Type is bad", text);
		}
	}
}
