namespace UpgdWiz
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;

    /// <summary>
    /// User extended ListView
    /// This is need to modify the Column width if the userinterface is too big to handle.
    /// </summary>
    public class ListViewEX : ListView
    {
        #region Winproc
        /// <summary>
        /// Win32 message identifiers intercepted in WndProc.
        /// </summary>
        const int WM_PAINT = 0x000F;

        //Horizontal scroll message
        const int WM_HSCROLL = 0x0114;

        //Vertical scroll message
        const int WM_VSCROLL = 0x0115;

        const int WM_MOUSEWHEEL = 0x020A;
        #endregion

        private IContainer components;

        public ListViewEX()
        {
            InitializeComponent();
            this.DoubleBuffered = true;
            // Together with DoubleBuffered, all painting happens in WM_PAINT on a back buffer.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        }

        /// <summary>
        /// The Scroll Eventhandler
        /// </summary>
        public event EventHandler Scroll;

        /// <summary>
        /// The custom scroll activity.
        /// </summary>
        protected void OnScroll()
        {
            this.Scroll?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// bool type to make the flag state to indicate
        /// whether the last column needs to be in the window.
        /// </summary>
        private bool _fillLastColumn;
        public bool FillLastColumn
        {
            get { return _fillLastColumn; }
            set { this._fillLastColumn = value; }
        }

        /// <summary>
        /// WinMessage procedure to capture the sample.
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            // The last column is resized before the base control paints, so each repaint draws the
            // adjusted width.
            if (m.Msg == WM_PAINT)
            {
                if (this._fillLastColumn)
                {
                    // A width of -2 tells the native list view to stretch the column to fill the
                    // remaining client width. This only applies in Details view.
                    if (this.View == View.Details && this.Columns.Count > 0)
                        // Resize the width  to fill the rest of the window. 
                        this.Columns[this.Columns.Count -1].Width = -2;
                }
            }
            base.WndProc(ref m);

            // Scroll is raised after base processing, so handlers see the new scroll position.
            // Wheel movement also counts as scrolling.
            if (m.Msg == WM_HSCROLL || m.Msg == WM_VSCROLL || m.Msg == WM_MOUSEWHEEL)
            {
                //Custom action needed in this Control.
                this.OnScroll();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout(false);
        }

    }
}
