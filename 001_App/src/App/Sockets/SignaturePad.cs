/*
 * Captures a hand-drawn signature on a WinForms control. While the mouse is held, each move draws
 * an anti-aliased segment straight onto the screen and stores its two endpoints in a pair of
 * parallel lists. On submit, the segments are replayed onto a new bitmap, which is saved to disk
 * as a PNG and posted as multipart form data together with an encoded JSON body. The response text
 * then decides between an error dialog and a script callback forwarded to the parent. Clearing or
 * resizing the control drops every stored segment.
 */
using System;
using System.Net.Http;
using System.Windows.Forms;
using dravirex.widget;
using mpeservice;
using App.Strings;
using App.Controls2;
using System.Drawing;
using System.Collections.Generic;
using System.IO;
using System.Drawing.Imaging;

namespace App.Sockets
{
    class SignaturePad : MPEViewRoot
    {

        /// <summary>
        /// Wrapped view whose size, not this control's, sets the bitmap size on submit.
        /// </summary>
        MPESignatureView self;

        protected PadRenderer SignatureLayer;
        /// <summary>
        /// Graphics for the control surface, used only for live drawing during mouse moves.
        /// </summary>
        Graphics g;
        Bitmap temp;
        /// <summary>
        /// A 3-pixel black pen with round caps, shared by live drawing and the bitmap replay so the
        /// saved strokes match the screen.
        /// </summary>
        Pen p;
        protected Rectangle DirtyRegion;
        protected Image PreviewImage;
        Button butt;
        String PATH = StringTable.CachedText899();

        /// <summary>
        /// A value of -1 means no stroke is in progress, and OnMouseMove ignores moves while either
        /// coordinate is -1.
        /// </summary>
        int lastX = -1, lastY = -1;
        bool doPaint = false;
        public const int ModeVisible = 0;
        public const int ModeHidden = 1;
        public const int ModeCleared = 2;


        /// <summary>
        /// Entry i of this list is the start of segment i and entry i of the next list is its end;
        /// both are added to and cleared together, so their counts match.
        /// </summary>
        List<Point> point_lastX_y = new List<Point>();
        List<Point> point_X_Y = new List<Point>();

        public SignaturePad(MPESignatureView b)
        {
            self = b;

            BackColor = (Color.White);

            g = CreateGraphics();
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            p = new Pen(Color.Black, 3);
            p.StartCap = p.EndCap = System.Drawing.Drawing2D.LineCap.Round;

        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);


            // A new surface Graphics is taken for the resized control, and the stored segments are
            // dropped, so strokes drawn before the resize are not submitted.
            if (g != null) g.Dispose();
            g = CreateGraphics();
            point_lastX_y.Clear();
            point_X_Y.Clear();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

        }

        public override void executeScript(String script)
        {

            // The script goes only to a parent that implements MPEViewRootDelegate; otherwise it
            // is silently dropped.
            if ((Parent != null) && (Parent is MPEViewRootDelegate)) ((MPEViewRootDelegate)Parent).executeScript(script);

        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // A press only sets the anchor point; nothing is drawn until the first move.
            doPaint = true;
            lastX = e.X;
            lastY = e.Y;

        }

        protected override void OnMouseUp(MouseEventArgs e)
        {

            base.OnMouseUp(e);

            doPaint = false;
            lastX = -1;
            lastY = -1;

        }

        protected override void OnMouseMove(MouseEventArgs e)
        {

            base.OnMouseMove(e);
            if (!doPaint || lastX == -1 || lastY == -1)
            {
                return;
            }
            // For example, a press at (10,10) followed by moves to (12,11) and (15,13) yields the
            // segments (10,10)-(12,11) and (12,11)-(15,13).
            g.DrawLine(p, new Point(lastX, lastY), e.Location);

            Point points = new Point(lastX, lastY);
            point_lastX_y.Add(points);
            point_X_Y.Add(e.Location);

            lastX = e.X;
            lastY = e.Y;


        }



        protected override void OnMouseClick(MouseEventArgs e)
        {


            base.OnMouseClick(e);
        }


        /// <summary>
        /// Leaving the control does not end the stroke; doPaint stays true until the mouse button
        /// is released.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {



        }

        public void ApplyCommand(String mod)
        {
            // The signature is cleared before the mode is matched, so an unknown mode still clears
            // it before the ArgumentException is thrown.
            ClearSignature();
            if (StringTable.CachedText900().Equals(mod))
            {
                Visible = true;

            }
            else if (StringTable.CachedText901().Equals(mod))
            {
                Visible = false;

            }
            else if (StringTable.CachedText902().Equals(mod))
            {
                Visible = false;

            }
            else throw new System.ArgumentException(StringTable.CachedText903() + mod);

        }

        public void ClearSignature()
        {

            // Invalidate repaints the white background, and since OnPaint adds nothing, the
            // live-drawn lines disappear.
            Invalidate();

            point_lastX_y.Clear();
            point_X_Y.Clear();

        }

        /// <summary>
        /// All four edges are inclusive: a rectangle at (0,0) with size 10x10 contains (10,10).
        /// </summary>
        public bool IsPointInRect(Point p, Rectangle r)
        {
            if ((p.X >= r.X) && (p.X <= (r.X + r.Width))
                && (p.Y >= r.Y) && (p.Y <= (r.Y + r.Height))) return true;
            return false;
        }

        public async void SubmitSignatureAsync(String signatureId, String fileName, int canvasWidth, int canvasHeight)
        {
            String message = fileName + StringTable.dxx();
            String funcJsCallBack = StringTable.dxy();
            String jsonBody = StringTable.dyb() + signatureId + StringTable.dyc() + fileName + StringTable.CachedText1001();
            String Mscript = UrlEncoder.encrypt(jsonBody);
            try
            {


                // With no segments recorded, a dialog is shown and nothing is saved or posted.
                if (point_lastX_y.Count == 0)
                {
                    MessageDialog emptyDialog = new MessageDialog(StringTable.dyd(), StringTable.GetString229());
                    emptyDialog.ShowDialog();
                    return;
                }
                else
                {

                    if (temp != null) temp.Dispose();
                    temp = new Bitmap(self.Size.Width, self.Size.Height);
                    // Segments are replayed in recorded order onto a new bitmap.
                    for (int i = 0; i < point_lastX_y.Count; i++)
                    {
                        using (Graphics g = Graphics.FromImage(temp))
                        {
                            g.DrawLine(p, point_lastX_y[i], point_X_Y[i]);
                        }
                    }

                    // The file is written under PATH before the upload, and the same bitmap is
                    // then encoded again for the form.
                    temp.Save(PATH + message, ImageFormat.Png);

                    HttpClient client = new HttpClient();
                    var form = new MultipartFormDataContent();
                    form.Add(new StringContent(Mscript), StringTable.CachedText893());
                    var bytes = ToPngBytes(temp);

                    form.Add(new ByteArrayContent(bytes, 0, bytes.Length), StringTable.dye(), message);
                    HttpResponseMessage response = await client.PostAsync(Labels.GetHeader() + StringTable.dyf(), form);
                    // A non-success status throws, so it lands in the catch and shows the same
                    // dialog as a failed response.
                    response.EnsureSuccessStatusCode();
                    client.Dispose();

                    string sd = response.Content.ReadAsStringAsync().Result;
                    // A response body containing this marker counts as a failure: the signature is
                    // cleared and a dialog is shown, with no callback.
                    if (sd.Contains(StringTable.dyg()))
                    {
                        ClearSignature();
                        MessageDialog dialog = new MessageDialog(StringTable.dyh(), StringTable.GetString229());
                        dialog.ShowDialog();
                        return;
                    }

                    executeScript(funcJsCallBack);
                    ClearSignature();
                }




            }
            catch (Exception)
            {
                MessageDialog dialog = new MessageDialog(StringTable.dyh(), StringTable.GetString229());
                dialog.ShowDialog();
            }
        }
        /// <summary>
        /// Encodes the bitmap to PNG in memory and returns the bytes; the caller keeps ownership of
        /// the bitmap, which must not yet be disposed.
        /// </summary>
        public static byte[] ToPngBytes(Bitmap Image)
        {
            using (var stream = new MemoryStream())
            {
                Image.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}
