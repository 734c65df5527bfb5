/*
 * Shows live image frames received by a LiveUdpListener in a full-window LiveImage control. Load
 * creates the listener, subscribes to its two events, and starts it; closing the form stops it.
 */
using CalvaNex.PlatForm.Models;
using System;
using System.Drawing;
using System.IO;
using System.Net.Sockets;
using System.Windows.Forms;

namespace CalvaNex.PlatForm
{
    public partial class FrmLive : Form
    {
        private Lazy<LiveUdpListener> asyncUdpL;

        public FrmLive()
        {
            InitializeComponent();
        }

        private void FrmLive_Load(object sender, EventArgs e)
        {
            // Lazy builds the listener with its parameterless constructor the first time Value is
            // read.
            asyncUdpL = new Lazy<LiveUdpListener>();
            asyncUdpL.Value.BeginReceiveData += (s, asudpe) =>
            {
                // Records when data reception begins and marks the event as handled.
                this.liveImage.LiveLoadTime = System.DateTime.Now;
                asudpe.IsHandled = true;
            };
            asyncUdpL.Value.PushLiveImageFrame += (s, le) =>
            {
                try
                {
                    // Image.FromStream needs its stream alive for the image's lifetime. The clone
                    // outlives the disposed MemoryStream and decoded frame. A frame that fails to
                    // decode is dropped and the previous image stays.
                    using (var ms = new MemoryStream(le.ReceivedImageFrameData))
                    {
                        // The frame time is set before decoding, so it advances even when that
                        // frame fails to decode.
                        this.liveImage.LiveTime = le.ReceivedImageFrameTime;
                        using (var frame = Image.FromStream(ms))
                        {
                            this.liveImage.Image = (Image)frame.Clone();
                        }
                    }
                }
                catch (Exception)
                {
                }
            };
            asyncUdpL.Value.Start();
        }

        private void FrmLive_FormClosed(object sender, FormClosedEventArgs e)
        {
            asyncUdpL.Value.Stop();
        }
    }
}
