/*
 * Builds and runs a DirectShow capture graph that records a chosen video device, plus an audio
 * device when one is bound or the format demands it, into a file. The encoders, muxer and writer
 * depend on movieType. The same class also prints the installed capture devices, their media types
 * and whether each format's filters are present. The public Start checks the settings and calls
 * the private Start, which releases any earlier graph, binds the devices, adds filters by friendly
 * name through GetFilter, links pins through the PinConnect overloads and runs the graph.
 * Recording then blocks in a one-second loop until RecodingTime elapses or a console line triggers
 * ForceStop, after which Stop releases the graph. The graph, the capture filters, the preview form
 * and the volatile _hr and IsStop fields are shared by these methods and by the console-reading
 * task.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using DirectShowLib;

namespace sDSrecodingCUI {
	/// <summary>
	/// Records from capture devices through a DirectShow filter graph.
	/// </summary>
	public class DirectShowRecording {
		#region Private Const
		/// <summary>record capture output</summary>
		public static string CaptureString = "Capture";
		/// <summary>record preview output</summary>
		public static string PreviewString = "Preview";
		/// <summary>record file output</summary>
		public static string FileWriterString = "File writer";
		/// <summary>video compression</summary>
		public static string CompressVideoString = "Video Compression";
		/// <summary>sound compression</summary>
		public static string CompressAudioString = "Sound Compression";
		/// <summary>smart tee</summary>
		public static string SmartTeeString = "Smart Tee";
		/// <summary>preview</summary>
		public static string VideoRendererString = "Video Renderer";
		/// <summary>Video compress's filter</summary>
		public static string CompressMSVide1 = "Microsoft Video 1";
		/// <summary>Audio compress's filter</summary>
		public static string CompressMSADPCM = "Microsoft ADPCM";
		/// <summary>Audio compress's filter</summary>
		public static string CompressMP3 = "MPEG Layer-3";
		/// <summary>MJPG compress's filter</summary>
		public static string CompressMJPEG = "MJPEG Decompressor";

		/// <summary>mux's filter for AVI</summary>
		public static string MuxAVI = "AVI Mux";
		/// <summary>decompress filter for preview</summary>
		public static string CompressAVI = "AVI Decompressor";

		/// <summary>3ivx type</summary>
		public static string CompressDivXVideo = "DivX Video Encoder (3ivx)";

		/// <summary>3ivx MP4 Video Compress Filter</summary>
		/// <remarks>v2はここまで</remarks>
		public static string CompressMp4_3vix504Video = "3ivx MPEG-4 5.0.4 Video Codec";

		/// <summary>3ivx type</summary>
		/// <remarks>v3以降</remarks>
		public static string CompressMp4Video = "3ivx MPEG-4 Video Encoder";

		/// <summary>3ivx MP4 Audio Compress Filter</summary>
		public static string CompressMp4Audio = "3ivx MPEG-4 Audio Encoder";

		/// <summary>3ivx MP4 file writer Filter</summary>
		public static string MuxMp4 = "3ivx MPEG-4 Media Muxer";

		/// <summary>WebM Video Filter</summary>
		public static string CompressVP8 = "WebM VP8 Encoder Filter";

		/// <summary>WebM Mux Filter</summary>
		public static string MuxWebM = "WebM Muxer Filter";

		/// <summary>WebM Audio Filter</summary>
		public static string CompressXiphVorbis = "Xiph.Org Vorbis Encoder";

		/// <summary>WebM Audio Filter</summary>
		public static string CompressWebMVorbis = "WebM Vorbis Encoder Filter";

		/// <summary>WebM Audio(WebM Vorbis input) Filter</summary>
		public static string CompressMpeg2Audio = "Microsoft MPEG-2 Audio Encoder";

		/// <summary>WebM Audio(Microsoft MPEG-2 Audio Encoder input) Filter</summary>
		public static string CompressDTVDVDAudio = "Microsoft DTV-DVD Audio Decoder";

		/// <summary>audio compress's filter for Roxio Mpeg1</summary>
		public static string CompressMpeg1Audio = "Roxio MPEG1 Audio Encoder";

		/// <summary>video compress's filter for Mpeg1</summary>
		public static string CompressMpeg1Video = "Roxio MPEG1 Encoder";

		/// <summary>mux's filter for Mpeg1</summary>
		public static string MuxMpeg1 = "Roxio MPEG1 Muxer";

		/// <summary>file writer's filter for Mpeg1</summary>
		public static string WriterMpeg1 = "ROXIO MPEG Writer";

		#endregion Private Const

		#region PublicList
		/// <summary>recording movieType</summary>
		public MovieType movieType = DefaultType;
		#endregion PublicList

		#region Public Tag
		/// <summary>Preview Window Width, only surpport use. usually -1</summary>
		private int formW = -1;
		/// <summary>Preview Window Height, only surpport use. usually -1</summary>
		private int formH = -1;
		/// <summary>Preview Window X, only surpport use. usually -1</summary>
		private int formX = -1;
		/// <summary>Preview Window Y, only surpport use. usually -1</summary>
		private int formY = -1;
		/// <summary>file output path</summary>
		public string outputFile;
		/// <summary>Video Capture Device index</summary>
		public int videoIndex = -1;
		/// <summary>Audio Capture Device index</summary>
		public int audioIndex = -1;
		/// <summary>Media Index</summary>
		public int videoMediaIndex = -2;
		/// <summary>Media Index</summary>
		public int audioMediaIndex = -2;
		/// <summary>2以上のPreview表示有無</summary>
		public bool IsPreview = false;
		/// <summary>Auto Recodring Time</summary>
		public uint RecodingTime;
		#endregion Public Tag

		/// <summary>Connect Error Check Data</summary>
		private volatile int _hr;
		#region Private Tag
		/// <summary>Filter Graph Object</summary>
		private IGraphBuilder graphBuilder = null;
		/// <summary>Video Capture Device Filter</summary>
		private IBaseFilter captureFilter = null;
		/// <summary>Audio Capture Device Filter</summary>
		private IBaseFilter captureFilterAudio = null;

		/// <summary>preview form object</summary>
		private PreviewForm form = null;
		/// <summary>true if thread end</summary>
		private volatile bool IsStop = false;
		/// <summary>true if use color space converter. FireDTVの場合はFirePCEのDomainFilterが受け付けないため、ここをDefaulttから自動で切り替える。ユーザが更に変更する度、エラーを検知して切り替える</summary>
		public bool IsUseColorSpaceConverter = false;
		/// <summary>true if use Motion JPEG Codec filter. HP Officejet 7408 All-in-Oneは基本的にこうしないと動かない機材</summary>
		public bool IsUseMJPG = false;
		#endregion Private Tag

		#region public static
		/// <summary>movieType Default Value</summary>
		public static MovieType DefaultType {
			// Returns asf, which is also the initial movieType of every new instance; the public
			// Start refuses asf when no audio device index is set.
			get { return MovieType.asf; }
		}
		#endregion public static

		#region constractor
		/// <summary>Create DirectShowRecording instance</summary>
		public DirectShowRecording() {
		}
		#endregion constractor

		#region public property
		/// <summary>Error Check</summary>
		public int hr {
			// Exposes the last HRESULT the recording code stored: a failing graph call's code, 0
			// after a timed stop, or 1 after ForceStop. The private Start's final return also
			// reads it through this property.
			get { return _hr; }
		}
		#endregion public property

		#region Filter, Capture Device Listing Code
		#region Filter Listing
		/// <summary>Filter, Capture Device Listing Code</summary>
		/// <param name="pin">Pin Class</param>
		private void ListingMain(IPin pin) {
			// Prints each media type the pin offers with its enumeration position. That position
			// is the number a caller can give as videoMediaIndex or audioMediaIndex so that
			// PinConnect picks that type, because PinConnect counts the same enumeration from 0.
			int hr;
			IEnumMediaTypes ienumMediaTypes;
			AMMediaType[] mType = new AMMediaType[1];

			hr = pin.EnumMediaTypes(out ienumMediaTypes);
			int j = 0;
			do {
				// Next fetches one type at a time, and the loop ends as soon as Next returns
				// anything other than S_OK (0).
				hr = ienumMediaTypes.Next(1, mType, IntPtr.Zero);
				if (mType[0] != null) {
					Console.WriteLine("      " + j.ToString().PadLeft(2) + ":(" + (dsCommon.MediaTypeStr(mType[0].subType)) + ") " + GetMediaTypeStr(mType[0]));
				}
				// j advances once per fetch, so the printed numbers run 0, 1, 2 in the order the
				// pin enumerates its types.
				j++;
			} while (hr == 0);
		}
		#endregion Filter Listing

		#region Media Type String
		/// <summary>Media Type String</summary>
		private string GetMediaTypeStr(AMMediaType mType) {
			// Only video and audio major types are described; any other major type yields an empty
			// string.
			string ret = "";
			if (mType.majorType == MediaType.Video) {
				VideoInfoHeader pVih = (VideoInfoHeader)Marshal.PtrToStructure(mType.formatPtr, typeof(VideoInfoHeader));
				// c is the number of bits in one frame, so dividing the stream bit rate by it
				// gives frames per second. For 640x480 at 16 bits, c is 4,915,200, and a BitRate
				// of 147,456,000 gives 30.
				int c = pVih.BmiHeader.BitCount * pVih.BmiHeader.Width * pVih.BmiHeader.Height;
				int ss = 0;
				// A zero width, height or bit depth makes c zero, so the rate prints as 0 instead
				// of dividing by zero.
				if (c != 0) {
					ss = pVih.BitRate / c;
				}
				// Integer division truncates, so a rate just under a whole number prints one
				// lower. The padding aligns columns in listings, and the summary in Start strips
				// the spaces again.
				ret = ss.ToString().PadLeft(2) + "frame/sec, Color=" + pVih.BmiHeader.BitCount.ToString().PadLeft(2) + ", " + pVih.BmiHeader.Width.ToString().PadLeft(4) + "x" + pVih.BmiHeader.Height.ToString();
			} else if (mType.majorType == MediaType.Audio) {
				// The format block is read as WaveFormatEx, so the text gives channel count, bits
				// per sample and sample rate.
				WaveFormatEx pWvh = (WaveFormatEx)Marshal.PtrToStructure(mType.formatPtr, typeof(WaveFormatEx));
				ret = pWvh.nChannels + "Cannel, " + pWvh.wBitsPerSample.ToString().PadLeft(2) + "Bit, " + pWvh.nSamplesPerSec.ToString().PadLeft(6) + "Hz";
			}
			return ret;
		}
		#endregion Media Type String

		#region capture device listing
		/// <summary>
		/// Lists every device of one capture category and, for each device, the media types of one
		/// output pin: the named pin if pinName is non-empty, otherwise the first unconnected
		/// output pin.
		/// </summary>
		private void ListingMain(string Header, Guid CaptureCategory, string pinName, ICaptureGraphBuilder2 captureGraphBuilder) {
			Console.Write(Header);
			// A null or empty device array prints None after the header instead of a list.
			DsDevice[] DsDevs = DsDevice.GetDevicesOfCat(CaptureCategory);
			if ((DsDevs != null) && (0 < DsDevs.Length)) {
				Console.WriteLine("");
				for (int i = 0; i < DsDevs.Length; i++) {
					// The printed index is the position that videoIndex or audioIndex select in
					// Start, since GetDevice reads the same category enumeration.
					Console.WriteLine("  " + i + ": " + DsDevs[i].Name + "(CLSid=" + DsDevs[i].ClassID + ")");
					IPin pin;
					// Each device is bound to a new filter object just for this listing.
					GetPin(captureGraphBuilder, GetCaptureFilter(DsDevs[i]), pinName, PinDirection.Output, out pin);
					ListingMain(pin);
				}
			} else {
				Console.WriteLine(" None");
			}
		}
		#endregion capture device listing

		#region filter listing
		/// <summary>
		/// Tries to create each named filter from its category and prints OK or NG for it, then
		/// prints one summary line that says good only when every filter in the group was found.
		/// </summary>
		private void ListingFilter(string typeName, Dictionary<string, Guid> filters) {
			IBaseFilter filter;
			string all = "good";
			Console.WriteLine("");
			foreach (string key in filters.Keys) {
				filter = GetFilter(key, filters[key]);
				if (filter == null) {
					Console.WriteLine("NG: " + key);
					all = "bad";
				} else {
					Console.WriteLine("OK: " + key);
				}
			}
			Console.WriteLine("       " + typeName + " is " + all);
		}
		#endregion filter listing

		#region Listing()
		/// <summary>Filter, Capture Device Listing</summary>
		public void Listing() {
			// This call also replaces the graphBuilder field with a new filter graph, as
			// GetCaptureGraphBuilder2 does on every call.
			ICaptureGraphBuilder2 captureGraphBuilder = GetCaptureGraphBuilder2();

			// Video devices are listed from their first unconnected output pin, matching the empty
			// pin name the recording path uses for the video capture filter.
			ListingMain("Video Capture Device is:", FilterCategory.VideoInputDevice, "", captureGraphBuilder);

			// Audio devices are listed from the pin named by CaptureString, the same pin the
			// recording path connects audio from.
			ListingMain("Audio Capture Device is:", FilterCategory.AudioInputDevice, CaptureString, captureGraphBuilder);

			// Each group below names the filters that one output format needs. The dictionary is
			// cleared between groups because Add throws on a repeated key, and AVI Decompressor
			// appears in several groups.
			Dictionary<string, Guid> filters = new Dictionary<string, Guid>();

			filters.Add(CompressMSVide1, FilterCategory.VideoCompressorCategory);
			filters.Add(CompressMSADPCM, FilterCategory.AudioCompressorCategory);
			filters.Add(CompressMJPEG, FilterCategory.LegacyAmFilterCategory);
			ListingFilter("MSVideoType", filters);

			filters.Clear();
			// For ASF, only the AVI Decompressor that the preview path uses is checked.
			filters.Add(CompressAVI, FilterCategory.LegacyAmFilterCategory);
			ListingFilter("ASF-Type", filters);

			filters.Clear();
			filters.Add(CompressMp4Video, FilterCategory.LegacyAmFilterCategory);
			filters.Add(CompressMp4Audio, FilterCategory.LegacyAmFilterCategory);
			filters.Add(MuxMp4, FilterCategory.LegacyAmFilterCategory);
			filters.Add(CompressAVI, FilterCategory.LegacyAmFilterCategory);
			ListingFilter("3ivx MP4 Type", filters);

			filters.Clear();
			filters.Add(CompressMpeg1Audio, FilterCategory.LegacyAmFilterCategory);
			filters.Add(CompressMpeg1Video, FilterCategory.LegacyAmFilterCategory);
			filters.Add(MuxMpeg1, FilterCategory.LegacyAmFilterCategory);
			filters.Add(WriterMpeg1, FilterCategory.LegacyAmFilterCategory);
			ListingFilter("Roxio Mpeg-1 Type", filters);

			filters.Clear();
			filters.Add(CompressVP8, FilterCategory.LegacyAmFilterCategory);
			filters.Add(MuxWebM, FilterCategory.LegacyAmFilterCategory);
			// The WebM group mirrors the webm audio chain in Start: the MPEG-2 audio encoder, then
			// the DTV-DVD decoder, then the WebM Vorbis encoder from the audio compressor
			// category.
			filters.Add(CompressWebMVorbis, FilterCategory.AudioCompressorCategory);
			filters.Add(CompressMpeg2Audio, FilterCategory.LegacyAmFilterCategory);
			filters.Add(CompressDTVDVDAudio, FilterCategory.LegacyAmFilterCategory);
			filters.Add(CompressAVI, FilterCategory.LegacyAmFilterCategory);
			ListingFilter("WebM Type", filters);

			filters.Clear();
			filters.Add(CompressVP8, FilterCategory.LegacyAmFilterCategory);
			filters.Add(CompressXiphVorbis, FilterCategory.LegacyAmFilterCategory);
			filters.Add(MuxWebM, FilterCategory.LegacyAmFilterCategory);
			filters.Add(CompressAVI, FilterCategory.LegacyAmFilterCategory);
			ListingFilter("WebM Xiph Type", filters);
		}
		#endregion Listing()
		#endregion Filter, Capture Device Listing Code

		#region public method
		/// <summary>Get Device Info</summary>
		/// <param name="index">Device Name index</param>
		/// <param name="CaptureCategory">Device Category</param>
		/// <returns>Device Name</returns>
		private DsDevice GetDevice(int index, Guid CaptureCategory) {
			// Returns null when the category has no devices or the index lies outside 0 to
			// Length-1, so the default index of -1 yields no device.
			DsDevice o = null;
			DsDevice[] DsDevs = DsDevice.GetDevicesOfCat(CaptureCategory);
			if ((DsDevs != null) && (-1 < index) && (index < DsDevs.Length)) {
				o = DsDevs[index];
			}
			return o;
		}

		/// <summary>Get Device IBaseFilter object</summary>
		/// <param name="device">Device Name</param>
		/// <returns>Name Match Device's IBaseFilter</returns>
		private IBaseFilter GetCaptureFilter(DsDevice device) {
			IBaseFilter capFilter = null;
 			Guid iid = typeof(IBaseFilter).GUID;
			Object source = null;
			// Binding the device's moniker with the IBaseFilter interface id creates a filter
			// instance for that device.
			device.Mon.BindToObject(null, null, ref iid, out source);
			capFilter = (IBaseFilter)source;
			return capFilter;
		}

		/// <summary>Get Device IBaseFilter object</summary>
		/// <param name="index">Device Name index</param>
		/// <param name="CaptureCategory">Device Category</param>
		/// <returns>Name Match Device's IBaseFilter</returns>
		private IBaseFilter GetCaptureFilter(int index, Guid CaptureCategory) {
			// Does the same binding as the DsDevice overload but looks the device up by position
			// first. It returns null when GetDevice finds none, which leaves that capture branch
			// out of the graph.
			IBaseFilter capFilter = null;
			DsDevice DsDev = GetDevice(index, CaptureCategory);
			if (DsDev != null) {
 				Guid iid = typeof(IBaseFilter).GUID;
				Object source = null;
				DsDev.Mon.BindToObject(null, null, ref iid, out source);
				capFilter = (IBaseFilter)source;
			}
			return capFilter;
		}
		#region Start(Override Method Normal)
		/// <summary>Starts Recording</summary>
		/// <returns>error index</returns>
		public int Start() {
			// Returns -1 for a rejected setting; otherwise returns what the recording run returned
			// once ThrowExceptionForHR let it pass.
			int hr = 0;
			// An existing output file is refused rather than overwritten, and this is checked
			// before any graph is built.
			if (File.Exists(outputFile) == true) {
				Console.Error.WriteLine(outputFile + " is already Exist.");
				hr = -1;
			} else if (videoIndex == -1) {
				Console.Error.WriteLine("Video Capture Device is not selected.");
				hr = -1;
			} else if ((movieType == MovieType.asf) && (audioIndex == -1)) {
				Console.Error.WriteLine(MovieType.asf.ToString() + " need Audio Capture Device.");
				hr = -1;
			} else {
				// The private Start sets this flag only when msvideo1 preview fails to link the
				// Smart Tee to the renderer, with or without the color space converter.
				bool IsErrorColorSpaceConverter = false;
				try {
					// The private Start blocks until recording ends, so this call returns only
					// after Stop or after an early failure.
					hr = Start(IsUseColorSpaceConverter, ref IsErrorColorSpaceConverter);
					// Color Space Converter でエラーが出ていた場合は切り替えて再試行
					if (IsErrorColorSpaceConverter == true) {
						IsErrorColorSpaceConverter = false;
						// The retry runs once with the opposite converter setting.
						// IsUseColorSpaceConverter itself is not changed, so the next Start begins
						// with the same setting again.
						hr = Start(!IsUseColorSpaceConverter, ref IsErrorColorSpaceConverter);
						// ThrowExceptionForHR throws only for failure codes, so the 1 (S_FALSE)
						// left by a console-line stop passes through and is returned.
						DsError.ThrowExceptionForHR(hr);
					} else {
						DsError.ThrowExceptionForHR(hr);
					}
				} catch {
					// An exception thrown after the flag was set gets the same single retry with
					// the opposite setting.
					if (IsErrorColorSpaceConverter == true) {
						IsErrorColorSpaceConverter = false;
						hr = Start(!IsUseColorSpaceConverter, ref IsErrorColorSpaceConverter);
						DsError.ThrowExceptionForHR(hr);
					} else if (IsStop == false) {
						// An exception before the recording has ended, such as from a filter
						// that is not installed, is a failure too and is thrown on.
						throw;
					} else {
						// After the loop has ended, the exception is re-raised only if the local
						// hr holds a failure code; otherwise hr is returned.
						DsError.ThrowExceptionForHR(hr);
					}
				}
			}
			return hr;
		}
		#endregion Start(Override Method Normal)

		#region Start
		/// <summary>Starts Recording</summary>
		/// <param name="useColorSpaceConverter">use Color Space Converter</param>
		/// <param name="IsErrorColorSpaceConverter">Error Color Space Converter</param>
		/// <returns>error index</returns>
		private int Start(bool useColorSpaceConverter, ref bool IsErrorColorSpaceConverter) {
			// Removing the Filter
			// 既存に対応
			if (captureFilter != null) {
				// Releasing the previous capture filters and graph first lets Start run again, as
				// the converter retry does, without reusing filters from an earlier graph.
				Marshal.ReleaseComObject(captureFilter);
				captureFilter = null;
			}
			if (captureFilterAudio != null) {
				Marshal.ReleaseComObject(captureFilterAudio);
				captureFilterAudio = null;
			}
			if (graphBuilder != null) {
				Marshal.ReleaseComObject(graphBuilder);
				graphBuilder = null;
			}

			// Either filter is null when its index is -1 or out of range. A null audio filter
			// drops every audio branch below, and a null video filter skips all linking and
			// recording.
			captureFilter = GetCaptureFilter(videoIndex, FilterCategory.VideoInputDevice);
			captureFilterAudio = GetCaptureFilter(audioIndex, FilterCategory.AudioInputDevice);

			// GetCaptureGraphBuilder2 creates the fresh graphBuilder used below, so it must come
			// before SetFiltergraph and every AddFilter.
			ICaptureGraphBuilder2 captureGraphBuilder = GetCaptureGraphBuilder2();
			// Attaches the new graph to the capture builder. From here on, any non-zero HRESULT
			// returns at once and stays in _hr.
			_hr = captureGraphBuilder.SetFiltergraph(graphBuilder);
			if (_hr != 0) return _hr;

			if (captureFilter != null) {
				// Capture Filter add FilterGraph.
				_hr = graphBuilder.AddFilter(captureFilter, "Video Capture Device");
				if (_hr != 0) return _hr;
			}

			if (captureFilterAudio != null) {
				// Capture(Audio) Filter add FilterGraph.
				_hr = graphBuilder.AddFilter(captureFilterAudio, "Sound Capture Device");
				if (_hr != 0) return _hr;
			}

			// Only the filters that the chosen movieType and options need are created; the rest
			// stay null.
			IBaseFilter FilterCompressVideo = null;
			IBaseFilter MJPG = null;
			IBaseFilter FilterCompressAudio = null;
			IBaseFilter muxAVI = null;
			IBaseFilter aviDecompressor = null; 
			IBaseFilter muxMp4 = null;
			IBaseFilter muxWebM = null;
			IBaseFilter vp8 = null;
			IBaseFilter audioCompress = null;
			IBaseFilter audioCompressXiphVorbis = null;
			IBaseFilter DTVDVDAudioDecoder = null;
			IBaseFilter MpegAudioEncoder = null;
			IBaseFilter VideoMpeg1Encoder = null;
			IBaseFilter roxio_mux = null;
			IFileSinkFilter fileWriterMpeg1 = null;
			IFileSinkFilter2 fileWriter = null;
			AMMediaType videoMT = null;
			AMMediaType audioMT = null;
			// With vix_mp4 and no explicit choice, the video media index becomes -1, so the
			// compressor is probed from the capture pin. With MJPG that pin feeds MJPG instead, and
			// the index stays -2. This changes the field itself, so the setting carries over into
			// later calls.
			if ((videoMediaIndex == -2) && (movieType == MovieType.vix_mp4) && (IsUseMJPG == false)) {
				videoMediaIndex = -1;
			}
			// -2 means the graph negotiates the type and PinConnect copies the negotiated
			// connection type into this preallocated structure, which is freed at the end of the
			// method.
			if (videoMediaIndex == -2) {
				videoMT = new AMMediaType();
			}
			// The audio media type follows the same -2 rule; with an explicit index, PinConnect
			// instead stores the type it picked from the pin's enumeration.
			if (audioMediaIndex == -2) {
				audioMT = new AMMediaType();
			}

			// With IsUseMJPG, the MJPEG Decompressor sits right after the video capture filter,
			// and the video branches below read from it instead of from the device.
			if (IsUseMJPG == true) {
				// MJPG decompress add FilterGraph
				MJPG = GetFilter(CompressMJPEG, FilterCategory.LegacyAmFilterCategory);
				_hr = graphBuilder.AddFilter(MJPG, CompressMJPEG);
				if (_hr != 0) return _hr;
			}
			// Each format adds its video encoder, its muxer and, when an audio device was bound,
			// its audio encoder. asf adds nothing here because its writer is created and fed
			// directly later.
			switch (movieType) {
				case MovieType.msvideo1:
					// Video Compress add FilterGraph
					FilterCompressVideo = GetFilter(CompressMSVide1, FilterCategory.VideoCompressorCategory);
					_hr = graphBuilder.AddFilter(FilterCompressVideo, CompressVideoString);
					if (_hr != 0) return _hr;

					// Video Mux(AVI) add FilterGraph
					muxAVI = GetFilter(MuxAVI, FilterCategory.LegacyAmFilterCategory);
					_hr = graphBuilder.AddFilter(muxAVI, MuxAVI);
					if (_hr != 0) return _hr;

					if (captureFilterAudio != null) {
						// Audio Compress add FilterGraph
						FilterCompressAudio = GetFilter(CompressMSADPCM, FilterCategory.AudioCompressorCategory);
						_hr = graphBuilder.AddFilter(FilterCompressAudio, CompressAudioString);
						if (_hr != 0) return _hr;
					}
					break;
				case MovieType.vix_mp4:
					// Video Compress add FilterGraph
					FilterCompressVideo = GetFilter(CompressMp4Video, FilterCategory.VideoCompressorCategory);
					_hr = graphBuilder.AddFilter(FilterCompressVideo, CompressVideoString);
					if (_hr != 0) return _hr;

					// Mux add FilterGraph
					muxMp4 = GetFilter(MuxMp4, FilterCategory.LegacyAmFilterCategory);
					_hr = graphBuilder.AddFilter(muxMp4, MuxMp4);
					if (_hr != 0) return _hr;

					if (captureFilterAudio != null) {
						// Audio Compress add FilterGraph
						FilterCompressAudio = GetFilter(CompressMp4Audio, FilterCategory.AudioCompressorCategory);
						_hr = graphBuilder.AddFilter(FilterCompressAudio, CompressAudioString);
						if (_hr != 0) return _hr;
					}
					break;
				case MovieType.roxio_mpeg1:
					// Video Compress add FilterGraph
					VideoMpeg1Encoder = GetFilter(CompressMpeg1Video, FilterCategory.LegacyAmFilterCategory);
					_hr = graphBuilder.AddFilter(VideoMpeg1Encoder, CompressVideoString);
					if (_hr != 0) return _hr;

					// Video Mux(MPEG1) add FilterGraph
					roxio_mux = GetFilter(MuxMpeg1, FilterCategory.LegacyAmFilterCategory);
					_hr = graphBuilder.AddFilter(roxio_mux, MuxMpeg1);
					if (_hr != 0) return _hr;

					if (captureFilterAudio != null) {
						// Audio Compress add FilterGraph
						MpegAudioEncoder = GetFilter(CompressMpeg1Audio, FilterCategory.LegacyAmFilterCategory);
						_hr = graphBuilder.AddFilter(MpegAudioEncoder, CompressAudioString);
						if (_hr != 0) return _hr;
					}
					break;
				case MovieType.webm:
				// Both WebM variants share the VP8 encoder and the WebM muxer and differ only in
				// their audio chain.
				case MovieType.webm_xiph:
					// Video Mux add FilterGraph
					muxWebM = GetFilter(MuxWebM, FilterCategory.LegacyAmFilterCategory);
					_hr = graphBuilder.AddFilter(muxWebM, MuxWebM);
					if (_hr != 0) return _hr;

					// Video Compress add FilterGraph
					vp8 = GetFilter(CompressVP8, FilterCategory.VideoCompressorCategory);
					_hr = graphBuilder.AddFilter(vp8, CompressVideoString);
					if (_hr != 0) return _hr;

					switch (movieType) {
						case MovieType.webm:
							// Audio Compress add FilterGraph
							audioCompress = GetFilter(CompressWebMVorbis, FilterCategory.AudioCompressorCategory);
							_hr = graphBuilder.AddFilter(audioCompress, CompressAudioString);
							if (_hr != 0) return _hr;

							// For webm, audio passes through the MPEG-2 audio encoder and the
							// DTV-DVD audio decoder before the WebM Vorbis encoder. These filters
							// are added even when no audio device was bound.
							MpegAudioEncoder = GetFilter(CompressMpeg2Audio, FilterCategory.LegacyAmFilterCategory);
							_hr = graphBuilder.AddFilter(MpegAudioEncoder, CompressMpeg2Audio);
							if (_hr != 0) return _hr;

							DTVDVDAudioDecoder = GetFilter(CompressDTVDVDAudio, FilterCategory.LegacyAmFilterCategory);
							_hr = graphBuilder.AddFilter(DTVDVDAudioDecoder, CompressDTVDVDAudio);
							if (_hr != 0) return _hr;

							break;
						case MovieType.webm_xiph:
							// Audio Compress add FilterGraph
							audioCompressXiphVorbis = GetFilter(CompressXiphVorbis, FilterCategory.LegacyAmFilterCategory);
							_hr = graphBuilder.AddFilter(audioCompressXiphVorbis, CompressAudioString);
							if (_hr != 0) return _hr;
							break;
					}
					break;
			}

			IBaseFilter SmartTee = null;
			IBaseFilter VideoRenderer = null;

			// Preview adds a Smart Tee that splits the capture stream into a recording path and a
			// preview path, plus a video renderer that the preview form displays.
			if (IsPreview == true) {
				switch (movieType) {
					case MovieType.msvideo1:
					case MovieType.asf:
					case MovieType.vix_mp4:
					case MovieType.webm:
					case MovieType.webm_xiph:
					case MovieType.roxio_mpeg1:

						// Smart Tee add FilterGraph
						SmartTee = GetFilter(SmartTeeString, FilterCategory.LegacyAmFilterCategory);
						_hr = graphBuilder.AddFilter(SmartTee, SmartTeeString);
						if (_hr != 0) return _hr;
						// Every format except msvideo1 routes preview through the AVI
						// Decompressor; msvideo1 instead links the Smart Tee's preview pin to the
						// renderer through PinConnectWithColorSpaceConverter.
						switch (movieType) {
							case MovieType.asf:
							case MovieType.vix_mp4:
							case MovieType.webm:
							case MovieType.webm_xiph:
							case MovieType.roxio_mpeg1:
								aviDecompressor = GetFilter(CompressAVI, FilterCategory.LegacyAmFilterCategory);
								_hr = graphBuilder.AddFilter(aviDecompressor, CompressAVI);
								if (_hr != 0) return _hr;
								break;
						}
						break;
				}
				VideoRenderer = GetFilter(VideoRendererString, FilterCategory.LegacyAmFilterCategory);
				_hr = graphBuilder.AddFilter(VideoRenderer, VideoRendererString);
				if (_hr != 0) return _hr;
			}

			// Audio Capture connect

			if (captureFilterAudio != null) {
				// Audio is linked before video. asf has no case here because its audio capture pin
				// goes straight to the ASF writer further down.
				switch (movieType) {
					case MovieType.msvideo1:
						// audioMediaIndex chooses how the capture pin's format is set, and audioMT
						// receives the type that was used.
						_hr = PinConnect(captureGraphBuilder, captureFilterAudio, FilterCompressAudio, CaptureString, "", audioMediaIndex, ref audioMT);
						if (_hr != 0) return _hr;
						break;
					case MovieType.vix_mp4:
						_hr = PinConnect(captureGraphBuilder, captureFilterAudio, FilterCompressAudio, CaptureString, "", audioMediaIndex, ref audioMT);
						if (_hr != 0) return _hr;
						break;
					case MovieType.roxio_mpeg1:
						_hr = PinConnect(captureGraphBuilder, captureFilterAudio, MpegAudioEncoder, CaptureString, "", audioMediaIndex, ref audioMT);
						if (_hr != 0) return _hr;
						break;
					case MovieType.webm:
						_hr = PinConnect(captureGraphBuilder, captureFilterAudio, MpegAudioEncoder, CaptureString, "", audioMediaIndex, ref audioMT);
						if (_hr != 0) return _hr;

						// These two webm links use the plain overload, whose intelligent connect
						// may insert further filters between each pair.
						_hr = PinConnect(captureGraphBuilder, MpegAudioEncoder, DTVDVDAudioDecoder, "", "");
						if (_hr != 0) return _hr;

						_hr = PinConnect(captureGraphBuilder, DTVDVDAudioDecoder, audioCompress, "", "");
						if (_hr != 0) return _hr;
						break;
					case MovieType.webm_xiph:
						_hr = PinConnect(captureGraphBuilder, captureFilterAudio, audioCompressXiphVorbis, CaptureString, "", audioMediaIndex, ref audioMT);
						if (_hr != 0) return _hr;
						break;
				}
			}

			if (captureFilter != null) {
				if (IsUseMJPG == true) {
					// The device connects to MJPG using the chosen video media index, so videoMT
					// describes the camera's output format, not the decompressed one.
					_hr = PinConnect(captureGraphBuilder, captureFilter, MJPG, "", "", videoMediaIndex, ref videoMT);
					if (_hr != 0) return _hr;
				}
				switch (movieType) {
					case MovieType.msvideo1:
						if (IsPreview == true) {
							if (IsUseMJPG == true) {
								_hr = PinConnect(captureGraphBuilder, MJPG, SmartTee, "", "");
							} else {
								_hr = PinConnect(captureGraphBuilder, captureFilter, SmartTee, "", "", videoMediaIndex, ref videoMT);
							}
							if (_hr != 0) return _hr;

							// The Smart Tee's Capture pin feeds the compressor here, and its
							// Preview pin feeds the renderer in the next step.
							_hr = PinConnect(captureGraphBuilder, SmartTee, FilterCompressVideo, CaptureString, "");
							if (_hr != 0) return _hr;
							_hr = PinConnectWithColorSpaceConverter(useColorSpaceConverter, graphBuilder, captureGraphBuilder, SmartTee, VideoRenderer, PreviewString, "");
							// Only this failure marks the converter error, which makes the public
							// Start rebuild the whole graph with the opposite converter setting.
							if (_hr != 0) {
								IsErrorColorSpaceConverter = true;
								return _hr;
							}
						} else {
							if (IsUseMJPG == true) {
								_hr = PinConnect(captureGraphBuilder, MJPG, FilterCompressVideo, "", "");
							} else {
								_hr = PinConnect(captureGraphBuilder, captureFilter, FilterCompressVideo, "", "", videoMediaIndex, ref videoMT);
							}
							if (_hr != 0) return _hr;
						}
						// The AVI muxer's pins are addressed by name: video goes to Input 01, and
						// audio goes to Input 02 later.
						_hr = PinConnect(captureGraphBuilder, FilterCompressVideo, muxAVI, "", "Input 01");
						if (_hr != 0) return _hr;

						break;
					// Without preview, asf links nothing here; its video is connected directly to
					// the ASF writer when the writer is created.
					case MovieType.asf:
						if (IsPreview == true) {
							if (IsUseMJPG == true) {
								_hr = PinConnect(captureGraphBuilder, MJPG, SmartTee, "", "");
							} else {
								_hr = PinConnect(captureGraphBuilder, captureFilter, SmartTee, "", "", videoMediaIndex, ref videoMT);
							}
							if (_hr != 0) return _hr;

							_hr = PinConnect(captureGraphBuilder, SmartTee, aviDecompressor, PreviewString, "");
							if (_hr != 0) return _hr;

							_hr = PinConnect(captureGraphBuilder, aviDecompressor, VideoRenderer, "", "");
							if (_hr != 0) return _hr;
						}
						break;
					case MovieType.vix_mp4:
						// With index -1, this first call only probes. PinConnect tries the capture
						// pin's types in order, keeps the first one the compressor accepts in
						// videoMT, and disconnects again, so the following call reconnects with
						// exactly that type.
						if (videoMediaIndex == -1) {
							_hr = PinConnect(captureGraphBuilder, captureFilter, FilterCompressVideo, "", "", videoMediaIndex, ref videoMT);
							if (_hr != 0) return _hr;
						}

						if (IsPreview == true) {
							if (IsUseMJPG == true) {
								_hr = PinConnect(captureGraphBuilder, MJPG, SmartTee, "", "");
							} else {
								_hr = PinConnect(captureGraphBuilder, captureFilter, SmartTee, "", "", videoMediaIndex, ref videoMT);
							}
							if (_hr != 0) return _hr;

							_hr = PinConnect(captureGraphBuilder, SmartTee, FilterCompressVideo, CaptureString, "");
							if (_hr != 0) return _hr;

							_hr = PinConnect(captureGraphBuilder, SmartTee, aviDecompressor, PreviewString, "");
							if (_hr != 0) return _hr;

							_hr = PinConnect(captureGraphBuilder, aviDecompressor, VideoRenderer, "", "");
							if (_hr != 0) return _hr;
						} else {
							if (IsUseMJPG == true) {
								_hr = PinConnect(captureGraphBuilder, MJPG, FilterCompressVideo, "", "");
							} else {
								_hr = PinConnect(captureGraphBuilder, captureFilter, FilterCompressVideo, "", "", videoMediaIndex, ref videoMT);
							}
							if (_hr != 0) return _hr;
						}
						// The stored type's subtype is replaced before the compressor-to-muxer
						// link. With index -1, PinConnect connects using videoMT as given; with
						// -2, the negotiated connection type overwrites it instead.
						videoMT.subType = new Guid("3334504D-0000-0010-8000-00AA00389B71");
						_hr = PinConnect(captureGraphBuilder, FilterCompressVideo, muxMp4, "", "", videoMediaIndex, ref videoMT);
						if (_hr != 0) return _hr;
						break;
					case MovieType.roxio_mpeg1:
						if (IsPreview == true) {
							if (IsUseMJPG == true) {
								_hr = PinConnect(captureGraphBuilder, MJPG, SmartTee, "", "");
							} else {
								_hr = PinConnect(captureGraphBuilder, captureFilter, SmartTee, "", "", videoMediaIndex, ref videoMT);
							}
							if (_hr != 0) return _hr;

							_hr = PinConnect(captureGraphBuilder, SmartTee, VideoMpeg1Encoder, CaptureString, "");
							if (_hr != 0) return _hr;

							_hr = PinConnect(captureGraphBuilder, SmartTee, aviDecompressor, PreviewString, "");
							if (_hr != 0) return _hr;

							_hr = PinConnect(captureGraphBuilder, aviDecompressor, VideoRenderer, "", "");
							if (_hr != 0) return _hr;
						} else {
							if (IsUseMJPG == true) {
								_hr = PinConnect(captureGraphBuilder, MJPG, VideoMpeg1Encoder, "", "");
							} else {
								_hr = PinConnect(captureGraphBuilder, captureFilter, VideoMpeg1Encoder, "", "", videoMediaIndex, ref videoMT);
							}
							if (_hr != 0) return _hr;
						}

						// The Roxio muxer's inputs are named Video and Audio; the WebM muxer's
						// inputs are named video and audio in lower case.
						_hr = PinConnect(captureGraphBuilder, VideoMpeg1Encoder, roxio_mux, "", "Video");
						if (_hr != 0) return _hr;
						break;
					case MovieType.webm:
					case MovieType.webm_xiph:
						if (IsPreview == true) {
							if (IsUseMJPG == true) {
								_hr = PinConnect(captureGraphBuilder, MJPG, SmartTee, "", "");
							} else {
								_hr = PinConnect(captureGraphBuilder, captureFilter, SmartTee, "", "", videoMediaIndex, ref videoMT);
							}
							if (_hr != 0) return _hr;

							_hr = PinConnect(captureGraphBuilder, SmartTee, aviDecompressor, PreviewString, "");
							if (_hr != 0) return _hr;

							_hr = PinConnect(captureGraphBuilder, aviDecompressor, VideoRenderer, "", "");
							if (_hr != 0) return _hr;

							_hr = PinConnect(captureGraphBuilder, SmartTee, vp8, CaptureString, "");
							if (_hr != 0) return _hr;
						} else {
							if (IsUseMJPG == true) {
								_hr = PinConnect(captureGraphBuilder, MJPG, vp8, "", "");
							} else {
								_hr = PinConnect(captureGraphBuilder, captureFilter, vp8, "", "", videoMediaIndex, ref videoMT);
							}
							if (_hr != 0) return _hr;
						}
						_hr = PinConnect(captureGraphBuilder, vp8, muxWebM, "", "video");
						if (_hr != 0) return _hr;
						break;

				}
				// Each format's audio encoder output goes to its muxer only when an audio device
				// was bound, matching the earlier capture-to-encoder link.
				if (captureFilterAudio != null) {
					switch (movieType) {
						case MovieType.msvideo1:
							_hr = PinConnect(captureGraphBuilder, FilterCompressAudio, muxAVI, "", "Input 02");
							if (_hr != 0) return _hr;
							break;
						case MovieType.vix_mp4:
							_hr = PinConnect(captureGraphBuilder, FilterCompressAudio, muxMp4, "", "");
							if (_hr != 0) return _hr;
							break;
						case MovieType.roxio_mpeg1:
							_hr = PinConnect(captureGraphBuilder, MpegAudioEncoder, roxio_mux, "", "Audio");
							if (_hr != 0) return _hr;
							break;
						case MovieType.webm:
						case MovieType.webm_xiph:
							switch (movieType) {
								case MovieType.webm:
									_hr = PinConnect(captureGraphBuilder, audioCompress, muxWebM, "", "audio");
									if (_hr != 0) return _hr;
									break;
								case MovieType.webm_xiph:
									_hr = PinConnect(captureGraphBuilder, audioCompressXiphVorbis, muxWebM, "", "audio");
									if (_hr != 0) return _hr;
									break;
							}
							break;
					}
				}

				// The File writer and the ASF writer receive a type with Null major type and
				// subtype in SetFileName; the Roxio writer instead takes its type from the muxer.
				// The file name is always set before AddFilter.
				AMMediaType filevideoMT = new AMMediaType();
				switch (movieType) {
					case MovieType.msvideo1:
					case MovieType.vix_mp4:
					case MovieType.webm:
					case MovieType.webm_xiph:
						// FileWriter add FilterGraph
						fileWriter = (IFileSinkFilter2)GetFilter(FileWriterString, FilterCategory.LegacyAmFilterCategory);

						filevideoMT.majorType = MediaType.Null;
						filevideoMT.subType = MediaSubType.Null;
						_hr = fileWriter.SetFileName(outputFile, filevideoMT);
						if (_hr != 0) return _hr;

						_hr = graphBuilder.AddFilter((IBaseFilter)fileWriter, FileWriterString);
						if (_hr != 0) return _hr;

						switch (movieType) {
							case MovieType.msvideo1:
								// The AVI muxer's output pin is named AVI Out; the other muxers
								// are linked from their first unconnected output pin.
								_hr = PinConnect(captureGraphBuilder, muxAVI, (IBaseFilter)fileWriter, "AVI Out", "");
								if (_hr != 0) return _hr;
								break;
							case MovieType.vix_mp4:
								_hr = PinConnect(captureGraphBuilder, muxMp4, (IBaseFilter)fileWriter, "", "");
								if (_hr != 0) return _hr;
								break;
							case MovieType.webm:
							case MovieType.webm_xiph:
								_hr = PinConnect(captureGraphBuilder, muxWebM, (IBaseFilter)fileWriter, "", "");
								if (_hr != 0) return _hr;
								break;
						}
						break;
					case MovieType.roxio_mpeg1:
						// FileWriter add FilterGraph
						fileWriterMpeg1 = (IFileSinkFilter)GetFilter(WriterMpeg1, FilterCategory.LegacyAmFilterCategory);

						IPin muxOutPin;
						IEnumMediaTypes mt;
						AMMediaType[] mType = new AMMediaType[1];

						// The Roxio writer's file type comes from the muxer: the first media type
						// on the muxer's first unconnected output pin supplies the major type and
						// subtype passed to SetFileName.
						captureGraphBuilder.FindPin(roxio_mux, PinDirection.Output, null, null, true, 0, out muxOutPin);
						muxOutPin.EnumMediaTypes(out mt);
						mt.Next(1, mType, IntPtr.Zero);

						AMMediaType rmt = mType[0];
						filevideoMT.majorType = rmt.majorType;
						filevideoMT.subType = rmt.subType;
						_hr = fileWriterMpeg1.SetFileName(outputFile, filevideoMT);
						if (_hr != 0) return _hr;

						_hr = graphBuilder.AddFilter((IBaseFilter)fileWriterMpeg1, WriterMpeg1);
						if (_hr != 0) return _hr;

						_hr = PinConnect(captureGraphBuilder, roxio_mux, (IBaseFilter)fileWriterMpeg1, "", "");
						if (_hr != 0) return _hr;
						break;
					case MovieType.asf:
						// FileWriter add FilterGraph
						IBaseFilter asfWriter = GetFilter("WM ASF Writer", FilterCategory.LegacyAmFilterCategory);
						fileWriter = (IFileSinkFilter2)asfWriter;

						AMMediaType av = new AMMediaType();
						av.majorType = MediaType.Null;
						av.subType = MediaSubType.Null;
						_hr = fileWriter.SetFileName(outputFile, av);
						if (_hr != 0) return _hr;

						_hr = graphBuilder.AddFilter(asfWriter, "WMV File Writer");
						if (_hr != 0) return _hr;

						if (captureFilterAudio != null) {
							_hr = PinConnect(captureGraphBuilder, captureFilterAudio, asfWriter, CaptureString, "Audio Input 01", audioMediaIndex, ref audioMT);
							if (_hr != 0) return _hr;
						}

						if (IsPreview == true) {
							// With preview, the Smart Tee's Capture pin feeds the writer, while
							// its Preview pin already feeds the decompressor and the renderer.
							_hr = PinConnect(captureGraphBuilder, SmartTee, asfWriter, CaptureString, "Video Input 01");
							if (_hr != 0) return _hr;
						} else {
							if (IsUseMJPG == true) {
								_hr = PinConnect(captureGraphBuilder, MJPG, asfWriter, "", "Video Input 01");
							} else {
								_hr = PinConnect(captureGraphBuilder, captureFilter, asfWriter, "", "Video Input 01", videoMediaIndex, ref videoMT);
							}
							if (_hr != 0) return _hr;
						}
						break;
				}

				// The summary uses videoMT as PinConnect filled it, and strips the padding spaces
				// for this one-line console output.
				string videoInfo = GetMediaTypeStr(videoMT);
				Console.WriteLine("Video is (" + (dsCommon.MediaTypeStr(videoMT.subType)) + ") " + videoInfo.Replace(" ", ""));
				string audioInfo = "";
				// Audio is described only when an audio index other than -1 was set.
				if (-1 < audioIndex) {
					audioInfo = GetMediaTypeStr(audioMT);
					Console.WriteLine("Audio is " + audioInfo.Replace(" ", ""));
				}

				if (IsPreview == true) {
					// The preview form receives the graph and this instance. The video window
					// becomes a child of the form, placed below PreviewHeight and filling the
					// client area under it.
					form = new PreviewForm(this.graphBuilder, this, audioIndex);

					_hr = form.videoWindow.put_Owner(form.Handle);									// 親ウィンドウ
					if (_hr != 0) return _hr;
					_hr = form.videoWindow.put_WindowStyle(WindowStyle.Child | WindowStyle.ClipChildren);// ウィンドウスタイル
					if (_hr != 0) return _hr;
					_hr = form.videoWindow.SetWindowPosition(0, form.PreviewHeight, form.ClientSize.Width, form.GetClientHeight);
					if (_hr != 0) return _hr;
					form.EqualSize();

					form.SetCaptureInfo(videoInfo, audioInfo);

					// The form gets the same recording limit as the console loop.
					form.MaxCount = RecodingTime;

					// Any position and size stored in formX, formY, formW and formH by earlier
					// SetPreview calls are applied now that the form exists.
					SetPreviewLocation(formX, formY);
					SetPreviewSize(formW, formH);
					form.Visible = true;
				}

				// For every format except vix_mp4 and roxio_mpeg1, the graph is cued, run, paused
				// and left for 500 ms before the final Run. 0 (S_OK) and 1 (S_FALSE) count as
				// success at each step.
				switch (movieType) {
					case MovieType.vix_mp4:
					case MovieType.roxio_mpeg1:
						break;
					default:
						_hr = ((IMediaControl)graphBuilder).StopWhenReady();
						if (_hr != 0 && _hr != 1) {	// S_OK or S_FALSE
							return _hr;
						}

						_hr = ((IMediaControl)graphBuilder).Run();
						if (_hr != 0 && _hr != 1) {	// S_OK or S_FALSE
							return _hr;
						}

		                _hr = ((IMediaControl)graphBuilder).Pause();
						if (_hr != 0 && _hr != 1) {	// S_OK or S_FALSE
							return _hr;
						}
						System.Threading.Thread.Sleep(500); // as the preventation of failure to start recording.
						break;
				}

				// Recoding Start
				_hr = ((IMediaControl)graphBuilder).Run();
				if (_hr != 0 && _hr != 1)	// S_OK or S_FALSE
					return _hr;
				// count holds whole seconds elapsed and advances once per one-second sleep.
				uint count = 0;
				// IsStop is cleared before the console task starts, so any console line read from
				// now on ends the loop through ForceStop.
				IsStop = false;
				// A background task waits for one console line; reading it calls ForceStop, which
				// sets IsStop and stores 1 in _hr.
				Task.Factory.StartNew(() => { System.Console.ReadLine(); this.ForceStop(); });
				// RecodingTime is in seconds; 0 records until a console line is read.
				if (0 < RecodingTime) {
					Console.Error.WriteLine("Recording Time is " + PreviewForm.CalcTime(RecodingTime));
				}
				Console.Error.WriteLine("Press Return and Exit");
				do {
					// DoEvents keeps the preview form responsive while this thread waits in the
					// loop.
					Application.DoEvents();
					// With RecodingTime 3, count reaches 1, 2 and 3 over three one-second sleeps.
					// The fourth pass sees 3 <= 3 and stops with _hr set to 0.
					if ((0 != RecodingTime) && (RecodingTime <= count)) {
						IsStop = true;
						_hr = 0;
					} else {
						if (0 != RecodingTime) {
							count++;
							Console.Error.Write(PreviewForm.CalcTime(count) + "\r");
						}
						System.Threading.Thread.Sleep(1000);
					}
				} while(IsStop == false);
				// Stop halts and releases the graph and both capture filters before the media
				// types are freed.
				Stop();
			}

			// Only the structures allocated for index -2 are freed here; with an explicit or
			// probed index, the media type came from the pin enumeration.
			if (videoMediaIndex == -2) {
				DsUtils.FreeAMMediaType(videoMT);
			}
			if (audioMediaIndex == -2) {
				DsUtils.FreeAMMediaType(audioMT);
			}
			// hr here is the property, so after recording the caller receives _hr: 0 after a timed
			// stop or 1 after ForceStop.
			return hr;
		}
		#endregion Start

		#region ForceStop
		/// <summary>thread force shutdown</summary>
		public void ForceStop() {
			// Only sets flags. The recording loop notices IsStop within about a second and calls
			// Stop itself, and the 1 (S_FALSE) tells a console stop apart from a timed one, which
			// leaves 0.
			IsStop = true;
			_hr = 1;
		}
		#endregion ForceStop

		#region FilterGraph
		/// <summary>FilterGraph object create</summary>
		/// <returns>ICaptureGraphBuilder2 object</returns>
		private ICaptureGraphBuilder2 GetCaptureGraphBuilder2() {
			// Each call creates a new filter graph, stores it in graphBuilder and returns a new
			// capture builder; a caller that builds a graph attaches the two with SetFiltergraph.
			FilterGraph Graph = new FilterGraph();
			// Set the preferred interface to IGraphBuilder
			graphBuilder = (IGraphBuilder)Graph;

			return (ICaptureGraphBuilder2)new CaptureGraphBuilder2();
		}
		#endregion FilterGraph

		#region Pin Connect
		/// <summary>
		/// A non-empty pinName is looked up by pin identifier through the filter's FindPin;
		/// otherwise the capture builder returns the first unconnected pin in the given direction.
		/// The HRESULT is returned, and pin stays null unless a lookup succeeds.
		/// </summary>
		private int GetPin(ICaptureGraphBuilder2 captureGraphBuilder, IBaseFilter filter, string pinName, PinDirection direction, out IPin pin) {
			pin = null;
			int hr = 0;

			if ((pinName != null) && (pinName != string.Empty) && (0 < pinName.Length)) {
				// 指定されたピンを取得する
				hr = filter.FindPin(pinName, out pin);
			} else {
				// directionで指定されたピンリストの一番最初のピンを取得する
				hr = captureGraphBuilder.FindPin(filter, direction, null, null, true, 0, out pin);
			}
			return hr;
		}

		/// <summary>Capture Device's Filter connect Capture Filter,Mux Filter</summary>
		/// <param name="captureGraphBuilder">ICaptureGraphBuilder2 object</param>
		/// <param name="srcFilter">source filter</param>
		/// <param name="distFilter">delivered filter</param>
		/// <param name="srcName">device filter pin name</param>
		/// <param name="distName">dest filter pin name</param>
		/// <param name="mediaIndex">use media type index</param>
		/// <param name="mediaType">use media type</param>
		private int PinConnect(ICaptureGraphBuilder2 captureGraphBuilder, IBaseFilter srcFilter, IBaseFilter distFilter
 				, string srcName, string distName, int mediaIndex, ref AMMediaType mediaType) {
			// mediaIndex picks the mode. -2 lets the graph connect and copies the negotiated type
			// into mediaType; -1 with a given mediaType connects with exactly that type; -1
			// without one probes the enumerated types; 0 or more connects with the type at that
			// enumeration position.
			int hr = -1;
			IPin pSrc;

			hr = GetPin(captureGraphBuilder, srcFilter, srcName, PinDirection.Output, out pSrc);
			if (hr != 0) {
				return hr;
			}

			IPin pIn;
			IEnumMediaTypes pEnum; 
			AMMediaType[] mType = new AMMediaType[1];
			int lng;
			switch (mediaIndex) {
				case -2:
					hr = PinConnect(captureGraphBuilder, srcFilter, distFilter, srcName, distName);
					if (hr == 0) {
						// ConnectionMediaType fills the caller's preallocated structure, which is
						// why Start allocates one for index -2.
						hr = pSrc.ConnectionMediaType(mediaType);
					}
					break;
				default:
					hr = GetPin(captureGraphBuilder, distFilter, distName, PinDirection.Input, out pIn);
					if (hr != 0) {
						return hr;
					}

					mType = new AMMediaType[1];
					hr = pSrc.EnumMediaTypes(out pEnum);
					if (hr != 0) {
						return hr;
					}
					// This is the second call of the vix_mp4 probe: the type found by the first
					// call is used directly.
					if ((mediaIndex == -1) && (mediaType != null)) {
						hr = pSrc.Connect(pIn, mediaType);
					} else {
						lng = 0;
						do {
							hr = pEnum.Next(1, mType, IntPtr.Zero);
							if (mType[0] != null) {
								// The probe tries each type in turn. The first accepted type is
								// stored in mediaType and both pins are disconnected, leaving the
								// real link to a later call; a rejected type clears hr so the loop
								// goes on.
								if (-1 == mediaIndex) { // Video only
									if (mediaType == null) {
										hr = pSrc.Connect(pIn, mType[0]);
										if (0 == hr) {
											mediaType = mType[0];
											hr = pSrc.Disconnect();
											if (hr != 0) {
												break;
											}
											hr = pIn.Disconnect();
											break;
										} else {
											hr = 0;
											lng++;
										}
									}
								} else {
									// For index 2 the third fetched type is chosen: lng counts 0,
									// 1, 2 over the non-null types, and the match is connected and
									// returned in mediaType.
									if (lng == mediaIndex) {
										hr = pSrc.Connect(pIn, mType[0]);
										mediaType = mType[0];
										break;
									} else {
										lng++;
									}
								}
							}
						} while ((hr == 0) && (mType[0] != null));
					}
					break;
			}

			// If the enumeration runs out before the index is reached, Next's non-zero result ends
			// the loop and is returned, and callers treat it as a failure.
			return hr;
		}

		/// <summary>Capture Device's Filter connect Capture Filter,Mux Filter</summary>
		/// <param name="captureGraphBuilder">ICaptureGraphBuilder2 object</param>
		/// <param name="srcFilter">source filter</param>
		/// <param name="distFilter">delivered filter</param>
		/// <param name="srcName">device filter pin name</param>
		/// <param name="distName">dest filter pin name</param>
		private int PinConnect(ICaptureGraphBuilder2 captureGraphBuilder, IBaseFilter srcFilter, IBaseFilter distFilter, string srcName, string distName) {
			// Links two filters through graphBuilder.Connect, which is intelligent connect and may
			// add intermediate filters; it works on whatever graph the field currently holds. A
			// failed pin lookup returns its HRESULT without connecting, and exceptions are
			// rethrown.
			int hr;

			IPin pSrc = null;
			IPin pIn = null;
			try {
				hr = GetPin(captureGraphBuilder, srcFilter, srcName, PinDirection.Output, out pSrc);
  				if (hr == 0) {
					try {
						hr = GetPin(captureGraphBuilder, distFilter, distName, PinDirection.Input, out pIn);
 						if (hr == 0) {
							try {
								hr = graphBuilder.Connect(pSrc, pIn);
							} catch (Exception e) {
								throw e;
							}
						}
					}catch (Exception e) {
						throw e;
					}
				}
			}catch (Exception e) {
				throw e;
			}
			return hr;
		}
		
		/// <summary>Capture Device's Filter connect Capture Filter,Mux Filter with Color Space Converter connect</summary>
		/// <param name="useColorSpaceConverter">use Color Space Converter</param>
		/// <param name="graphBuilder">IGraphBuilder object</param>
		/// <param name="captureGraphBuilder">ICaptureGraphBuilder2 object</param>
		/// <param name="srcFilter">source filter</param>
		/// <param name="distFilter">delivered filter</param>
		/// <param name="srcName">device filter pin name</param>
		/// <param name="distName">dest filter pin name</param>
		private int PinConnectWithColorSpaceConverter(bool useColorSpaceConverter, IGraphBuilder graphBuilder, ICaptureGraphBuilder2 captureGraphBuilder
 				, IBaseFilter srcFilter, IBaseFilter distFilter
 				, string srcName, string distName) {

			// With the converter off, this is a plain PinConnect whose exceptions are discarded,
			// which leaves hr at 0. With it on, a Color Space Converter is added between source
			// and destination, and the first non-zero HRESULT stops the chain and is returned.
			int hr = 0;
			try {
				if (useColorSpaceConverter == false) {
					try {
						hr = PinConnect(captureGraphBuilder, srcFilter, distFilter, srcName, distName);
					} catch {}
				} else {
					IBaseFilter captureFilterCSC = GetFilter("Color Space Converter", FilterCategory.LegacyAmFilterCategory);
					hr = graphBuilder.AddFilter(captureFilterCSC, "Color Space Converter");

					if (hr == 0) {
						// Empty pin names mean the converter is entered through its first
						// unconnected input and left through its first unconnected output.
						hr = PinConnect(captureGraphBuilder, srcFilter, captureFilterCSC, srcName, "");
						if (hr == 0) {
							hr = PinConnect(captureGraphBuilder, captureFilterCSC, distFilter, "", distName);
						}
					}
				}
			} catch (Exception e) {
				throw e;
			}
			return hr;
		}
		#endregion Pin Connect

		#region Device Name
		/// <summary>Get filter file name</summary>
		/// <param name="filtername">Filter name</param>
		/// <param name="filterCategory">Filter name Category</param>
		/// <returns></returns>
		private IBaseFilter GetFilter(string filtername, Guid filterCategory) {
			// Walks the category's devices and binds the first one whose friendly name equals
			// filtername exactly, case included. The result is null when nothing matches or any
			// step throws.
			IBaseFilter ret = null;
			try {

				DsDevice[] DsDevs = DsDevice.GetDevicesOfCat(filterCategory);

				for (int i = 0; i < DsDevs.Length; i++) {
					//Name compare;
					if (filtername == DsDevs[i].Name) {
						//Filter instance create
						Guid iid = typeof(IBaseFilter).GUID;
						Object source = null;
						DsDevs[i].Mon.BindToObject(null, null, ref iid, out source);
						ret = (IBaseFilter)source;
						break;
					}
				}
			} catch { // nearly error routine
			}
			return ret;
		}
		#endregion Device Name

		#region Stop()
		/// <summary>Stop Filter Graph Builder</summary>
		public void Stop() {
			// Does nothing when no graph exists. A failed Stop throws before anything is released;
			// otherwise the graph and both capture filters are released and cleared, so a later
			// Start builds from scratch.
			if (graphBuilder != null) {
				// stop the filter graph
				int hr = ((IMediaControl)graphBuilder).Stop();

				DsError.ThrowExceptionForHR(hr);

				Marshal.ReleaseComObject(graphBuilder);
				graphBuilder = null;
				if (captureFilter != null) {
					Marshal.ReleaseComObject(captureFilter);
					captureFilter = null;
				}

				if (captureFilterAudio != null) {
					Marshal.ReleaseComObject(captureFilterAudio);
					captureFilterAudio = null;
				}
			}
		}
		#endregion Stop()

		#region set function
		/// <summary>if x or y is not less than 1, return Size of new size</summary>
		/// <param name="x">Width</param>
		/// <param name="y">Height</param>
		/// <param name="s">default value</param>
		/// <returns>check value</returns>
		private Size SetSize(int x, int y, Size s) {
			// Only positive values replace the matching part of s, so SetSize(0, 300, 640x480)
			// gives 640x300. Positions pass through here as a Size too, so a coordinate of 0 or
			// less keeps the current one.
			if (0 < x) {
				s.Width = x;
			}
			if (0 < y) {
				s.Height = y;
			}
			return s;
		}

		/// <summary>preview screen position</summary>
		/// <param name="x">X</param>
		/// <param name="y">Y</param>
		public void SetPreviewLocation(int x, int y) {
			// preview Location set
			if ((x != -1) || (y != -1)) {
				// Before the form exists, the values are stored, even a -1 on one axis, and
				// applied in Start; -1 on both axes changes nothing.
				if (form == null) {
					formX = x;
					formY = y;
				} else {
					// With a form present, its current location is turned into a Size so that
					// SetSize overrides only the positive coordinates.
					Point p = new Point(this.SetSize(x, y, new Size(form.Location)));
					form.Location = p;
				}
			}
		}
		/// <summary>preview screen size</summary>
		/// <param name="x">Width</param>
		/// <param name="y">Height</param>
		public void SetPreviewSize(int x, int y) {
			// preview Size set
			if ((x != -1) || (y != -1)) {
				// Follows the same rule as SetPreviewLocation: values are stored until Start
				// creates the form, after which only a positive width or height replaces the
				// form's current size.
				if (form == null) {
					formW = x;
					formH = y;
				} else {
					form.Size = SetSize(x, y, form.Size);
				}
			}
		}
		#endregion set function
		#endregion public method

	}
}
