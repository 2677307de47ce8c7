// Stand-in for DirectShowLib, the .NET wrapper of DirectShow (Windows' media framework with its
// capture devices and codec filters), which these machines lack. Media types, format blocks, the
// interfaces that the program calls and the helpers for HRESULTs and media types.
using System;
using System.Runtime.InteropServices;

namespace DirectShowLib {
	public enum PinDirection {
		Input,
		Output
	}

	[Flags]
	public enum WindowStyle {
		ClipChildren = 0x02000000,
		Child = 0x40000000
	}

	/// <summary>A media type; formatPtr points to its format block in unmanaged memory.</summary>
	public class AMMediaType {
		public Guid majorType;
		public Guid subType;
		public IntPtr formatPtr;
		internal int formatSize;

		/// <summary>A media type with a format block of its own that holds format.</summary>
		internal static AMMediaType Make(Guid majorType, Guid subType, object format) {
			AMMediaType ret = new AMMediaType();
			ret.majorType = majorType;
			ret.subType = subType;
			ret.formatSize = Marshal.SizeOf(format);
			ret.formatPtr = Marshal.AllocCoTaskMem(ret.formatSize);
			Marshal.StructureToPtr(format, ret.formatPtr, false);
			return ret;
		}

		/// <summary>Copies this type into target, with a new copy of the format block.</summary>
		internal AMMediaType CopyTo(AMMediaType target) {
			target.majorType = majorType;
			target.subType = subType;
			target.formatSize = formatSize;
			target.formatPtr = IntPtr.Zero;
			if (formatPtr != IntPtr.Zero) {
				byte[] block = new byte[formatSize];
				Marshal.Copy(formatPtr, block, 0, formatSize);
				target.formatPtr = Marshal.AllocCoTaskMem(formatSize);
				Marshal.Copy(block, 0, target.formatPtr, formatSize);
			}
			return target;
		}
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct BitmapInfoHeader {
		public int Width;
		public int Height;
		public short BitCount;
	}

	/// <summary>Format block of a video type</summary>
	[StructLayout(LayoutKind.Sequential)]
	public class VideoInfoHeader {
		public int BitRate;
		public BitmapInfoHeader BmiHeader;
	}

	/// <summary>Format block of an audio type</summary>
	[StructLayout(LayoutKind.Sequential)]
	public class WaveFormatEx {
		public short nChannels;
		public int nSamplesPerSec;
		public short wBitsPerSample;
	}

	public static class DsError {
		/// <summary>Throws for a failing (negative) HRESULT.</summary>
		public static void ThrowExceptionForHR(int hr) {
			if (hr < 0) {
				throw new COMException("HRESULT 0x" + hr.ToString("X8"), hr);
			}
		}
	}

	public static class DsUtils {
		/// <summary>Frees the format block of a media type.</summary>
		public static void FreeAMMediaType(AMMediaType mt) {
			if (mt.formatPtr != IntPtr.Zero) {
				Marshal.FreeCoTaskMem(mt.formatPtr);
				mt.formatPtr = IntPtr.Zero;
			}
			mt.formatSize = 0;
		}
	}

	public interface IBaseFilter {
		int FindPin(string Id, out IPin ppPin);
	}

	public interface IPin {
		int Connect(IPin pReceivePin, AMMediaType pmt);
		int Disconnect();
		int ConnectionMediaType(AMMediaType pmt);
		int EnumMediaTypes(out IEnumMediaTypes ppEnum);
	}

	public interface IEnumMediaTypes {
		int Next(int cMediaTypes, AMMediaType[] ppMediaTypes, IntPtr pcFetched);
	}

	public interface IGraphBuilder {
		int AddFilter(IBaseFilter pFilter, string pName);
		int Connect(IPin ppinOut, IPin ppinIn);
	}

	public interface ICaptureGraphBuilder2 {
		int SetFiltergraph(IGraphBuilder pfg);
		int FindPin(object pSource, PinDirection pindir, Guid? PinCategory, Guid? MediaType, bool fUnconnected, int ZeroBasedIndex, out IPin ppPin);
	}

	public interface IMediaControl {
		int Run();
		int Pause();
		int Stop();
		int StopWhenReady();
	}

	public interface IFileSinkFilter {
		int SetFileName(string pszFileName, AMMediaType pmt);
	}

	public interface IFileSinkFilter2 : IFileSinkFilter {
	}

	public interface IVideoWindow {
		int put_Owner(IntPtr Owner);
		int put_WindowStyle(WindowStyle WindowStyle);
		int SetWindowPosition(int Left, int Top, int Width, int Height);
	}

	public interface IBasicVideo {
		int GetVideoSize(out int pWidth, out int pHeight);
	}
}
