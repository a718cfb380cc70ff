/*
 * Shows a small borderless, topmost tip next to a tile, drawn in that tile's colour slot, which
 * fades in and out. ShowFor sizes and positions the tip from the tile and starts the fade-in; Hide
 * starts the fade-out. A MultimediaTimer set to 16 ms drives both fades. The form is the timer's
 * sync target, so timerElapsed runs on the UI thread and moves Opacity by 0.1 per tick until it
 * passes 0 or 1.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

public sealed class PopupTip : Form
{
    private double m_opacity;
    private bool m_shown;
    private string m_text = string.Empty;
    private int m_colorSlot;
    private System.ComponentModel.IContainer m_components;
    private MultimediaTimer m_timer;

    public PopupTip()
    {
        InitializeComponent();
        // The tip starts fully transparent, so the first ShowFor can fade in from 0.
        Opacity = 0;
    }

    /// <summary>
    /// Paints the tip with the fill and border colours of the tile's colour slot, so a slot
    /// outside the colour tables throws here.
    /// </summary>
    private void paint(object sender, PaintEventArgs e)
    {
        Graphics g = e.Graphics;
        Rectangle rect = ClientRectangle;
        // The border rectangle is one pixel smaller, so the right and bottom edges drawn by
        // DrawRectangle fall inside the client area.
        rect.Width -= 1;
        rect.Height -= 1;

        using (Brush brush = new SolidBrush(OptionsStore.brushColors[m_colorSlot]))
        {
            g.FillRectangle(brush, ClientRectangle);
        }
        using (Pen pen = new Pen(OptionsStore.penColors[m_colorSlot]))
        {
            g.DrawRectangle(pen, rect);
        }

        g.DrawString(m_text, Font, Brushes.Black, 2, 2);
    }

    public void ShowFor(TileNode state)
    {
        int left = state.Form.Left + 5;
        int top = state.Form.Top - 5;
        int width = 0;
        m_colorSlot = state.GetColorSlot();

        // A blank display name is replaced by a fixed placeholder text.
        if (state.DisplayName.Trim() == string.Empty)
        {
            m_text = "启动中...";
        }
        else
        {
            m_text = state.DisplayName;
        }

        using (Graphics graphics = CreateGraphics())
        {
            // The width is the measured text width plus 2 pixels.
            width = TextRenderer.MeasureText(graphics, m_text, Font).Width + 2;
        }

        System.Drawing.Rectangle area = Screen.GetBounds(this);

        // The tip is placed 5 pixels right of and 5 pixels above the tile. It is clamped to 0, or
        // pulled back so its right and bottom edges stay within the screen bounds.
        if (left < 0)
        {
            Left = 0;
        }
        else if ((left + width) > area.Right)
        {
            Left = area.Right - width;
        }
        else
        {
            Left = state.Form.Left + 5;
        }

        if (top < 0)
        {
            Top = 0;
        }
        else if ((top + Height) > area.Bottom)
        {
            Top = area.Bottom - Height;
        }
        else
        {
            Top = state.Form.Top - 5;
        }
        
        Width = width;
        // m_shown records whether the tip is showing or fading in; a second call while shown skips
        // the fade and repaints at full opacity.
        if (!m_shown)
        {
            Opacity = 0;
            m_opacity = 0;
            Visible = true;
            m_shown = true;
            // Start does nothing while the timer is already running, so this begins a fade only
            // when none is in progress.
            m_timer.Start();
        }
        else
        {
            Opacity = 1;
            m_opacity = 1;
            Invalidate();
        }

        Activate();
    }

    public new void Hide()
    {
        m_shown = false;
        // If a fade-in is still running, this only flips its direction. timerElapsed hides the
        // form once the opacity drops below 0.
        m_timer.Start();
    }

    private void timerElapsed(object sender, System.EventArgs e)
    {
        if (m_shown)
        {
            // Starting from 0, ten additions of 0.1 give 0.9999999999999999 in double arithmetic.
            // The fade therefore stops on the eleventh tick, about 176 ms, and Opacity is then set
            // to exactly 1.
            m_opacity += 0.1;
        }
        else
        {
            m_opacity -= 0.1;
        }

        if (m_opacity < 0)
        {
            Opacity = 0;
            m_timer.Stop();
            Visible = false;
        }
        else if (m_opacity > 1)
        {
            Opacity = 1;
            m_timer.Stop();
        }
        else
        {
            Opacity = m_opacity;
        }
    }
    private void InitializeComponent()
    {
        m_timer = new MultimediaTimer();
        SuspendLayout();

        // timer
        m_timer.SetInterval(16);
        m_timer.SetSyncTarget(this);
        m_timer.AddElapsedHandler(timerElapsed);

        // form
        AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        ClientSize = new System.Drawing.Size(404, 71);
        FormBorderStyle = FormBorderStyle.None;
        Name = "MaskForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.Manual;
        Text = "MaskForm";
        TopMost = true;
        Load += new System.EventHandler(MaskForm_Load);
        Paint += new System.Windows.Forms.PaintEventHandler(this.paint);
        ResumeLayout(false);
    }
    private void MaskForm_Load(object sender, System.EventArgs e)
    {
        // The height is the font height plus 4 pixels; ShowFor uses it to keep the tip on screen.
        Height = Font.Height + 4;
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing && (m_components != null))
        {
            m_components.Dispose();
        }

        base.Dispose(disposing);
    }
}
