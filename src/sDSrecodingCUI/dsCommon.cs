/*
 * Turns a DirectShow media-type or media-subtype GUID into a readable label, for code that needs
 * to show a pin or stream format as text. A single static method first compares the GUID with the
 * major-type constants of DirectShowLib's MediaType class, then with its MediaSubType constants,
 * in one else-if chain. If none of those match, it checks a few GUIDs written out as literals. No
 * state is kept between calls, so the method needs no setup and callers can use it in any order. A
 * GUID that matches nothing comes back as "Unknown".
 */
using System;
using System.Xml.Serialization;

using System.IO;
using System.Text;
using System.Windows.Forms;
using DirectShowLib;

namespace sDSrecodingCUI
{
    /// <summary>
    /// Holds only a static helper and declares no fields, so callers use dsCommon.MediaTypeStr
    /// directly and never need an instance.
    /// </summary>
    public class dsCommon
    {
        #region MediaType
        /* Return media type string*/
        public static string MediaTypeStr(Guid mediaType)
        {
            // The result starts as "Unknown" and is replaced by at most one branch below, because
            // the chain stops at its first match. Order therefore matters only if two constants
            // hold the same value: the earlier branch wins, and every major type comes before
            // every subtype. For example, MediaType.Video stops at the Video branch and returns
            // "Video". A GUID found in neither class and not among the literals below keeps
            // "Unknown". Guid is a value type, so there is no null input to guard against, and the
            // method never returns null. A GUID that matches late or not at all is compared with
            // each constant in turn, so the cost grows with the length of the chain.
            string rv = "Unknown";

            // Check major Media Type

            if (mediaType == MediaType.AnalogAudio)
                rv = "AnalogAudio";
            else if (mediaType == MediaType.AnalogVideo)
                rv = "AnalogVideo";
            else if (mediaType == MediaType.Audio)
                rv = "Audio";
            else if (mediaType == MediaType.AuxLine21Data)
                rv = "AuxLine21Data";
            else if (mediaType == MediaType.AUXTeletextPage)
                rv = "AUXTeletextPage";
            else if (mediaType == MediaType.CC_Container)
                rv = "CC_Container";
            else if (mediaType == MediaType.DTVCCData)
                rv = "DTVCCData";
            else if (mediaType == MediaType.File)
                rv = "File";
            else if (mediaType == MediaType.Interleaved)
                rv = "Interleaved";
            else if (mediaType == MediaType.LMRT)
                rv = "LMRT";
            else if (mediaType == MediaType.Midi)
                rv = "Midi";
            else if (mediaType == MediaType.Mpeg2Sections)
                rv = "Mpeg2Sections";
            else if (mediaType == MediaType.MSTVCaption)
                rv = "MSTVCaption";
            else if (mediaType == MediaType.Null)
                rv = "Null";
            else if (mediaType == MediaType.ScriptCommand)
                rv = "ScriptCommand";
            else if (mediaType == MediaType.Stream)
                rv = "Stream";
            else if (mediaType == MediaType.Texts)
                rv = "Texts";
            else if (mediaType == MediaType.Timecode)
                rv = "Timecode";
            else if (mediaType == MediaType.URLStream)
                rv = "URLStream";
            else if (mediaType == MediaType.VBI)
                rv = "VBI";
            else if (mediaType == MediaType.Video)
                rv = "Video";

            // Check Sub Media Type

            else if (mediaType == MediaSubType.A2B10G10R10)
                rv = "A2B10G10R10";
            else if (mediaType == MediaSubType.A2R10G10B10)
                rv = "A2R10G10B10";
            else if (mediaType == MediaSubType.AI44)
                rv = "AI44";
            else if (mediaType == MediaSubType.AIFF)
                rv = "AIFF";
            else if (mediaType == MediaSubType.AnalogVideo_NTSC_M)
                rv = "AnalogVideo_NTSC_M";
            else if (mediaType == MediaSubType.AnalogVideo_PAL_B)
                rv = "AnalogVideo_PAL_B";
            else if (mediaType == MediaSubType.AnalogVideo_PAL_D)
                rv = "AnalogVideo_PAL_D";
            else if (mediaType == MediaSubType.AnalogVideo_PAL_G)
                rv = "AnalogVideo_PAL_G";
            else if (mediaType == MediaSubType.AnalogVideo_PAL_H)
                rv = "AnalogVideo_PAL_H";
            else if (mediaType == MediaSubType.AnalogVideo_PAL_I)
                rv = "AnalogVideo_PAL_I";
            else if (mediaType == MediaSubType.AnalogVideo_PAL_M)
                rv = "AnalogVideo_PAL_M";
            else if (mediaType == MediaSubType.AnalogVideo_PAL_N)
                rv = "AnalogVideo_PAL_N";
            else if (mediaType == MediaSubType.AnalogVideo_PAL_N_COMBO)
                rv = "AnalogVideo_PAL_N_COMBO";
            else if (mediaType == MediaSubType.AnalogVideo_SECAM_B)
                rv = "AnalogVideo_SECAM_B";
            else if (mediaType == MediaSubType.AnalogVideo_SECAM_D)
                rv = "AnalogVideo_SECAM_D";
            else if (mediaType == MediaSubType.AnalogVideo_SECAM_G)
                rv = "AnalogVideo_SECAM_G";
            else if (mediaType == MediaSubType.AnalogVideo_SECAM_H)
                rv = "AnalogVideo_SECAM_H";
            else if (mediaType == MediaSubType.AnalogVideo_SECAM_K)
                rv = "AnalogVideo_SECAM_K";
            else if (mediaType == MediaSubType.AnalogVideo_SECAM_K1)
                rv = "AnalogVideo_SECAM_K1";
            else if (mediaType == MediaSubType.AnalogVideo_SECAM_L)
                rv = "AnalogVideo_SECAM_L";
            else if (mediaType == MediaSubType.ARGB1555)
                rv = "ARGB1555";
            else if (mediaType == MediaSubType.ARGB1555_D3D_DX7_RT)
                rv = "ARGB1555_D3D_DX7_RT";
            else if (mediaType == MediaSubType.ARGB1555_D3D_DX9_RT)
                rv = "ARGB1555_D3D_DX9_RT";
            else if (mediaType == MediaSubType.ARGB32)
                rv = "ARGB32";
            else if (mediaType == MediaSubType.ARGB32_D3D_DX7_RT)
                rv = "ARGB32_D3D_DX7_RT";
            else if (mediaType == MediaSubType.ARGB32_D3D_DX9_RT)
                rv = "ARGB32_D3D_DX9_RT";
            else if (mediaType == MediaSubType.ARGB4444)
                rv = "ARGB4444";
            else if (mediaType == MediaSubType.ARGB4444_D3D_DX7_RT)
                rv = "ARGB4444_D3D_DX7_RT";
            else if (mediaType == MediaSubType.ARGB4444_D3D_DX9_RT)
                rv = "ARGB4444_D3D_DX9_RT";
            else if (mediaType == MediaSubType.Asf)
                rv = "Asf";
            else if (mediaType == MediaSubType.AtscSI)
                rv = "AtscSI";
            else if (mediaType == MediaSubType.AU)
                rv = "AU";
            else if (mediaType == MediaSubType.Avi)
                rv = "Avi";
            else if (mediaType == MediaSubType.AYUV)
                rv = "AYUV";
            else if (mediaType == MediaSubType.CC_Container)
                rv = "CC_Container";
            else if (mediaType == MediaSubType.CFCC)
                rv = "CFCC";
            else if (mediaType == MediaSubType.CLJR)
                rv = "CLJR";
            else if (mediaType == MediaSubType.CLPL)
                rv = "CLPL";
            else if (mediaType == MediaSubType.CPFilters_Processed)
                rv = "CPFilters_Processed";
            else if (mediaType == MediaSubType.CPLA)
                rv = "CPLA";
            else if (mediaType == MediaSubType.Data708_608)
                rv = "Data708_608";
            else if (mediaType == MediaSubType.DOLBY_AC3_SPDIF)
                rv = "DOLBY_AC3_SPDIF";
            else if (mediaType == MediaSubType.DolbyAC3)
                rv = "DolbyAC3";
            else if (mediaType == MediaSubType.DRM_Audio)
                rv = "DRM_Audio";
            else if (mediaType == MediaSubType.DssAudio)
                rv = "DssAudio";
            else if (mediaType == MediaSubType.DssVideo)
                rv = "DssVideo";
            else if (mediaType == MediaSubType.DtvCcData)
                rv = "DtvCcData";
            else if (mediaType == MediaSubType.dv25)
                rv = "dv25";
            else if (mediaType == MediaSubType.dv50)
                rv = "dv50";
            else if (mediaType == MediaSubType.DVB_Subtitles)
                rv = "DVB_Subtitles";
            else if (mediaType == MediaSubType.DvbSI)
                rv = "DvbSI";
            else if (mediaType == MediaSubType.DVCS)
                rv = "DVCS";
            else if (mediaType == MediaSubType.dvh1)
                rv = "dvh1";
            else if (mediaType == MediaSubType.dvhd)
                rv = "dvhd";
            else if (mediaType == MediaSubType.DVSD)
                rv = "DVSD";
            else if (mediaType == MediaSubType.dvsl)
                rv = "dvsl";
            else if (mediaType == MediaSubType.ETDTFilter_Tagged)
                rv = "ETDTFilter_Tagged";
            else if (mediaType == MediaSubType.H264)
                rv = "H264";
            else if (mediaType == MediaSubType.I420)
                rv = "I420";
            else if (mediaType == MediaSubType.IA44)
                rv = "IA44";
            else if (mediaType == MediaSubType.IEEE_FLOAT)
                rv = "IEEE_FLOAT";
            else if (mediaType == MediaSubType.IF09)
                rv = "IF09";
            else if (mediaType == MediaSubType.IJPG)
                rv = "IJPG";
            else if (mediaType == MediaSubType.IMC1)
                rv = "IMC1";
            else if (mediaType == MediaSubType.IMC2)
                rv = "IMC2";
            else if (mediaType == MediaSubType.IMC3)
                rv = "IMC3";
            else if (mediaType == MediaSubType.IMC4)
                rv = "IMC4";
            else if (mediaType == MediaSubType.ISDB_Captions)
                rv = "ISDB_Captions";
            else if (mediaType == MediaSubType.ISDB_Superimpose)
                rv = "ISDB_Superimpose";
            else if (mediaType == MediaSubType.IYUV)
                rv = "IYUV";
            else if (mediaType == MediaSubType.Line21_BytePair)
                rv = "Line21_BytePair";
            else if (mediaType == MediaSubType.Line21_GOPPacket)
                rv = "Line21_GOPPacket";
            else if (mediaType == MediaSubType.Line21_VBIRawData)
                rv = "Line21_VBIRawData";
            else if (mediaType == MediaSubType.MDVF)
                rv = "MDVF";
            else if (mediaType == MediaSubType.MJPG)
                rv = "MJPG";
            else if (mediaType == MediaSubType.MPEG1Audio)
                rv = "MPEG1Audio";
            else if (mediaType == MediaSubType.MPEG1AudioPayload)
                rv = "MPEG1AudioPayload";
            else if (mediaType == MediaSubType.MPEG1Packet)
                rv = "MPEG1Packet";
            else if (mediaType == MediaSubType.MPEG1Payload)
                rv = "MPEG1Payload";
            else if (mediaType == MediaSubType.MPEG1System)
                rv = "MPEG1System";
            else if (mediaType == MediaSubType.MPEG1SystemStream)
                rv = "MPEG1SystemStream";
            else if (mediaType == MediaSubType.MPEG1Video)
                rv = "MPEG1Video";
            else if (mediaType == MediaSubType.MPEG1VideoCD)
                rv = "MPEG1VideoCD";
            else if (mediaType == MediaSubType.Mpeg2Audio)
                rv = "Mpeg2Audio";
            else if (mediaType == MediaSubType.Mpeg2Data)
                rv = "Mpeg2Data";
            else if (mediaType == MediaSubType.Mpeg2Program)
                rv = "Mpeg2Program";
            else if (mediaType == MediaSubType.Mpeg2Transport)
                rv = "Mpeg2Transport";
            else if (mediaType == MediaSubType.Mpeg2TransportStride)
                rv = "Mpeg2TransportStride";
            else if (mediaType == MediaSubType.Mpeg2Video)
                rv = "Mpeg2Video";
            else if (mediaType == MediaSubType.None)
                rv = "None";
            else if (mediaType == MediaSubType.Null)
                rv = "Null";
            else if (mediaType == MediaSubType.NV11)
                rv = "NV11";
            else if (mediaType == MediaSubType.NV12)
                rv = "NV12";
            else if (mediaType == MediaSubType.NV24)
                rv = "NV24";
            else if (mediaType == MediaSubType.Overlay)
                rv = "Overlay";
            else if (mediaType == MediaSubType.P010)
                rv = "P010";
            else if (mediaType == MediaSubType.P016)
                rv = "P016";
            else if (mediaType == MediaSubType.P208)
                rv = "P208";
            else if (mediaType == MediaSubType.P210)
                rv = "P210";
            else if (mediaType == MediaSubType.P216)
                rv = "P216";
            else if (mediaType == MediaSubType.P408)
                rv = "P408";
            else if (mediaType == MediaSubType.PCM)
                rv = "PCM";
            else if (mediaType == MediaSubType.PCMAudio_Obsolete)
                rv = "PCMAudio_Obsolete";
            else if (mediaType == MediaSubType.PLUM)
                rv = "PLUM";
            else if (mediaType == MediaSubType.QTJpeg)
                rv = "QTJpeg";
            else if (mediaType == MediaSubType.QTMovie)
                rv = "QTMovie";
            else if (mediaType == MediaSubType.QTRle)
                rv = "QTRle";
            else if (mediaType == MediaSubType.QTRpza)
                rv = "QTRpza";
            else if (mediaType == MediaSubType.QTSmc)
                rv = "QTSmc";
            else if (mediaType == MediaSubType.RAW_SPORT)
                rv = "RAW_SPORT";
            else if (mediaType == MediaSubType.RGB1)
                rv = "RGB1";
            else if (mediaType == MediaSubType.RGB16_D3D_DX7_RT)
                rv = "RGB16_D3D_DX7_RT";
            else if (mediaType == MediaSubType.RGB16_D3D_DX9_RT)
                rv = "RGB16_D3D_DX9_RT";
            else if (mediaType == MediaSubType.RGB24)
                rv = "RGB24";
            else if (mediaType == MediaSubType.RGB32)
                rv = "RGB32";
            else if (mediaType == MediaSubType.RGB32_D3D_DX7_RT)
                rv = "RGB32_D3D_DX7_RT";
            else if (mediaType == MediaSubType.RGB32_D3D_DX9_RT)
                rv = "RGB32_D3D_DX9_RT";
            else if (mediaType == MediaSubType.RGB4)
                rv = "RGB4";
            else if (mediaType == MediaSubType.RGB555)
                rv = "RGB555";
            else if (mediaType == MediaSubType.RGB565)
                rv = "RGB565";
            else if (mediaType == MediaSubType.RGB8)
                rv = "RGB8";
            else if (mediaType == MediaSubType.S340)
                rv = "S340";
            else if (mediaType == MediaSubType.S342)
                rv = "S342";
            else if (mediaType == MediaSubType.SPDIF_TAG_241h)
                rv = "SPDIF_TAG_241h";
            else if (mediaType == MediaSubType.TELETEXT)
                rv = "TELETEXT";
            else if (mediaType == MediaSubType.TVMJ)
                rv = "TVMJ";
            else if (mediaType == MediaSubType.UYVY)
                rv = "UYVY";
            else if (mediaType == MediaSubType.VBI)
                rv = "VBI";
            else if (mediaType == MediaSubType.VideoImage)
                rv = "VideoImage";
            else if (mediaType == MediaSubType.VPS)
                rv = "VPS";
            else if (mediaType == MediaSubType.VPVBI)
                rv = "VPVBI";
            else if (mediaType == MediaSubType.VPVideo)
                rv = "VPVideo";
            else if (mediaType == MediaSubType.WAKE)
                rv = "WAKE";
            else if (mediaType == MediaSubType.WAVE)
                rv = "WAVE";
            else if (mediaType == MediaSubType.WebStream)
                rv = "WebStream";
            else if (mediaType == MediaSubType.WSS)
                rv = "WSS";
            else if (mediaType == MediaSubType.XDS)
                rv = "XDS";
            else if (mediaType == MediaSubType.Y210)
                rv = "Y210";
            else if (mediaType == MediaSubType.Y211)
                rv = "Y211";
            else if (mediaType == MediaSubType.Y216)
                rv = "Y216";
            else if (mediaType == MediaSubType.Y411)
                rv = "Y411";
            else if (mediaType == MediaSubType.Y41P)
                rv = "Y41P";
            else if (mediaType == MediaSubType.YUY2)
                rv = "YUY2";
            else if (mediaType == MediaSubType.YUYV)
                rv = "YUYV";
            else if (mediaType == MediaSubType.YV12)
                rv = "YV12";
            else if (mediaType == MediaSubType.YVU9)
                rv = "YVU9";
            else if (mediaType == MediaSubType.YVYU)
                rv = "YVYU";
            else
            {
                // Reached only when no DirectShowLib constant in the chain matched. Each literal
                // is parsed into a Guid on every call that gets this far. The Guid string
                // constructor accepts this hyphenated form and ignores the case of the hex digits,
                // so upper- and lower-case literals compare by value. A literal equal to one of
                // the constants above could never be reached here, because the chain would have
                // matched it first.
                Guid guid = new Guid("000000ff-0000-0010-8000-00aa00389b71");
                // Guid.Equals compares by value, just like the == operator used in the chain
                // above, so the two ways of comparing give the same answer.
                if (mediaType.Equals(guid))
                {
                    // In the chain above, each label is spelled the same as the constant it
                    // matched. The labels in this block are free-form descriptions instead, so
                    // code that parses the returned text should not expect them to name a
                    // DirectShowLib member.
                    rv = "Microsoft AAC Audio Decoder MFT";
                }

                // These checks are separate if statements, not an else-if chain, so each literal
                // is still parsed and compared after an earlier one has matched. The literals all
                // differ, so at most one comparison succeeds and the order of the checks does not
                // change the result.
                guid = new Guid("3447504D-0000-0010-8000-00AA00389B71");
                // Reuses the same guid variable. The previous value is not needed once its
                // comparison has run, so overwriting it here does not affect the label already
                // stored in rv.
                if (mediaType.Equals(guid))
                {
                    // The next check returns this same label for a different GUID, so the returned
                    // text alone does not show which of the two values was passed in.
                    rv = "Microsoft MPEG4 ver1";
                }

                // A second literal that maps to the same label as the check just above. It differs
                // from the earlier literal only in its first group, so the two inputs stay
                // distinct GUIDs while sharing one label.
                guid = new Guid("3467706D-0000-0010-8000-00AA00389B71");
                if (mediaType.Equals(guid))
                {
                    // Assigning here overwrites rv only when this literal matched. Since the
                    // earlier check matched a different value, that earlier label cannot already
                    // be in rv at this point.
                    rv = "Microsoft MPEG4 ver1";
                }

                // The last fallback check. If it also fails, rv still holds whatever an earlier
                // check set, or "Unknown" from its initial value when no check succeeded.
                guid = new Guid("3334504D-0000-0010-8000-00AA00389B71");
                if (mediaType.Equals(guid))
                {
                    // The label differs from the two above only in its version suffix. Code that
                    // groups results by label text will see this input as a different entry from
                    // those two.
                    rv = "Microsoft MPEG4 ver3";
                }
            }
            // Returns the single label chosen above, either from the constant chain or from the
            // fallback block, or "Unknown" if neither matched. To support a new type, add a branch
            // to the chain when DirectShowLib has a constant for it, or a literal check to the
            // fallback block when it does not. A new branch placed before an existing one with an
            // equal value takes over that value's label.
            return rv;
        }
        #endregion
    }
}
