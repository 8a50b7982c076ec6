/*
 * Draws a small check box that toggles on mouse press and, when a list of warning strings is set,
 * widens to show a warning icon to the right of the box with a tooltip listing those strings. The
 * clicked flag holds the checked value and state holds the visual style. Checked, the mouse
 * handlers and OnPaint all read or write these two fields, and each change calls Invalidate so
 * that OnPaint redraws. OnMouseMove rebuilds the tooltip region from IPOList on every move, and
 * TipRegion pairs a rectangle with its text.
 */
namespace UpgdWiz
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;
    using Galdevia.IPOffice.WhoIs2.Model;
    using System.Collections.Generic;

    /// <summary>
    /// CheckBox with Custom checkbox icon used in unit Selection in WhoIS.
    /// </summary>
    public class CheckBoxEx : Control
    {
        /// <summary>
        /// Flag to store the check mark status
        /// </summary>
        bool clicked;
        /// <summary>
        /// The CheckedChanged Eventhandler
        /// </summary>
        public event EventHandler CheckedStateChanged;

        /// <summary>
        /// The warning when there are any rivalling Non discover IPADDRESS
        /// </summary>
        private List<string> warningList = null;

        /// <summary>
        /// Setting the list does not invalidate the control, so the width and icon only change at
        /// the next paint, where null and empty both mean no warning.
        /// </summary>
        public List<string> IPOList
        {
            get { return this.warningList; }
            set
            {
                this.warningList = value;
            }
        }

        /// <summary>
        /// Property used to set/ get the Check-mark status
        /// </summary>
        public bool Checked
        {
            get
            {
                return this.clicked;
            }

            // Setting Checked from code updates the look but does not raise CheckedStateChanged;
            // only a mouse press raises it.
            set
            {
                if (value)
                {
                    this.clicked = true;
                    this.state = CheckBoxState.CheckedPressed;

                }
                else

                {
                    this.clicked = false;
                    this.state = CheckBoxState.UncheckedNormal;
                }

                Invalidate();
            }
        }

        private Rectangle textRectangleValue = new Rectangle();
        /// <summary>
        /// Visual state passed to the renderer, kept apart from clicked because hover and leave
        /// change the look without changing the value.
        /// </summary>
        CheckBoxState state = CheckBoxState.UncheckedNormal;
        readonly ToolTip tTip = new ToolTip();

        /// <summary>
        /// Rebuilt by OnMouseMove and emptied by OnMouseLeave, so it holds at most one region, the
        /// warning icon's.
        /// </summary>
        private readonly List<TipRegion> tipRegionCollection = new List<TipRegion>();

        /// <summary>
        /// CheckBox CTOR just assigning the predefined properties.
        /// </summary>
        /// <param name="location"></param>
        /// <param name="tag"></param>
        public CheckBoxEx(Point location, ListViewGroup tag)
        {
            this.Location = location;
            // Starts 28 wide as if a warning were shown; OnPaint sets it to 14 or 28 on every
            // paint.
            this.Size = new Size(28, 14);
            this.Text = "";
            this.Font = SystemFonts.IconTitleFont;
            this.Tag = tag;
            this.DoubleBuffered = true;
            this.tTip.ToolTipIcon = ToolTipIcon.Info;
            // All three delays are 5000 ms, while OnMouseMove shows each tip with its own 1500 ms
            // duration.
            this.tTip.AutoPopDelay = 5000;
            this.tTip.ReshowDelay = 5000;
            this.tTip.InitialDelay = 5000;
            this.tTip.ToolTipTitle = Properties.Resources.SCN_INFO_TOOLTIP_TITLE;

        }

        /// <summary>
        /// The tooltip is a component of its own, so it goes with the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.tTip.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Property to discriminate between text and check-box
        /// </summary>
        public Rectangle TextRectangle
        {
            get
            {

                // Measures the unchecked glyph and puts the text area just to its right, so with a
                // 13-pixel glyph and a 28-wide control the result starts at x 13 and is 15 wide.
                using (Graphics g = this.CreateGraphics())
                {

                    // Get all the rendering set and text rectangle value.

                    this.textRectangleValue.X = this.ClientRectangle.X +
                                    CheckBoxRenderer.GetGlyphSize(g,
                                                                  CheckBoxState.UncheckedNormal).Width;

                    this.textRectangleValue.Y = this.ClientRectangle.Y;

                    this.textRectangleValue.Width = this.ClientRectangle.Width -
                                    CheckBoxRenderer.GetGlyphSize(g,
                                                                  CheckBoxState.UncheckedNormal).Width;

                    this.textRectangleValue.Height = this.ClientRectangle.Height;
                }
                return this.textRectangleValue;
            }
        }
        #region OnMethods

        protected override void OnPaint(PaintEventArgs e)
        {
            // Size is decided while painting: 14 by 14 for the bare box, or 28 by 14 to leave room
            // for the icon drawn at x 15.
            if (this.IPOList == null || this.IPOList.Count == 0)
            {
                this.Size = new Size(14, 14);
             }
            else
            {
                this.Size = new Size(28, 14);
            }

            base.OnPaint(e);

            CheckBoxRenderer.DrawCheckBox(e.Graphics,
                ClientRectangle.Location,
                this.TextRectangle,
                Text,
                Font,
                TextFormatFlags.HorizontalCenter,
                clicked,
                state);

            if (this.IPOList != null && this.IPOList.Count>0)
            {
                // Uses the same rectangle as the tip region built in OnMouseMove, so the tooltip
                // appears only over the icon.
                e.Graphics.DrawIcon(Properties.Resources.warning, new Rectangle( new Point(15,0), new Size(14,14) ));
            }

        }

        protected void OnCheckedStateChanged()
        {
            this.CheckedStateChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {

            base.OnMouseDown(e);
            // Toggles on press rather than release, and raises the event after every press.
            if (!clicked)
            {
                clicked = true;
                state = CheckBoxState.CheckedPressed;
                Invalidate();
            }
            else
            {
                clicked = false;
                state = CheckBoxState.UncheckedNormal;
                Invalidate();
            }
            OnCheckedStateChanged();
        }


        protected override void OnMouseHover(EventArgs e)
        {

            base.OnMouseHover(e);
            state = clicked ? CheckBoxState.CheckedHot : CheckBoxState.UncheckedHot;
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {

            base.OnMouseUp(e);
            // Reuses the hover logic to swap the pressed look for the hot one once the button is
            // released.
            this.OnMouseHover(e);
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            state = clicked ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal;
            Invalidate();


            this.tipRegionCollection.Clear();
       }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            this.tipRegionCollection.Clear();
            if (this.IPOList != null && this.IPOList.Count>0)
            {
                string msg = Properties.Resources.SCN_NONDISC_WARNING + "\n";
                foreach (String ipo in this.IPOList)
                {
                    // Each entry goes on its own indented line with a trailing comma, and TrimEnd
                    // then strips the final run of commas and newlines, so a list of a and b gives
                    // the header, then a with a comma, then b.
                    msg += "       " + ipo + ",\n";
                }
                msg = msg.TrimEnd(new char[] { ',', '\n' });
                this.tipRegionCollection.Add(new TipRegion(new Rectangle(new Point(15, 0), new Size(14, 14)), msg));
            }

            foreach (TipRegion tipRegion in this.tipRegionCollection)
            {
                // The first region under the pointer wins and the tip is shown at the cursor; if
                // no region matches, an open tip is hidden.
                if (tipRegion.Region.Contains(e.Location))
                {
                    tTip.Show(tipRegion.ToolTipText, this, e.X, e.Y, 1500);
                    return;
                }
            }
            if (tTip.Active)
            {
                tTip.Hide(this);
            }
        }
    }

    #endregion

    /// <summary>
    /// Immutable pair of a control-relative rectangle and the text shown while the pointer is
    /// inside it.
    /// </summary>
    public class TipRegion
    {
        private readonly Rectangle region;
        private readonly string toolTipText;

        public TipRegion(Rectangle region, string toolTipText)
        {
            this.region = region;
            this.toolTipText = toolTipText;
        }

        public string ToolTipText
        {
            get { return this.toolTipText; }
        }

        public Rectangle Region
        {
            get { return this.region; }
        }
    }

}
