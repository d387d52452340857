/*
 * Plays a fireworks animation in a borderless, topmost window the size of the primary screen, with
 * white as the transparency key so only drawn pixels show. Frames come from the PNG files in
 * images/fireworks, loaded at construction. Start shows the window and runs the burst timer, which
 * adds one to three sparks each second at random positions and turns on the frame timer. The frame
 * timer moves each spark through the frames every 70 ms and repaints, and once bursts run out and
 * every spark has played its last frame, it stops and hides the window.
 */
using F4U.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace GarriTro.Forms
{
    public class FireCrackForm : Form
    {
        /// <summary>
        /// One animation instance at a fixed position; Frame indexes the frames list.
        /// </summary>
        class Spark
        {
            public int Frame;
            public int X;
            public int Y;
            public bool Finished;

            /// <summary>
            /// With 10 frames, frames 0 to 9 are drawn, and the tenth call sets Finished and puts
            /// Frame back to 0.
            /// </summary>
            public void Advance(int frameCount)
            {
                if (!this.Finished)
                {
                    Frame++;
                    if (Frame >= frameCount)
                    {
                        Frame = 0;
                        Finished = true;
                    }
                }
            }
        }

        /// <summary>
        /// Built in the static initializer, so the image folder is read on first use of the type;
        /// Directory.GetFiles throws if the folder is missing.
        /// </summary>
        private static readonly FireCrackForm instance = new();
        int remainingBursts;
        Random random = new();
        readonly List<Image> frames = new();
        readonly Timer burstTimer = new() { Enabled = false };
        readonly Timer frameTimer = new() { Enabled = false };
        LinkedList<Spark> sparks = new();
        IContainer components;
        WavePlayer player = new() { FilePath = "sounds/fire.wav" };

        FireCrackForm()
        {
            InitializeComponent();
            this.LoadResources();
        }

        public static FireCrackForm Instance => instance;

        void LoadResources()
        {
            foreach (string path in Directory.GetFiles(Path.Combine("images", "fireworks"), "*.png"))
            {
                Image image = Image.FromFile(path);
                if (image != null)
                {
                    frames.Add(image);
                }
            }

            BackColor = Color.White;
            TransparencyKey = Color.White;
            Width = Screen.PrimaryScreen.Bounds.Width;
            Height = Screen.PrimaryScreen.Bounds.Height;
            burstTimer.Enabled = false;
            burstTimer.Interval = 1000;
            burstTimer.Tick += OnBurstTimerTick;

            frameTimer.Enabled = false;
            frameTimer.Interval = 70;
            frameTimer.Tick += OnFrameTimerTick;
        }

        void PlaySound() => player.Play();

        /// <summary>
        /// Resets the burst count and clears leftover sparks; the frame timer stays off until the
        /// first burst tick.
        /// </summary>
        public void Start(Form parent, int fireCount = 25)
        {
            if (!Visible)
            {
                Show(parent);
            }
            remainingBursts = fireCount;
            sparks.Clear();
            burstTimer.Enabled = true;
            frameTimer.Enabled = false;
        }

        /// <summary>
        /// Sparks are kept here; the next Start clears them.
        /// </summary>
        public void Stop()
        {
            Visible = false;
            burstTimer.Enabled = false;
            frameTimer.Enabled = false;
        }

        void OnFormPaint(object sender, PaintEventArgs e)
        {
            foreach (Spark spark in sparks)
            {
                if (!spark.Finished)
                {
                    e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    e.Graphics.CompositingQuality = CompositingQuality.HighQuality;
                    e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    e.Graphics.DrawImage(frames[spark.Frame], spark.X, spark.Y, frames[spark.Frame].Width, frames[spark.Frame].Height);
                }
            }
        }

        void OnBurstTimerTick(object sender, EventArgs e)
        {
            if (frames.Count > 0)
            {
                // Positions assume every frame has the size of the first. Max keeps the bound for
                // Random.Next at least 1 when a frame is larger than the window.
                int maxX = Math.Max(1, Width - frames[0].Width);
                int maxY = Math.Max(1, Height - frames[0].Height);
                // Random.Next(3) gives 0 to 2, so each tick adds 1 to 3 sparks, each with its own
                // sound.
                for (int count = random.Next(3) + 1, i = 0; i < count; i++)
                {
                    sparks.AddLast(new Spark { X = random.Next(maxX), Y = random.Next(maxY) });
                    PlaySound();
                }
            }
            remainingBursts--;
            // After the last burst, the frame timer runs alone until every spark has finished.
            if (remainingBursts <= 0)
            {
                burstTimer.Enabled = false;
                frameTimer.Enabled = true;
            }
            else
            {
                if (!frameTimer.Enabled)
                {
                    frameTimer.Enabled = true;
                }
            }
        }

        void OnFrameTimerTick(object sender, EventArgs e)
        {
            bool allFinished = true;
            foreach (Spark spark in sparks)
            {
                if (!spark.Finished)
                {
                    if (allFinished)
                    {
                        allFinished = false;
                    }
                    spark.Advance(frames.Count);
                }
            }
            // With no frames loaded, no sparks are added, so the first frame tick hides the
            // window.
            if (allFinished)
            {
                sparks.Clear();
                frameTimer.Enabled = false;
                Visible = false;
            }
            else
            {
                Invalidate();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// ClientSize set here is replaced by the screen size in LoadResources, which runs
        /// afterwards; DoubleBuffered draws each 70 ms repaint off screen first.
        /// </summary>
        void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions = new SizeF(8F, 20F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1007, 611);
            DoubleBuffered = true;
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FireCrackForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            Text = "FireCrackForm";
            TopMost = true;
            Paint += OnFormPaint;
            ResumeLayout(false);
        }
    }
}
