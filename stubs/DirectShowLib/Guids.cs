// Stand-in for DirectShowLib, the .NET wrapper of DirectShow (Windows' media framework with its
// capture devices and codec filters), which these machines lack. The GUIDs of media types, subtypes
// and filter categories: four-letter codes and wave format tags follow DirectShow's rule, some others
// are DirectShow's own values, and the rest are distinct stand-in values made from their names.
using System;
using System.Security.Cryptography;
using System.Text;

namespace DirectShowLib {
	/// <summary>Builds the GUID values below.</summary>
	internal static class Ids {
		/// <summary>DirectShow's rule for a four-letter code or a wave format tag.</summary>
		internal static Guid FourCC(int code) {
			return new Guid(code, 0x0000, 0x0010, 0x80, 0x00, 0x00, 0xAA, 0x00, 0x38, 0x9B, 0x71);
		}

		internal static Guid FourCC(string code) {
			return FourCC(BitConverter.ToInt32(Encoding.ASCII.GetBytes(code), 0));
		}

		/// <summary>A distinct stand-in value, where DirectShow's own is not given here.</summary>
		internal static Guid Named(string name) {
			// Unlike DirectShowLib, whose fields hold DirectShow's registered GUIDs, each field
			// built with this method gets the MD5 hash of its UTF-8 name as its value. It stays
			// the same from run to run and differs between names, but it equals no GUID that real
			// DirectShow or a real device would report.
			using (MD5 md5 = MD5.Create()) {
				return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(name)));
			}
		}
	}

	/// <summary>Major media types</summary>
	public static class MediaType {
		public static readonly Guid AnalogAudio = new Guid("0482dee1-7817-11cf-8a03-00aa006ecb65");
		public static readonly Guid AnalogVideo = new Guid("0482dde1-7817-11cf-8a03-00aa006ecb65");
		public static readonly Guid Audio = Ids.FourCC("auds");
		public static readonly Guid AuxLine21Data = new Guid("670aea80-3a82-11d0-b79b-00aa003767a7");
		public static readonly Guid AUXTeletextPage = Ids.Named("MediaType.AUXTeletextPage");
		public static readonly Guid CC_Container = Ids.Named("MediaType.CC_Container");
		public static readonly Guid DTVCCData = Ids.Named("MediaType.DTVCCData");
		public static readonly Guid File = Ids.FourCC("file");
		public static readonly Guid Interleaved = Ids.FourCC("iavs");
		public static readonly Guid LMRT = Ids.FourCC("lmrt");
		public static readonly Guid Midi = Ids.FourCC("mids");
		public static readonly Guid Mpeg2Sections = new Guid("455f176c-4b06-47ce-9aef-8caef73df7b5");
		public static readonly Guid MSTVCaption = Ids.Named("MediaType.MSTVCaption");
		public static readonly Guid Null = Guid.Empty;
		public static readonly Guid ScriptCommand = Ids.FourCC("scmd");
		public static readonly Guid Stream = new Guid("e436eb83-524f-11ce-9f53-0020af0ba770");
		public static readonly Guid Texts = Ids.FourCC("txts");
		public static readonly Guid Timecode = new Guid("0482dee3-7817-11cf-8a03-00aa006ecb65");
		public static readonly Guid URLStream = Ids.FourCC("urls");
		public static readonly Guid VBI = new Guid("f72a76e1-eb0a-11d0-ace4-0000c0cc16ba");
		public static readonly Guid Video = Ids.FourCC("vids");
	}

	/// <summary>Media subtypes</summary>
	public static class MediaSubType {
		public static readonly Guid A2B10G10R10 = Ids.Named("MediaSubType.A2B10G10R10");
		public static readonly Guid A2R10G10B10 = Ids.Named("MediaSubType.A2R10G10B10");
		public static readonly Guid AI44 = Ids.FourCC("AI44");
		public static readonly Guid AIFF = new Guid("e436eb8d-524f-11ce-9f53-0020af0ba770");
		public static readonly Guid AnalogVideo_NTSC_M = Ids.Named("MediaSubType.AnalogVideo_NTSC_M");
		public static readonly Guid AnalogVideo_PAL_B = Ids.Named("MediaSubType.AnalogVideo_PAL_B");
		public static readonly Guid AnalogVideo_PAL_D = Ids.Named("MediaSubType.AnalogVideo_PAL_D");
		public static readonly Guid AnalogVideo_PAL_G = Ids.Named("MediaSubType.AnalogVideo_PAL_G");
		public static readonly Guid AnalogVideo_PAL_H = Ids.Named("MediaSubType.AnalogVideo_PAL_H");
		public static readonly Guid AnalogVideo_PAL_I = Ids.Named("MediaSubType.AnalogVideo_PAL_I");
		public static readonly Guid AnalogVideo_PAL_M = Ids.Named("MediaSubType.AnalogVideo_PAL_M");
		public static readonly Guid AnalogVideo_PAL_N = Ids.Named("MediaSubType.AnalogVideo_PAL_N");
		public static readonly Guid AnalogVideo_PAL_N_COMBO = Ids.Named("MediaSubType.AnalogVideo_PAL_N_COMBO");
		public static readonly Guid AnalogVideo_SECAM_B = Ids.Named("MediaSubType.AnalogVideo_SECAM_B");
		public static readonly Guid AnalogVideo_SECAM_D = Ids.Named("MediaSubType.AnalogVideo_SECAM_D");
		public static readonly Guid AnalogVideo_SECAM_G = Ids.Named("MediaSubType.AnalogVideo_SECAM_G");
		public static readonly Guid AnalogVideo_SECAM_H = Ids.Named("MediaSubType.AnalogVideo_SECAM_H");
		public static readonly Guid AnalogVideo_SECAM_K = Ids.Named("MediaSubType.AnalogVideo_SECAM_K");
		public static readonly Guid AnalogVideo_SECAM_K1 = Ids.Named("MediaSubType.AnalogVideo_SECAM_K1");
		public static readonly Guid AnalogVideo_SECAM_L = Ids.Named("MediaSubType.AnalogVideo_SECAM_L");
		public static readonly Guid ARGB1555 = Ids.Named("MediaSubType.ARGB1555");
		public static readonly Guid ARGB1555_D3D_DX7_RT = Ids.Named("MediaSubType.ARGB1555_D3D_DX7_RT");
		public static readonly Guid ARGB1555_D3D_DX9_RT = Ids.Named("MediaSubType.ARGB1555_D3D_DX9_RT");
		public static readonly Guid ARGB32 = new Guid("773c9ac0-3274-11d0-b724-00aa006c1a01");
		public static readonly Guid ARGB32_D3D_DX7_RT = Ids.Named("MediaSubType.ARGB32_D3D_DX7_RT");
		public static readonly Guid ARGB32_D3D_DX9_RT = Ids.Named("MediaSubType.ARGB32_D3D_DX9_RT");
		public static readonly Guid ARGB4444 = Ids.Named("MediaSubType.ARGB4444");
		public static readonly Guid ARGB4444_D3D_DX7_RT = Ids.Named("MediaSubType.ARGB4444_D3D_DX7_RT");
		public static readonly Guid ARGB4444_D3D_DX9_RT = Ids.Named("MediaSubType.ARGB4444_D3D_DX9_RT");
		public static readonly Guid Asf = new Guid("3db80f90-9412-11d1-aded-0000f8754b99");
		public static readonly Guid AtscSI = Ids.Named("MediaSubType.AtscSI");
		public static readonly Guid AU = new Guid("e436eb8c-524f-11ce-9f53-0020af0ba770");
		public static readonly Guid Avi = new Guid("e436eb88-524f-11ce-9f53-0020af0ba770");
		public static readonly Guid AYUV = Ids.FourCC("AYUV");
		public static readonly Guid CC_Container = Ids.Named("MediaSubType.CC_Container");
		public static readonly Guid CFCC = Ids.FourCC("CFCC");
		public static readonly Guid CLJR = Ids.FourCC("CLJR");
		public static readonly Guid CLPL = Ids.FourCC("CLPL");
		public static readonly Guid CPFilters_Processed = Ids.Named("MediaSubType.CPFilters_Processed");
		public static readonly Guid CPLA = Ids.FourCC("CPLA");
		public static readonly Guid Data708_608 = Ids.Named("MediaSubType.Data708_608");
		public static readonly Guid DOLBY_AC3_SPDIF = Ids.FourCC(0x0092);
		public static readonly Guid DolbyAC3 = new Guid("e06d802c-db46-11cf-b4d1-00805f6cbbea");
		public static readonly Guid DRM_Audio = Ids.FourCC(0x0009);
		public static readonly Guid DssAudio = Ids.Named("MediaSubType.DssAudio");
		public static readonly Guid DssVideo = Ids.Named("MediaSubType.DssVideo");
		public static readonly Guid DtvCcData = Ids.Named("MediaSubType.DtvCcData");
		public static readonly Guid dv25 = Ids.FourCC("dv25");
		public static readonly Guid dv50 = Ids.FourCC("dv50");
		public static readonly Guid DVB_Subtitles = Ids.Named("MediaSubType.DVB_Subtitles");
		public static readonly Guid DvbSI = Ids.Named("MediaSubType.DvbSI");
		public static readonly Guid DVCS = Ids.FourCC("DVCS");
		public static readonly Guid dvh1 = Ids.FourCC("dvh1");
		public static readonly Guid dvhd = Ids.FourCC("dvhd");
		public static readonly Guid DVSD = Ids.FourCC("DVSD");
		public static readonly Guid dvsl = Ids.FourCC("dvsl");
		public static readonly Guid ETDTFilter_Tagged = Ids.Named("MediaSubType.ETDTFilter_Tagged");
		public static readonly Guid H264 = Ids.FourCC("H264");
		public static readonly Guid I420 = Ids.FourCC("I420");
		public static readonly Guid IA44 = Ids.FourCC("IA44");
		public static readonly Guid IEEE_FLOAT = Ids.FourCC(0x0003);
		public static readonly Guid IF09 = Ids.FourCC("IF09");
		public static readonly Guid IJPG = Ids.FourCC("IJPG");
		public static readonly Guid IMC1 = Ids.FourCC("IMC1");
		public static readonly Guid IMC2 = Ids.FourCC("IMC2");
		public static readonly Guid IMC3 = Ids.FourCC("IMC3");
		public static readonly Guid IMC4 = Ids.FourCC("IMC4");
		public static readonly Guid ISDB_Captions = Ids.Named("MediaSubType.ISDB_Captions");
		public static readonly Guid ISDB_Superimpose = Ids.Named("MediaSubType.ISDB_Superimpose");
		public static readonly Guid IYUV = Ids.FourCC("IYUV");
		public static readonly Guid Line21_BytePair = Ids.Named("MediaSubType.Line21_BytePair");
		public static readonly Guid Line21_GOPPacket = Ids.Named("MediaSubType.Line21_GOPPacket");
		public static readonly Guid Line21_VBIRawData = Ids.Named("MediaSubType.Line21_VBIRawData");
		public static readonly Guid MDVF = Ids.FourCC("MDVF");
		public static readonly Guid MJPG = Ids.FourCC("MJPG");
		public static readonly Guid MPEG1Audio = new Guid("e436eb87-524f-11ce-9f53-0020af0ba770");
		public static readonly Guid MPEG1AudioPayload = Ids.FourCC(0x0050);
		public static readonly Guid MPEG1Packet = new Guid("e436eb80-524f-11ce-9f53-0020af0ba770");
		public static readonly Guid MPEG1Payload = new Guid("e436eb81-524f-11ce-9f53-0020af0ba770");
		public static readonly Guid MPEG1System = new Guid("e436eb84-524f-11ce-9f53-0020af0ba770");
		public static readonly Guid MPEG1SystemStream = new Guid("e436eb82-524f-11ce-9f53-0020af0ba770");
		public static readonly Guid MPEG1Video = new Guid("e436eb86-524f-11ce-9f53-0020af0ba770");
		public static readonly Guid MPEG1VideoCD = new Guid("e436eb85-524f-11ce-9f53-0020af0ba770");
		public static readonly Guid Mpeg2Audio = new Guid("e06d802b-db46-11cf-b4d1-00805f6cbbea");
		public static readonly Guid Mpeg2Data = Ids.Named("MediaSubType.Mpeg2Data");
		public static readonly Guid Mpeg2Program = new Guid("e06d8022-db46-11cf-b4d1-00805f6cbbea");
		public static readonly Guid Mpeg2Transport = new Guid("e06d8023-db46-11cf-b4d1-00805f6cbbea");
		public static readonly Guid Mpeg2TransportStride = Ids.Named("MediaSubType.Mpeg2TransportStride");
		public static readonly Guid Mpeg2Video = new Guid("e06d8026-db46-11cf-b4d1-00805f6cbbea");
		public static readonly Guid None = new Guid("e436eb8e-524f-11ce-9f53-0020af0ba770");
		/// <summary>
		/// In DirectShowLib, MediaSubType.Null is Guid.Empty, as DirectShow's null subtype is. Here
		/// it is a hashed name instead. So it does not equal Guid.Empty, and Filter.Accepts does
		/// not treat it as the "any subtype" wildcard.
		/// </summary>
		public static readonly Guid Null = Ids.Named("MediaSubType.Null");
		public static readonly Guid NV11 = Ids.FourCC("NV11");
		public static readonly Guid NV12 = Ids.FourCC("NV12");
		public static readonly Guid NV24 = Ids.FourCC("NV24");
		public static readonly Guid Overlay = new Guid("e436eb7f-524f-11ce-9f53-0020af0ba770");
		public static readonly Guid P010 = Ids.FourCC("P010");
		public static readonly Guid P016 = Ids.FourCC("P016");
		public static readonly Guid P208 = Ids.FourCC("P208");
		public static readonly Guid P210 = Ids.FourCC("P210");
		public static readonly Guid P216 = Ids.FourCC("P216");
		public static readonly Guid P408 = Ids.FourCC("P408");
		public static readonly Guid PCM = Ids.FourCC(0x0001);
		public static readonly Guid PCMAudio_Obsolete = new Guid("e436eb8a-524f-11ce-9f53-0020af0ba770");
		public static readonly Guid PLUM = Ids.FourCC("PLUM");
		public static readonly Guid QTJpeg = Ids.FourCC("jpeg");
		public static readonly Guid QTMovie = new Guid("e436eb89-524f-11ce-9f53-0020af0ba770");
		public static readonly Guid QTRle = Ids.FourCC("rle ");
		public static readonly Guid QTRpza = Ids.FourCC("rpza");
		public static readonly Guid QTSmc = Ids.FourCC("smc ");
		public static readonly Guid RAW_SPORT = Ids.FourCC(0x0240);
		public static readonly Guid RGB1 = new Guid("e436eb78-524f-11ce-9f53-0020af0ba770");
		public static readonly Guid RGB16_D3D_DX7_RT = Ids.Named("MediaSubType.RGB16_D3D_DX7_RT");
		public static readonly Guid RGB16_D3D_DX9_RT = Ids.Named("MediaSubType.RGB16_D3D_DX9_RT");
		public static readonly Guid RGB24 = new Guid("e436eb7d-524f-11ce-9f53-0020af0ba770");
		public static readonly Guid RGB32 = new Guid("e436eb7e-524f-11ce-9f53-0020af0ba770");
		public static readonly Guid RGB32_D3D_DX7_RT = Ids.Named("MediaSubType.RGB32_D3D_DX7_RT");
		public static readonly Guid RGB32_D3D_DX9_RT = Ids.Named("MediaSubType.RGB32_D3D_DX9_RT");
		public static readonly Guid RGB4 = new Guid("e436eb79-524f-11ce-9f53-0020af0ba770");
		public static readonly Guid RGB555 = new Guid("e436eb7c-524f-11ce-9f53-0020af0ba770");
		public static readonly Guid RGB565 = new Guid("e436eb7b-524f-11ce-9f53-0020af0ba770");
		public static readonly Guid RGB8 = new Guid("e436eb7a-524f-11ce-9f53-0020af0ba770");
		public static readonly Guid S340 = Ids.FourCC("S340");
		public static readonly Guid S342 = Ids.FourCC("S342");
		public static readonly Guid SPDIF_TAG_241h = Ids.FourCC(0x0241);
		public static readonly Guid TELETEXT = Ids.Named("MediaSubType.TELETEXT");
		public static readonly Guid TVMJ = Ids.FourCC("TVMJ");
		public static readonly Guid UYVY = Ids.FourCC("UYVY");
		public static readonly Guid VBI = Ids.Named("MediaSubType.VBI");
		public static readonly Guid VideoImage = Ids.Named("MediaSubType.VideoImage");
		public static readonly Guid VPS = Ids.Named("MediaSubType.VPS");
		public static readonly Guid VPVBI = Ids.Named("MediaSubType.VPVBI");
		public static readonly Guid VPVideo = Ids.Named("MediaSubType.VPVideo");
		public static readonly Guid WAKE = Ids.FourCC("WAKE");
		public static readonly Guid WAVE = new Guid("e436eb8b-524f-11ce-9f53-0020af0ba770");
		public static readonly Guid WebStream = Ids.Named("MediaSubType.WebStream");
		public static readonly Guid WSS = Ids.Named("MediaSubType.WSS");
		public static readonly Guid XDS = Ids.Named("MediaSubType.XDS");
		public static readonly Guid Y210 = Ids.FourCC("Y210");
		public static readonly Guid Y211 = Ids.FourCC("Y211");
		public static readonly Guid Y216 = Ids.FourCC("Y216");
		public static readonly Guid Y411 = Ids.FourCC("Y411");
		public static readonly Guid Y41P = Ids.FourCC("Y41P");
		public static readonly Guid YUY2 = Ids.FourCC("YUY2");
		public static readonly Guid YUYV = Ids.FourCC("YUYV");
		public static readonly Guid YV12 = Ids.FourCC("YV12");
		public static readonly Guid YVU9 = Ids.FourCC("YVU9");
		public static readonly Guid YVYU = Ids.FourCC("YVYU");
	}

	/// <summary>Filter categories that devices and filters are listed in</summary>
	public static class FilterCategory {
		public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11d0-BD3B-00A0C911CE86");
		public static readonly Guid AudioInputDevice = new Guid("33D9A762-90C8-11d0-BD43-00A0C911CE86");
		public static readonly Guid VideoCompressorCategory = new Guid("33D9A760-90C8-11d0-BD43-00A0C911CE86");
		public static readonly Guid AudioCompressorCategory = new Guid("33D9A761-90C8-11d0-BD43-00A0C911CE86");
		public static readonly Guid LegacyAmFilterCategory = new Guid("083863F1-70DE-11d0-BD40-00A0C911CE86");
	}
}
