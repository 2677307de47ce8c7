// Stand-in for DirectShowLib, the .NET wrapper of DirectShow (Windows' media framework with its
// capture devices and codec filters), which these machines lack. The catalogue of what is
// installed: one video and one audio capture device, and the filters that the program looks up.
using System;
using System.Collections.Generic;

namespace DirectShowLib {
	/// <summary>Makes the filter of a device, a new one on every bind.</summary>
	public class Moniker {
		private readonly Func<object> create;

		internal Moniker(Func<object> create) {
			this.create = create;
		}

		public void BindToObject(object pbc, object pmkToLeft, ref Guid riidResult, out object ppvResult) {
			ppvResult = create();
		}
	}

	/// <summary>A device or filter of the catalogue</summary>
	public class DsDevice {
		/// <summary>What is installed, the devices and filters of each category; a test may change it.</summary>
		public static readonly Dictionary<Guid, List<DsDevice>> Installed = Catalogue();

		public string Name { get; private set; }
		public Guid ClassID { get; private set; }
		public Moniker Mon { get; private set; }

		public DsDevice(string name, Func<object> create) {
			Name = name;
			ClassID = Ids.Named("CLSID." + name);
			Mon = new Moniker(create);
		}

		public static DsDevice[] GetDevicesOfCat(Guid FilterCategory) {
			List<DsDevice> devices;
			return Installed.TryGetValue(FilterCategory, out devices) ? devices.ToArray() : new DsDevice[0];
		}

		private static Dictionary<Guid, List<DsDevice>> Catalogue() {
			Dictionary<Guid, List<DsDevice>> c = new Dictionary<Guid, List<DsDevice>>();
			Guid legacy = FilterCategory.LegacyAmFilterCategory;
			string[] input = { "Input" };
			Func<object> video = () => new Filter(MediaType.Video, Guid.Empty, input, "Output");
			Func<object> audio = () => new Filter(MediaType.Audio, Guid.Empty, input, "Output");

			Add(c, FilterCategory.VideoInputDevice, () => new Filter(new List<AMMediaType> {
				Video(MediaSubType.YUY2, 640, 480, 16, 30),
				Video(MediaSubType.MJPG, 1280, 720, 24, 30),
				Video(MediaSubType.RGB24, 320, 240, 24, 15) }), "Stand-in Video Capture");
			Add(c, FilterCategory.AudioInputDevice, () => new Filter(new List<AMMediaType> {
				Audio(2, 16, 44100),
				Audio(1, 16, 22050) }), "Stand-in Audio Capture");

			Add(c, FilterCategory.VideoCompressorCategory, video, "Microsoft Video 1", "3ivx MPEG-4 Video Encoder", "WebM VP8 Encoder Filter");
			Add(c, FilterCategory.AudioCompressorCategory, audio, "Microsoft ADPCM", "3ivx MPEG-4 Audio Encoder", "WebM Vorbis Encoder Filter");
			Add(c, legacy, video, "AVI Decompressor", "Color Space Converter", "3ivx MPEG-4 Video Encoder", "Roxio MPEG1 Encoder", "WebM VP8 Encoder Filter");
			Add(c, legacy, audio, "3ivx MPEG-4 Audio Encoder", "Roxio MPEG1 Audio Encoder", "Microsoft MPEG-2 Audio Encoder", "Microsoft DTV-DVD Audio Decoder", "Xiph.Org Vorbis Encoder");
			Add(c, legacy, () => new Filter(MediaType.Video, MediaSubType.MJPG, input, "Output"), "MJPEG Decompressor");
			Add(c, legacy, () => new Filter(MediaType.Video, Guid.Empty, input, "Capture", "Preview"), "Smart Tee");
			Add(c, legacy, () => new Filter(MediaType.Video, Guid.Empty, input) { IsRenderer = true }, "Video Renderer");
			Add(c, legacy, () => new Filter(Guid.Empty, Guid.Empty, new string[] { "Input 01", "Input 02" }, "AVI Out"), "AVI Mux");
			Add(c, legacy, () => new Filter(Guid.Empty, Guid.Empty, new string[] { "Input 1", "Input 2" }, "Output"), "3ivx MPEG-4 Media Muxer");
			Add(c, legacy, () => new Filter(Guid.Empty, Guid.Empty, new string[] { "Video", "Audio" }, "Output"), "Roxio MPEG1 Muxer");
			Add(c, legacy, () => new Filter(Guid.Empty, Guid.Empty, new string[] { "video", "audio" }, "Output"), "WebM Muxer Filter");
			Add(c, legacy, () => new FileSink("Input"), "File writer", "ROXIO MPEG Writer");
			Add(c, legacy, () => new FileSink("Audio Input 01", "Video Input 01"), "WM ASF Writer");
			return c;
		}

		private static void Add(Dictionary<Guid, List<DsDevice>> c, Guid category, Func<object> create, params string[] names) {
			if (!c.ContainsKey(category)) {
				c[category] = new List<DsDevice>();
			}
			foreach (string name in names) {
				c[category].Add(new DsDevice(name, create));
			}
		}

		/// <summary>A video type, its bit rate bits x width x height x frames a second</summary>
		private static AMMediaType Video(Guid subType, int width, int height, short bitCount, int fps) {
			VideoInfoHeader vih = new VideoInfoHeader();
			vih.BmiHeader.Width = width;
			vih.BmiHeader.Height = height;
			vih.BmiHeader.BitCount = bitCount;
			vih.BitRate = bitCount * width * height * fps;
			return AMMediaType.Make(MediaType.Video, subType, vih);
		}

		private static AMMediaType Audio(short channels, short bits, int samplesPerSec) {
			WaveFormatEx wfx = new WaveFormatEx();
			wfx.nChannels = channels;
			wfx.wBitsPerSample = bits;
			wfx.nSamplesPerSec = samplesPerSec;
			return AMMediaType.Make(MediaType.Audio, MediaSubType.PCM, wfx);
		}
	}
}
