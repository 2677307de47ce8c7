using System;
using System.Drawing;
using System.Windows.Forms;
using DirectShowLib;
using belvolio.Common;

namespace sDSrecodingCUI {
	/// <summary>
	/// Preview window of a recording: the capture info and the time at the top, the video below.
	/// </summary>
	public class PreviewForm : Form {
		/// <summary>video window of the filter graph</summary>
		public IVideoWindow videoWindow = null;
		/// <summary>recording time limit in seconds, 0 for none</summary>
		public uint MaxCount = 0;

		/// <summary>video size source of the filter graph</summary>
		private IBasicVideo basicVideo = null;
		/// <summary>recording that closing this form ends</summary>
		private DirectShowRecording recording = null;
		/// <summary>Audio Capture Device index, -1 for none</summary>
		private int audioIndex = -1;
		/// <summary>capture info and time</summary>
		private Label infoLabel = new Label();
		/// <summary>capture info text</summary>
		private string captureInfo = "";
		/// <summary>ticks once a second</summary>
		private Timer timer = new Timer();
		/// <summary>elapsed seconds</summary>
		private uint count = 0;

		/// <summary>Create PreviewForm instance</summary>
		/// <param name="graphBuilder">Filter Graph Object</param>
		/// <param name="recording">recording to end on close</param>
		/// <param name="audioIndex">Audio Capture Device index</param>
		public PreviewForm(IGraphBuilder graphBuilder, DirectShowRecording recording, int audioIndex) {
			this.videoWindow = (IVideoWindow)graphBuilder;
			this.basicVideo = (IBasicVideo)graphBuilder;
			this.recording = recording;
			this.audioIndex = audioIndex;
			this.Text = GetVersion.ToStr();
			this.StartPosition = FormStartPosition.Manual;
			infoLabel.SetBounds(0, 0, ClientSize.Width, PreviewHeight);
			infoLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.Controls.Add(infoLabel);
			ShowInfo();
			timer.Interval = 1000;
			timer.Tick += (sender, e) => { count++; ShowInfo(); };
			timer.Start();
		}

		/// <summary>Height of the info area at the top of the client area</summary>
		public int PreviewHeight {
			get { return 48; }
		}

		/// <summary>Client height below the info area</summary>
		public int GetClientHeight {
			get { return ClientSize.Height - PreviewHeight; }
		}

		/// <summary>Shows the video at its own size (等倍)</summary>
		public void EqualSize() {
			int width;
			int height;
			if (basicVideo.GetVideoSize(out width, out height) == 0) {
				ClientSize = new Size(width, height + PreviewHeight);
			}
		}

		/// <summary>Shows the recorded formats; audio only with an audio device.</summary>
		/// <param name="video">video format</param>
		/// <param name="audio">audio format</param>
		public void SetCaptureInfo(string video, string audio) {
			captureInfo = "Video: " + video;
			if (-1 < audioIndex) {
				captureInfo += "\nAudio: " + audio;
			}
			ShowInfo();
		}

		/// <summary>seconds as hh:mm:ss</summary>
		public static string CalcTime(uint seconds) {
			return string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
		}

		/// <summary>capture info, then the elapsed time and the limit when there is one</summary>
		private void ShowInfo() {
			string time = CalcTime(count);
			if (0 < MaxCount) {
				time += " / " + CalcTime(MaxCount);
			}
			infoLabel.Text = captureInfo + "\n" + time;
		}

		protected override void OnResize(EventArgs e) {
			base.OnResize(e);
			if (videoWindow != null) {
				videoWindow.SetWindowPosition(0, PreviewHeight, ClientSize.Width, GetClientHeight);
			}
		}

		protected override void OnFormClosed(FormClosedEventArgs e) {
			timer.Stop();
			recording.ForceStop();
			base.OnFormClosed(e);
		}
	}
}
