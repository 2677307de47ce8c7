// Stand-in for DirectShowLib, the .NET wrapper of DirectShow (Windows' media framework with its
// capture devices and codec filters), which these machines lack. A plain filter graph: filters with
// named pins that connect by media type; running it makes each file sink write, in place of a movie,
// the paths of filters that reach it. It renders no picture and encodes nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace DirectShowLib {
	/// <summary>HRESULTs that the stand-in returns</summary>
	internal static class HR {
		internal const int E_POINTER = unchecked((int)0x80004003);
		internal const int VFW_E_ALREADY_CONNECTED = unchecked((int)0x80040204);
		internal const int VFW_E_INVALID_DIRECTION = unchecked((int)0x80040208);
		internal const int VFW_E_NOT_CONNECTED = unchecked((int)0x80040209);
		internal const int VFW_E_NOT_FOUND = unchecked((int)0x80040216);
		internal const int VFW_E_CANNOT_CONNECT = unchecked((int)0x80040217);
		internal const int VFW_E_TYPE_NOT_ACCEPTED = unchecked((int)0x8004022A);
	}

	/// <summary>A filter made by a device of the catalogue</summary>
	internal class Filter : IBaseFilter {
		/// <summary>Name given to AddFilter</summary>
		internal string Name;
		internal readonly List<Pin> Pins = new List<Pin>();
		/// <summary>true for the video renderer</summary>
		internal bool IsRenderer;
		/// <summary>What its inputs take: a major type and a subtype, Guid.Empty for any.</summary>
		private readonly Guid major;
		private readonly Guid sub;
		/// <summary>The types that a capture device offers, null for any other filter.</summary>
		private readonly List<AMMediaType> offers;

		internal Filter(Guid major, Guid sub, string[] inputs, params string[] outputs) {
			this.major = major;
			this.sub = sub;
			foreach (string name in inputs) {
				Pins.Add(new Pin(this, name, PinDirection.Input));
			}
			foreach (string name in outputs) {
				Pins.Add(new Pin(this, name, PinDirection.Output));
			}
		}

		/// <summary>A capture device with one output pin, "Capture".</summary>
		internal Filter(List<AMMediaType> offers) : this(Guid.Empty, Guid.Empty, new string[0], "Capture") {
			this.offers = offers;
		}

		internal bool Accepts(AMMediaType mt) {
			return ((major == Guid.Empty) || (mt.majorType == major)) && ((sub == Guid.Empty) || (mt.subType == sub));
		}

		/// <summary>What its outputs offer: a capture device's list, else the type of its first connected input.</summary>
		internal List<AMMediaType> Offered() {
			if (offers != null) {
				return offers;
			}
			Pin input = Pins.Find(p => (p.Direction == PinDirection.Input) && (p.Peer != null));
			return (input == null) ? new List<AMMediaType>() : new List<AMMediaType> { input.Type };
		}

		/// <summary>Each path from a source filter to this one, the names given to AddFilter joined by " > ".</summary>
		internal List<string> Paths() {
			List<string> ret = new List<string>();
			foreach (Pin pin in Pins) {
				if ((pin.Direction == PinDirection.Input) && (pin.Peer != null)) {
					foreach (string path in pin.Peer.Filter.Paths()) {
						ret.Add(path + " > " + Name);
					}
				}
			}
			if (ret.Count == 0) {
				ret.Add(Name);
			}
			return ret;
		}

		public int FindPin(string Id, out IPin ppPin) {
			ppPin = Pins.Find(p => p.Name == Id);
			return (ppPin == null) ? HR.VFW_E_NOT_FOUND : 0;
		}
	}

	/// <summary>A file sink: its inputs take any type.</summary>
	internal class FileSink : Filter, IFileSinkFilter2 {
		internal string FileName;

		internal FileSink(params string[] inputs) : base(Guid.Empty, Guid.Empty, inputs) {
		}

		public int SetFileName(string pszFileName, AMMediaType pmt) {
			FileName = pszFileName;
			return 0;
		}
	}

	internal class Pin : IPin {
		internal readonly Filter Filter;
		internal readonly string Name;
		internal readonly PinDirection Direction;
		/// <summary>The pin this side is connected to, and the type of the connection</summary>
		internal Pin Peer;
		internal AMMediaType Type;

		internal Pin(Filter filter, string name, PinDirection direction) {
			Filter = filter;
			Name = name;
			Direction = direction;
		}

		public int Connect(IPin pReceivePin, AMMediaType pmt) {
			Pin to = pReceivePin as Pin;
			if ((to == null) || (pmt == null)) {
				return HR.E_POINTER;
			}
			if ((Direction != PinDirection.Output) || (to.Direction != PinDirection.Input)) {
				return HR.VFW_E_INVALID_DIRECTION;
			}
			if ((Peer != null) || (to.Peer != null)) {
				return HR.VFW_E_ALREADY_CONNECTED;
			}
			if (!to.Filter.Accepts(pmt)) {
				return HR.VFW_E_TYPE_NOT_ACCEPTED;
			}
			Peer = to;
			to.Peer = this;
			Type = pmt.CopyTo(new AMMediaType());
			to.Type = Type;
			return 0;
		}

		/// <summary>Frees this side of the connection only.</summary>
		public int Disconnect() {
			if (Peer == null) {
				return 1;
			}
			Peer = null;
			Type = null;
			return 0;
		}

		public int ConnectionMediaType(AMMediaType pmt) {
			if (Peer == null) {
				return HR.VFW_E_NOT_CONNECTED;
			}
			Type.CopyTo(pmt);
			return 0;
		}

		public int EnumMediaTypes(out IEnumMediaTypes ppEnum) {
			ppEnum = new MediaTypeEnum((Direction == PinDirection.Output) ? Filter.Offered() : new List<AMMediaType>());
			return 0;
		}
	}

	internal class MediaTypeEnum : IEnumMediaTypes {
		private readonly List<AMMediaType> types;
		private int next = 0;

		internal MediaTypeEnum(List<AMMediaType> types) {
			this.types = types;
		}

		/// <summary>Gives a copy of the next type and 0, or null and 1 at the end.</summary>
		public int Next(int cMediaTypes, AMMediaType[] ppMediaTypes, IntPtr pcFetched) {
			if (next < types.Count) {
				ppMediaTypes[0] = types[next++].CopyTo(new AMMediaType());
				return 0;
			}
			ppMediaTypes[0] = null;
			return 1;
		}
	}

	public class FilterGraph : IGraphBuilder, IMediaControl, IVideoWindow, IBasicVideo {
		private readonly List<Filter> filters = new List<Filter>();

		public int AddFilter(IBaseFilter pFilter, string pName) {
			Filter filter = pFilter as Filter;
			if (filter == null) {
				return HR.E_POINTER;
			}
			filter.Name = pName;
			filters.Add(filter);
			return 0;
		}

		/// <summary>Connects with the first offered type that the input accepts.</summary>
		public int Connect(IPin ppinOut, IPin ppinIn) {
			Pin output = ppinOut as Pin;
			if ((output == null) || (ppinIn == null)) {
				return HR.E_POINTER;
			}
			foreach (AMMediaType mt in output.Filter.Offered()) {
				if (output.Connect(ppinIn, mt) == 0) {
					return 0;
				}
			}
			return HR.VFW_E_CANNOT_CONNECT;
		}

		/// <summary>Each file sink that has a file name writes it afresh, one line a path that reaches it.</summary>
		public int Run() {
			foreach (Filter filter in filters) {
				FileSink sink = filter as FileSink;
				if ((sink != null) && (sink.FileName != null)) {
					File.WriteAllLines(sink.FileName, sink.Paths());
				}
			}
			return 0;
		}

		public int Pause() {
			return 0;
		}

		public int Stop() {
			return 0;
		}

		public int StopWhenReady() {
			return 0;
		}

		/// <summary>The connected video renderer, or null</summary>
		private Filter Renderer() {
			return filters.Find(f => f.IsRenderer && (f.Pins[0].Peer != null));
		}

		public int put_Owner(IntPtr Owner) {
			return (Renderer() == null) ? HR.VFW_E_NOT_CONNECTED : 0;
		}

		public int put_WindowStyle(WindowStyle WindowStyle) {
			return (Renderer() == null) ? HR.VFW_E_NOT_CONNECTED : 0;
		}

		public int SetWindowPosition(int Left, int Top, int Width, int Height) {
			return (Renderer() == null) ? HR.VFW_E_NOT_CONNECTED : 0;
		}

		/// <summary>The width and height of the type that reaches the renderer</summary>
		public int GetVideoSize(out int pWidth, out int pHeight) {
			pWidth = 0;
			pHeight = 0;
			Filter renderer = Renderer();
			if (renderer == null) {
				return HR.VFW_E_NOT_CONNECTED;
			}
			VideoInfoHeader vih = (VideoInfoHeader)Marshal.PtrToStructure(renderer.Pins[0].Type.formatPtr, typeof(VideoInfoHeader));
			pWidth = vih.BmiHeader.Width;
			pHeight = vih.BmiHeader.Height;
			return 0;
		}
	}

	public class CaptureGraphBuilder2 : ICaptureGraphBuilder2 {
		public int SetFiltergraph(IGraphBuilder pfg) {
			return (pfg == null) ? HR.E_POINTER : 0;
		}

		/// <summary>The ZeroBasedIndex-th pin of that direction (only unconnected ones if fUnconnected).</summary>
		public int FindPin(object pSource, PinDirection pindir, Guid? PinCategory, Guid? MediaType, bool fUnconnected, int ZeroBasedIndex, out IPin ppPin) {
			ppPin = null;
			Filter filter = pSource as Filter;
			if (filter == null) {
				return HR.E_POINTER;
			}
			List<Pin> pins = filter.Pins.FindAll(p => (p.Direction == pindir) && (!fUnconnected || (p.Peer == null)));
			if ((ZeroBasedIndex < 0) || (pins.Count <= ZeroBasedIndex)) {
				return HR.VFW_E_NOT_FOUND;
			}
			ppPin = pins[ZeroBasedIndex];
			return 0;
		}
	}
}
