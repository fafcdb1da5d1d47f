/*
 * Paints menu, toolbar and popup command items in a gradient style built from the system
 * ProfessionalColors, and also measures them. SyncSystem loads the colors into instance brushes
 * and into a static CommandPaint shared by all commands, and painting code calls it on demand when
 * its brushes are still missing. Paint is the central routine: it fills backgrounds and frames,
 * draws separators, calls owner-draw handlers, images, check glyphs, text and selector arrows,
 * then hands the item to PaintToolBarCommand. Images come from one horizontal strip set by
 * SetImage, in which item pos starts at x = pos * cxImage. Cached ImageAttributes per image
 * variant and a cached derived bitmap stay alive until Dispose or SetImage releases them.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms.Internal
{
    /// <summary>
    /// Provides visual style for command controls like Menus, Toolbars, PopupMenus, etc.
    /// </summary>
    public sealed partial class PaintXP : ICommandPaint, IUIPaint
    {
        /// <summary>
        /// Width in pixels of the popup selector area on the right of an item, and of the strip
        /// cell that DoCheck centers its glyph in.
        /// </summary>
        const int SeparatorWidth = 11;
        /// <summary>
        /// Gap between a button frame and its image, scaled once to screen units in the
        /// constructor.
        /// </summary>
        readonly int _ClrGap;
        readonly int _SeparatorGap;
        /// <summary>
        /// Cached attributes indexed by the ImageVariant value, filled lazily by PaintBitmap and
        /// released by DisposePens.
        /// </summary>
        private readonly ImageAttributes[] variantAttributes;
        private readonly ResultKind _colorMode;
        /// <summary>
        /// Button size in screen pixels, and the width of a list item's left image strip, which
        /// stays cx + 2 after every resize.
        /// </summary>
        int cx, cy, cxLH;
        /// <summary>
        /// Size of one image cell in the strip; cxImage is also the step between cells in the
        /// strip.
        /// </summary>
        int cxImage, cyImage;
        /// <summary>
        /// Bitmap derived from imImage for the faded overlay; built once and dropped by
        /// DisposeBitmaps whenever the image changes.
        /// </summary>
        private Bitmap imageBmp;
        Image imImage;
        internal Bitmap checkBitmap;
        Font _FontText;
        CommandPaintStyle _Style;

        Brush brushHilite;
        Brush brushPushed;
        Brush brushNormal;
        Color clrBase;
        Color clrHiliteBegin;
        Color clrHiliteMiddle;
        Color clrHiliteEnd;
        Color clrPushedBegin;
        Color clrPushedMiddle;
        Color clrPushedEnd;
        Color clrToolBarBegin;
        Color clrToolBarMiddle;
        Color clrToolBarEnd;
        Color clrNormal;
        Pen penBorder;
        /// <summary>
        /// Set once SyncSystem has run; only PaintImage checks it.
        /// </summary>
        bool fSynced;

        /// <summary>
        /// Lazily created text formats, static and shared by every instance.
        /// </summary>
        static StringFormat formatCenterLine;
        static StringFormat formatCenterLineVert;
        static StringFormat formatCenterLineLeft;

        /// <summary>
        /// Shared drawing objects (background, text brushes, font, separator pens) used by
        /// OnDrawItem and rebuilt by SyncSystem.
        /// </summary>
        static CommandPaint cmdPaint;
        /// <summary>
        /// Subtracted from the measured width of non-text items in OnMeasureItem.
        /// </summary>
        static int itemWidthOffset;

        /// <summary>
        /// Supplies the menu font when no explicit font has been set.
        /// </summary>
        internal static ICommandUI commandUI;

        /// <summary>
        /// Creates an instance of <see cref="PaintXP"/>.
        /// </summary>
        public PaintXP()
        {
            // Default layout assumes a 22-pixel logical button. LogicalToScreen scales it, and the
            // left strip is two pixels wider.
            _ClrGap = ScaleInfoBase.LogicalToScreen(2);
            _SeparatorGap = ScaleInfoBase.LogicalToScreen(4);
            cx = cy = ScaleInfoBase.LogicalToScreen(22);
            cxLH = cx + 2;
            variantAttributes = new ImageAttributes[3];
            _Style = CommandPaintStyle.Style2003;
            _colorMode = ResultKind.Failure;
        }
        /// <summary>
        /// Disposes the object.
        /// </summary>
        public void Dispose()
        {
            // Releases the faded bitmap, the check glyph, the cached attributes and the instance
            // brushes and pen. The shared static CommandPaint is left alone.
            DisposeBitmaps();
            if (checkBitmap != null)
            {
                checkBitmap.Dispose();
                checkBitmap = null;
            }
            DisposePens();
        }
        void DisposeBitmaps()
        {
            if (imageBmp != null)
            {
                imageBmp.Dispose();
                imageBmp = null;
            }
        }
        void DisposePens()
        {
            // Each cached attributes slot is disposed and nulled, so PaintBitmap rebuilds it on
            // the next draw.
            for (int i = 0; i < variantAttributes.Length; ++i)
            {
                if (variantAttributes[i] != null)
                {
                    variantAttributes[i].Dispose();
                    variantAttributes[i] = null;
                }
            }

            // These brushes and the pen are disposed but not nulled. SyncSystem replaces them
            // right after calling this method.
            if (brushHilite != null)
                brushHilite.Dispose();

            if (brushPushed != null)
                brushPushed.Dispose();

            if (brushNormal != null)
                brushNormal.Dispose();

            if (penBorder != null)
                penBorder.Dispose();
        }
        #region ICommandPaint Members
        /// <exclude />
        Font ICommandPaint.Font
        {
            get
            {
                return _FontText;
            }
            set
            {
                _FontText = value;
            }
        }
        /// <exclude />
        CommandPaintStyle ICommandPaint.Style
        {
            get
            {
                return _Style;
            }
            set
            {
                _Style = value;
            }
        }
        /// <summary>
        /// Takes the colors and the font of the system for painting menus (<paramref name="menu"/> true) or tool bars.
        /// </summary>
        public void SyncSystem(bool menu, CommandStyles cmdStyle)
        {
            // Releases the previous brushes, pen and image attributes before new ones are created,
            // so repeated syncs do not pile up GDI objects.
            DisposePens();

            clrBase = SystemColors.Control;
            // Begin/Middle/End triples feed the three-stop vertical gradients in PaintFrame and
            // the horizontal menu bar gradient in Paint.
            clrNormal = System.Windows.Forms.ProfessionalColors.ButtonCheckedHighlight;
            clrHiliteBegin = System.Windows.Forms.ProfessionalColors.ButtonSelectedGradientBegin;
            clrHiliteMiddle = System.Windows.Forms.ProfessionalColors.ButtonSelectedGradientMiddle;
            clrHiliteEnd = System.Windows.Forms.ProfessionalColors.ButtonSelectedGradientEnd;
            clrPushedBegin = System.Windows.Forms.ProfessionalColors.ButtonPressedGradientBegin;
            clrPushedMiddle = System.Windows.Forms.ProfessionalColors.ButtonPressedGradientMiddle;
            clrPushedEnd = System.Windows.Forms.ProfessionalColors.ButtonPressedGradientEnd;
            clrToolBarBegin = System.Windows.Forms.ProfessionalColors.ToolStripGradientBegin;
            clrToolBarMiddle = System.Windows.Forms.ProfessionalColors.ToolStripGradientMiddle;
            clrToolBarEnd = System.Windows.Forms.ProfessionalColors.ToolStripGradientEnd;

            brushNormal = new SolidBrush(clrNormal);
            brushHilite = new SolidBrush(System.Windows.Forms.ProfessionalColors.ButtonSelectedHighlight);
            brushPushed = new SolidBrush(System.Windows.Forms.ProfessionalColors.ButtonPressedHighlight);
            penBorder = new Pen(System.Windows.Forms.ProfessionalColors.ButtonSelectedBorder);

            // shared drawing objects of the commands
            cmdPaint.Dispose();
            cmdPaint.brushBack = new SolidBrush(menu ? System.Windows.Forms.ProfessionalColors.ToolStripDropDownBackground : clrBase);
            cmdPaint.brushText = menu ? SystemBrushes.MenuText : SystemBrushes.ControlText;
            cmdPaint.brushTextDisabled = new SolidBrush(SystemColors.GrayText);
            // Font priority: the font set through ICommandPaint.Font, then the command UI's menu
            // font, then the system menu font.
            if (_FontText != null)
                cmdPaint.fontText = _FontText;
            else if (commandUI != null)
                cmdPaint.fontText = commandUI.MenuFont;
            else
                cmdPaint.fontText = SystemFonts.MenuFont;
            // The text gap depends on cxLH and cxImage, so SyncSystem should run after SetImage to
            // pick up the current image size.
            cmdPaint.xGapText = ListGapText;
            cmdPaint.cmdStyle = cmdStyle;

            fSynced = true;
        }

        #endregion
        #region IUIPaint Members
        /// <exclude />
        void IUIPaint.PaintImage(IGraphicsEx g, int pos, HiliteFlags flags, CommandStates state, ref Rectangle rc, ref CommandPaint pm)
        {
            bool fOn = (flags & HiliteFlags.On) != 0;
            bool fPushed = (flags & HiliteFlags.Pushed) != 0;
            bool fChecked = (state & CommandStates.Checked) != 0;
            bool fDisabled = (state & CommandStates.Disabled) != 0;

            // A highlighted or checked button gets a frame, and system colors are loaded first if
            // they never were. An item marked only Off has its background repainted instead.
            if (fOn || fChecked)
            {
                if (!fSynced)
                    SyncSystem(false, CommandStyles.None);

                PaintFrame(g, rc.X, rc.Y, rc.Width, rc.Height, fOn, fPushed, false);
            }
            else if ((flags & HiliteFlags.Off) != 0)
            {
                // rc is widened and heightened by one pixel only so that the background also
                // covers the right and bottom frame edges. It is restored because rc is passed by
                // ref and the caller still uses it.
                rc.Width += 1;
                rc.Height += 1;
                pm.DrawBackground(g, rc);
                rc.Width -= 1;
                rc.Height -= 1;
            }

            // A pos of -1 means no image, so only the frame or background is painted.
            if (pos == -1)
                return;

            // A negative imageGap in the paint object means the default gap. The image sits one
            // pixel inside the gap, e.g. gap 2 puts it at rc.X + 3.
            int clrGap = pm.imageGap;
            if (clrGap < 0)
                clrGap = _ClrGap;

            Rectangle _rc = new Rectangle(rc.X + clrGap + 1, rc.Y + clrGap + 1, cxImage, cyImage);
            int nBmpPos = pos * cxImage;
            PaintBitmap(g, ref _rc, nBmpPos, fDisabled ? ImageVariant.Grayscale : ImageVariant.Plain);

            if ((state & CommandStates.Popup) != 0)
                PaintSelectorArrow(g, rc.X, rc.Y, rc.Width, rc.Height, fOn, fDisabled);
        }
        /// <summary>
        /// A non-negative spacing is a logical value and gets scaled; a negative one means the
        /// default gap, which is already in screen units.
        /// </summary>
        Size IUIPaint.CalcSize(int extraSpacing)
        {
            int _extraSpacing = (extraSpacing >= 0 ? ScaleInfoBase.LogicalToScreen(extraSpacing) : _ClrGap);
            return CalcSize(_extraSpacing);
        }
        /// <summary>
        /// Example with an unscaled 16x16 image and gap 2: 16 + 2*2 + 2 = 22 on each side, the same
        /// as the default button size.
        /// </summary>
        private Size CalcSize(int extraSpacing)
        {
            return new Size(ScaleInfoBase.LogicalToScreen(this.cxImage) + 2 * extraSpacing + 2,
                ScaleInfoBase.LogicalToScreen(this.cyImage) + 2 * extraSpacing + 2);
        }
        /// <exclude />
        public void SetImage(Image img, int wImg, int hImg)
        {
            // The cell size must be set before CalcSize, which derives the button size and left
            // strip width from it.
            imImage = img;

            cxImage = wImg;
            cyImage = hImg;
            Size _cxcy = CalcSize(_ClrGap);
            cx = _cxcy.Width;
            cy = _cxcy.Height;

            cxLH = cx + 2;
            // The cached faded bitmap was built from the previous image, so it is released here
            // and rebuilt on demand.
            DisposeBitmaps();
        }

        #endregion

        #region Drawing functions

        /// <summary>
        /// Draws the arrow glyph (check strip cell On) in the rightmost SeparatorWidth pixels. When
        /// highlighted, a border-colored vertical line separates that area from the rest of the
        /// button.
        /// </summary>
        private void PaintSelectorArrow(IGraphicsEx g, int x, int y, int cx, int cy, bool fHilite, bool fDisabled)
        {
            int xx = x + cx - SeparatorWidth;
            DoCheck(g, SwitchState.On, xx, y, SeparatorWidth, cy, fDisabled);

            if (fHilite)
                g.DrawLine(penBorder, xx, y, xx, y + cy);
        }

        private void DrawSeparatorLine(IGraphicsEx g, int x, int y, int cx, int cy, ref CommandPaint pm)
        {
            // In gradient mode a second line in the light pen is drawn one pixel right and down of
            // the dark one, which needs penSeparatorLight to have been created.
            g.DrawLine(pm.penSeparatorDark, x, y, cx, cy);

            if (_colorMode == ResultKind.Failure)
            {
                x++;
                cx++;
                y++;
                cy++;
                g.DrawLine(pm.penSeparatorLight, x, y, cx, cy);
            }
        }

        /// <summary>
        /// Main painting method
        /// </summary>
        /// <param name="cmds">The command collection</param>
        /// <param name="gx">Graphics context</param>
        /// <param name="r">Drawing rectangle</param>
        /// <param name="flags">Controls how the command paints</param>
        /// <param name="cmd">The command being drawn</param>
        /// <param name="hiliteFlags">Hilight flags</param>
        /// <param name="cmdPaint">Paint object</param>
        /// <param name="nCmd">Command index for ownerdraw</param>
        /// <param name="nExtra">Extra parameter for ownerdraw</param>
        public void Paint(ICommandCollection cmds, IGraphicsEx gx,
            ref Rectangle r, CommandPaintFlags flags,
            ICommand cmd,
            HiliteFlags hiliteFlags,
            ref CommandPaint cmdPaint,
            int nCmd, int nExtra)
        {
            // These locals shadow the cx and cy fields. Later code uses this.cx and this.cy where
            // the standard button size is meant rather than the item rectangle.
            int x = r.X;
            int y = r.Y;
            int cx = r.Width;
            int cy = r.Height;

            bool fList = (flags & CommandPaintFlags.List) != 0;
            bool fCombo = (flags & CommandPaintFlags.Combo) != 0;
            bool fComboEdit = (flags & CommandPaintFlags.ComboEdit) != 0;
            int gap;
            Brush brush;

            // List items (menus) first get the left image strip. With MenuFixes the rectangle is
            // moved 4 pixels left and the strip covers the whole item width plus one.
            if (fList)
            {
                if ((flags & CommandPaintFlags.MenuFixes) != 0)
                {
                    x -= 4;
                    cx += 4;
                    gap = cx + 1;
                }
                else
                    gap = cxLH;

                bool fDisposeBrush = false;

                // The menu bar strip gets a horizontal gradient brush created for this call, so it
                // is disposed after the fill. Any other list uses the shared background brush,
                // which must not be disposed.
                if ((flags & CommandPaintFlags.MenuBar) != 0)
                {
                    if (_colorMode != ResultKind.Success)
                    {
                        fDisposeBrush = true;
                        brush = CreateBrushHelper(false, x, y, gap, cy, clrToolBarBegin, clrToolBarMiddle, clrToolBarEnd);
                    }
                    else
                        brush = SystemBrushes.Control;
                }
                else
                {
                    brush = cmdPaint.brushBack;
                }

                gx.FillRectangle(brush, x, y, gap, cy);

                if (fDisposeBrush)
                    brush.Dispose();
            }

            // A null command is a separator. Its pens are created lazily on the paint object
            // passed by ref, so they persist in the caller's copy.
            if (cmd == null)
            {
                if (cmdPaint.penSeparatorDark == null)
                {
                    if (_colorMode != ResultKind.Success)
                    {
                        cmdPaint.penSeparatorDark = new Pen(System.Windows.Forms.ProfessionalColors.SeparatorDark);
                        cmdPaint.penSeparatorLight = new Pen(System.Windows.Forms.ProfessionalColors.SeparatorLight);
                    }
                    else
                        cmdPaint.penSeparatorDark = new Pen(SystemColors.ControlDark);
                }

                // A list separator clears the area right of the image strip and, for text menus,
                // draws a line at y starting at the text column.
                if (fList)
                {
                    int xLeft = x + cxLH;
                    Rectangle rSep = new Rectangle(xLeft, y, cx - xLeft + 1, cy + 1);
                    gx.FillRectangle(cmdPaint.brushBack, rSep);

                    if ((flags & CommandPaintFlags.Text) != 0)
                        gx.DrawLine(cmdPaint.penSeparatorDark, x + cmdPaint.xGapText, y, r.Right, y);
                    return;
                }

                // A separator on a horizontal toolbar is a vertical line centered in the separator
                // gap, spanning the standard button height minus 3 pixels at the top and 5 at the
                // bottom. On a vertical toolbar it is a horizontal line across the standard button
                // width.
                if ((flags & CommandPaintFlags.Horz) != 0)
                {
                    int xx = x + _SeparatorGap / 2;
                    DrawSeparatorLine(gx, xx, y + 3, xx, y + this.cy - 5, ref cmdPaint);
                }
                else
                {
                    int yy = y + _SeparatorGap / 2;
                    DrawSeparatorLine(gx, x, yy, x + this.cx, yy, ref cmdPaint);
                }
                return;
            }

            // Non-combo items lose two pixels of height for the frame and content. The text later
            // still centers on the full r.Height.
            if (!fCombo)
                cy -= 2;

            CommandStyles cmdStyle = cmd.Style;
            CommandStates state = cmd.State;
            ISubCommandList subCmds = cmd.SubCommands;

            // NoCheck and NoSelector let the caller suppress the check and selector look, and
            // ForceDisabled makes an enabled command draw as disabled.
            bool fChecked = (state & CommandStates.Checked) != 0 && (flags & CommandPaintFlags.NoCheck) == 0;
            bool fDisabled = (state & CommandStates.Disabled) != 0 || (flags & CommandPaintFlags.ForceDisabled) != 0;
            bool fHilite = (hiliteFlags & HiliteFlags.On) != 0;
            bool fPushed = (hiliteFlags & HiliteFlags.Pushed) != 0;
            bool fSelector = (cmdStyle & CommandStyles.Selector) != 0 && (flags & CommandPaintFlags.NoSelector) == 0;

            // Disabled items never show a hover highlight.
            if (fDisabled)
                fHilite = false;

            if (fHilite || fChecked)
            {
                // The frame brushes are created on first use when SyncSystem has not been called
                // yet.
                if (brushPushed == null)
                    SyncSystem(false, CommandStyles.None);

                // A checked menu item gets a square check frame of side min(cx, cy) over the image
                // strip. When hovered, the whole item is framed first; otherwise only the area
                // right of the strip is cleared.
                if (fChecked && fList)
                {
                    if (fHilite)
                        PaintFrame(gx, x, y, cx, cy, true, false, fCombo);
                    else
                        gx.FillRectangle(cmdPaint.brushBack, x + cxLH, y, cx + 1 - cxLH, cy + 1);

                    PaintFrame(gx, x, y, Math.Min(cx, cy), cy, fHilite, false, fCombo);
                }
                else
                {
                    cmdPaint.DrawBackground(gx, r);
                    PaintFrame(gx, x, y, cx, cy, fHilite, fPushed, fCombo);
                }
            }
            else if ((hiliteFlags & HiliteFlags.Off) != 0)
            {
                // The Off repaint is one pixel wider than r. In lists it starts after the image
                // strip so the strip gradient is kept.
                Rectangle rSel = new Rectangle(x, y, r.Width + 1, r.Height);

                if (fList)
                {
                    rSel.X += cxLH;
                    rSel.Width -= cxLH;
                }

                cmdPaint.DrawBackground(gx, rSel);
            }

            bool fText = (flags & CommandPaintFlags.Text) != 0;

            // TextOnly, whether from the shared paint style or from the command itself, skips
            // owner draw, images and arrows and forces text.
            if (((cmdPaint.cmdStyle | cmdStyle) & CommandStyles.TextOnly) != 0)
            {
                fText = true;
            }
            else
            {
                // For owner draw the handler receives the command index, unless the item shows a
                // child's image or is the edit part of a virtual-list combo, in which case a
                // sub-command index based on the current selection is passed.
                if ((cmdStyle & CommandStyles.OwnerDraw) != 0 || (flags & CommandPaintFlags.ForceOwnerDraw) != 0)
                {
                    int nItem = nCmd;
                    DrawItemCmdState states = DrawItemCmdState.Default;

                    if (fHilite)
                        states |= DrawItemCmdState.Selected;

                    if ((flags & CommandPaintFlags.Toolbar) != 0)
                        states |= DrawItemCmdState.Toolbar;

                    if ((cmdStyle & CommandStyles.ChildImage) != 0)
                    {
                        nItem = subCmds[subCmds.SelectedIndex];
                    }
                    else if ((cmdStyle & CommandStyles.VirtualList) != 0 && fComboEdit)
                    {
                        if ((flags & CommandPaintFlags.NoListSel) == 0)
                            nItem = subCmds.SelectedIndex;

                        states |= DrawItemCmdState.ComboBoxEdit;
                    }

                    if (fDisabled)
                        states |= DrawItemCmdState.Disabled;

                    // The width is narrowed only for the owner-draw call so the handler cannot
                    // paint over the selector arrow, then restored for the arrow drawn below.
                    if (fSelector)
                        cx -= SeparatorWidth;

                    cmds.OnDrawItem(gx.Graphics, cmdPaint.fontText, cmd.ID, nItem, x, y, cx, cy, states, nExtra);

                    if (fSelector)
                        cx += SeparatorWidth;
                }

                // The strip offset is pos * cxImage, e.g. image index 3 with 16-pixel cells starts
                // at x = 48.
                int pos = cmd.ImageIndex;

                if ((flags & CommandPaintFlags.NoImage) != 0)
                    pos = -1;

                if (pos != -1)
                {
                    int nBmpPos = pos * cxImage;
                    int xOffset, yOffset;

                    // Buttons inset the image by the gap plus one pixel. Combos use a fixed left
                    // inset of 1 pixel (edit part) or 3 pixels and no vertical inset.
                    if (!fCombo)
                    {
                        xOffset = _ClrGap + 1;
                        yOffset = _ClrGap + 1;
                    }
                    else
                    {
                        xOffset = fComboEdit ? 1 : 3;
                        yOffset = 0;
                    }

                    Rectangle _rc = new Rectangle(x + xOffset, y + yOffset, cxImage, cyImage);
                    PaintBitmap(gx, ref _rc, nBmpPos, fDisabled ? ImageVariant.Grayscale : ImageVariant.Plain);
                }
                else
                {
                    // Without an image, a checked menu item shows the check glyph centered in the
                    // standard button area, and any command that is not owner drawn falls back to
                    // showing its text.
                    if (fList && fChecked)
                        DoCheck(gx, SwitchState.Off, x, y, this.cx, this.cy, fDisabled);

                    if ((cmdStyle & CommandStyles.OwnerDraw) == 0)
                        fText = true;
                }

                if (fSelector)
                    PaintSelectorArrow(gx, x, y, cx, cy, fHilite, fDisabled);
            }

            if (fText)
            {
                string text = cmd.Text;
                // Text is grayed only for commands that are disabled and not also Default.
                bool fDisabledText = (state & (CommandStates.Disabled | CommandStates.Default)) == CommandStates.Disabled;

                if (fList)
                {
                    if (formatCenterLineLeft == null)
                    {
                        formatCenterLineLeft = new StringFormat();
                        formatCenterLineLeft.LineAlignment = StringAlignment.Center;
                        formatCenterLineLeft.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
                    }

                    int gText;

                    // The text column is fixed at 20 or 21 pixels for combos, the shared text gap
                    // for the menu bar, and just past the image strip for menus. IndentText adds
                    // another 12 pixels.
                    if (fCombo)
                        gText = fComboEdit ? 20 : 21;
                    else if ((flags & CommandPaintFlags.MenuBar) != 0)
                        gText = cmdPaint.xGapText;
                    else
                        gText = cxLH;

                    if ((flags & CommandPaintFlags.IndentText) != 0)
                        gText += 12;

                    Font font;
                    font = cmdPaint.fontText;

                    // Default items draw in a bold copy of the font, which is disposed right after
                    // DrawString. The shared font itself is never disposed here.
                    if ((state & CommandStates.Default) != 0)
                    {
                        font = new Font(font, FontStyle.Bold);
                    }

                    // Just draw the text centered vertically
                    gx.DrawString(text, font, fDisabledText ? cmdPaint.brushTextDisabled : cmdPaint.brushText, x + gText, y + r.Height / 2, formatCenterLineLeft);

                    if ((state & CommandStates.Default) != 0)
                        font.Dispose();
                }
                else
                {
                    // Both toolbar formats are created together on first use; the vertical one is
                    // a copy of the centered one with vertical text direction.
                    if (formatCenterLine == null)
                    {
                        formatCenterLine = new StringFormat();
                        formatCenterLine.LineAlignment = StringAlignment.Center;
                        formatCenterLine.Alignment = StringAlignment.Center;
                        formatCenterLine.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
                        formatCenterLineVert = new StringFormat(formatCenterLine);
                        formatCenterLineVert.FormatFlags |= StringFormatFlags.DirectionVertical;
                    }

                    // Toolbar text is centered in the full rectangle r, using vertical text when
                    // the toolbar is not horizontal.
                    gx.DrawString(text, cmdPaint.fontText, fDisabledText ? cmdPaint.brushTextDisabled : cmdPaint.brushText, (RectangleF)r, (flags & CommandPaintFlags.Horz) != 0 ? formatCenterLine : formatCenterLineVert);

                    if (fSelector)
                        PaintSelectorArrow(gx, x, y, cx, cy, fHilite, fDisabled);
                }
            }

            // This runs for every non-separator command, after all its drawing.
            PaintToolBarCommand(cmds, gx, cmd, r, fSelector);
        }

        private void PaintToolBarCommand(ICommandCollection cmds, IGraphicsEx gx, ICommand cmd, Rectangle rc, bool fSelector)
        {
            // Only interactive collections get this pass. The selector area is removed from the
            // rectangle first, and the current object of gx is reset to null afterwards so it does
            // not stay set for later drawing.
            if (!cmds.Interactive)
                return;

            if (fSelector)
                rc.Width -= SelectorBox;

            gx.RenderToolBarCommand(cmd.ID, (IUIObject)null, rc);
            gx.FillRectangle(Brushes.Transparent, rc);
            gx.CurrentObject = null;
        }

        /// <exclude />
        public void OnMeasureItem(ICommandCollection cmds, MeasureItemCmdEventArgs e, CommandPaintFlags flags, ICommand cmd, int nCmd)
        {
            // The font is taken from the explicit setting or from commandUI, and separators only
            // need that font field set before returning.
            e.font = _FontText != null ? _FontText : commandUI.MenuFont;

            if (cmd == null)
            {
                // Separators measure 3 logical pixels in both directions.
                int size = ScaleInfoBase.LogicalToScreen(3);
                e.ItemHeight = size;
                e.ItemWidth = size;
                return;
            }

            if ((flags & CommandPaintFlags.Text) != 0)
            {
                // Text items are the standard button height plus one. Their width is the text
                // measured with e.Font plus the leading area: the menu bar text gap plus 12 scaled
                // pixels, or the menu's image strip.
                e.ItemHeight = cy + 1;

                if ((flags & CommandPaintFlags.MenuBar) != 0)
                    e.ItemWidth = ListGapText + ScaleInfoBase.LogicalToScreen(12);
                else
                    e.ItemWidth = cxLH;

                e.ItemWidth += (int)e.Graphics.MeasureString(cmd.Text, e.Font).Width;
                return;
            }

            Size sizeItem;

            // Owner-draw items ask the collection for their size, and others use the standard
            // button size. The width is then reduced by itemWidthOffset and 4 pixels in both
            // cases.
            if ((cmd.Style & CommandStyles.OwnerDraw) != 0)
            {
                cmds.OnMeasureItem(e);
                sizeItem = new Size(e.ItemWidth, e.ItemHeight);
            }
            else
                sizeItem = new Size(cx, cy);

            e.ItemWidth = sizeItem.Width - itemWidthOffset - 4;
            e.ItemHeight = sizeItem.Height;
        }

        /// <exclude />
        public void OnDrawItem(ICommandCollection cmds, DrawItemCmdEventArgs e, CommandPaintFlags flags, ICommand cmd, int nCmd)
        {
            Rectangle rc = e.Bounds;
            // Only the Selected state maps to a hover highlight; every other state repaints as
            // Off.
            HiliteFlags hilite = (e.State & DrawItemCmdState.Selected) != 0 ? HiliteFlags.On : HiliteFlags.Off;

            // Non-combo items are drawn one pixel narrower so that frames drawn with
            // DrawRectangle, which reaches one pixel past the width, stay inside the bounds.
            if ((flags & CommandPaintFlags.Combo) == 0)
                rc.Width -= 1;

            // Owner-draw menus may arrive before any sync, so the shared objects are loaded in
            // menu mode.
            if (cmdPaint.brushBack == null)
                SyncSystem(true, CommandStyles.None);

            using (GraphicsEx g = new GraphicsEx(e.Graphics, false))
            {
                // The static paint object goes by ref, so lazily created separator pens are kept
                // for later items.
                Paint(cmds, g, ref rc, flags, cmd, hilite, ref cmdPaint, nCmd, 0);
            }
        }
        #endregion
        #region Sizing functions

        /// <summary>
        /// Gets the X gap from the start of the drawing area and the text
        /// of the listitem
        /// </summary>
        public int ListGapText { get { return cxLH + cxImage / 2; } }
        /// <summary>
        /// Returns the size of the object.
        /// </summary>
        public Size SizeFull { get { return new Size(cx, cy); } }
        /// <summary>
        /// Returns the size of the gap around images.
        /// </summary>
        public Size SizeGap { get { return new Size(_ClrGap, _ClrGap); } }

        /// <summary>
        /// Gets the gap at the separator mark.
        /// </summary>
        public int SeparatorGap { get { return _SeparatorGap; } }

        /// <summary>
        /// Gets en empty space for submenu popup selector, in logical units
        /// </summary>
        public int SelectorBox { get { return SeparatorWidth; } }
        #endregion
        #region Check things

        /// <summary>
        /// The check bitmap is a strip of 7x6 cells, and the SwitchState value picks the cell (cell
        /// n starts at x = 7n). The glyph is centered, e.g. in an 11x22 area at offset (2, 8).
        /// </summary>
        private void DoCheck(IGraphicsEx g, SwitchState type, int x, int y, int cx, int cy, bool fDisabled)
        {
            ImageAttributes ia;
            ColorMatrix cm;
            Color clr;

            // The glyph bitmap is loaded once from an embedded resource and kept until Dispose.
            if (checkBitmap == null)
                checkBitmap = new Bitmap(typeof(Chart), "Res.Check.png");

            if (!fDisabled)
            {
                g.DrawImage(checkBitmap, x + (cx - 7) / 2, y + (cy - 6) / 2, new Rectangle(7 * (int)type, 0, 7, 6));
                return;
            }
            // For disabled glyphs, the translation row of an identity color matrix adds GrayText's
            // RGB components as 0..1 fractions to every pixel, so black glyph pixels come out
            // exactly GrayText. The attributes are created and disposed on every call.
            ia = new ImageAttributes();
            cm = new ColorMatrix();
            clr = SystemColors.GrayText;
            cm.Matrix40 = clr.R / 255f;
            cm.Matrix41 = clr.G / 255f;
            cm.Matrix42 = clr.B / 255f;
            ia.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

            g.DrawImage(checkBitmap,
                new Rectangle(x + (cx - 7) / 2, y + (cy - 6) / 2, 7, 6),
                7 * (int)type, 0, 7, 6,
                GraphicsUnit.Pixel, ia);

            ia.Dispose();
        }

        /// <summary>
        /// Builds a two-color linear gradient over the rectangle. A non-empty middle color adds a
        /// three-stop blend with clr1 exactly halfway. The caller owns and disposes the brush.
        /// </summary>
        static Brush CreateBrushHelper(bool fVertical, int x, int y, int cx, int cy, Color clr0, Color clr1, Color clr2)
        {
            LinearGradientBrush brush = new LinearGradientBrush(new Rectangle(x, y, cx, cy), clr0, clr2,
                fVertical ? LinearGradientMode.Vertical : LinearGradientMode.Horizontal);

            if (!clr1.IsEmpty)
            {
                ColorBlend blend = new ColorBlend(3);
                blend.Colors = new Color[] { clr0, clr1, clr2 };
                blend.Positions = new float[] { 0f, 0.5f, 1f };
                brush.InterpolationColors = blend;
            }

            return brush;
        }

        private void PaintFrame(IGraphicsEx g, int x, int y, int cx, int cy, bool fHilite, bool fPushed, bool fNoBorder)
        {
            Brush brush;
            bool fDisposeBrush = false;

            // With Success the frame uses the plain solid brushes owned by the instance. Otherwise
            // a new brush is created per call and disposed at the end.
            if (_colorMode == ResultKind.Success)
            {
                if (!fHilite)
                    brush = brushNormal;
                else if (!fPushed)
                    brush = brushHilite;
                else
                    brush = brushPushed;
            }
            else
            {
                Color clr0, clr1, clr2;

                // Pushed wins over highlighted. A plain checked frame uses a solid clrNormal
                // brush, since an empty end color means no gradient.
                if (fPushed)
                {
                    clr0 = clrPushedBegin;
                    clr1 = clrPushedMiddle;
                    clr2 = clrPushedEnd;
                }
                else if (fHilite)
                {
                    clr0 = clrHiliteBegin;
                    clr1 = clrHiliteMiddle;
                    clr2 = clrHiliteEnd;
                }
                else
                {
                    clr0 = clrNormal;
                    clr1 = Color.Empty;
                    clr2 = Color.Empty;
                }

                fDisposeBrush = true;

                if (!clr2.IsEmpty)
                    brush = CreateBrushHelper(true, x, y, cx, cy, clr0, clr1, clr2);
                else
                    brush = new SolidBrush(clr0);
            }

            g.FillRectangle(brush, x, y, cx, cy);

            // Combos skip the border so only the fill shows.
            if (!fNoBorder)
                g.DrawRectangle(penBorder, x, y, cx, cy);

            if (fDisposeBrush)
                brush.Dispose();
        }

        #endregion
        #region Bitmaps/Bits functions

        /// <summary>
        /// Renders the whole image strip (full width, one cell high) into a new bitmap through the
        /// given attributes. The caller owns the result.
        /// </summary>
        private Bitmap ProcessImage(Image img, ImageAttributes ia)
        {
            int cx;
            cx = imImage.Size.Width;
            Rectangle rc = new Rectangle(0, 0, cx, cyImage);
            Bitmap bmp = new Bitmap(cx, cyImage);
            Graphics g = Graphics.FromImage(bmp);

            g.DrawImage(img, rc, 0, 0, cx, cyImage, GraphicsUnit.Pixel, ia);
            g.Dispose();
            return bmp;
        }
        /// <summary>
        /// Sets a single-entry remap table that replaces clrOld with clrNew on the given
        /// attributes.
        /// </summary>
        private static void FillImageAttributesColor(ImageAttributes ia, Color clrOld, Color clrNew)
        {
            ColorMap[] cm = new ColorMap[1];
            cm[0] = new ColorMap();
            cm[0].OldColor = clrOld;
            cm[0].NewColor = clrNew;

            ia.SetRemapTable(cm);
        }

        private void PaintBitmap(IGraphicsEx g, ref Rectangle rc, int cxSizeBmp, ImageVariant variant)
        {
            // The faded variant is only used with the 2003 style; otherwise it draws plain.
            if (variant == ImageVariant.Faded && (_Style & CommandPaintStyle.Style2003) == 0)
                variant = ImageVariant.Plain;

            // Attributes are built once per variant and cached. Plain gets empty attributes with
            // no color matrix.
            ImageAttributes attributes = variantAttributes[(int)variant];

            if (attributes == null)
            {
                ColorMatrix cm = null;
                attributes = new ImageAttributes();

                switch (variant)
                {
                    // Faded keeps colors and scales alpha to 75 percent.
                    case ImageVariant.Faded:
                        cm = new ColorMatrix();
                        cm.Matrix00 = 1;
                        cm.Matrix11 = 1;
                        cm.Matrix22 = 1;
                        cm.Matrix33 = 0.75f;
                        cm.Matrix44 = 1;
                        break;
                    // Grayscale uses the 0.30/0.59/0.11 luminance weights for every output channel
                    // and halves alpha.
                    case ImageVariant.Grayscale:
                        cm = new ColorMatrix(
                            new float[][]
                            {
                                new float[] { 0.30f, 0.30f, 0.30f, 0, 0},
                                new float[] { 0.59f, 0.59f, 0.59f, 0, 0},
                                new float[] { 0.11f, 0.11f, 0.11f, 0, 0},
                                new float[] {    0,     0,     0, 1, 0, 0},
                                new float[] {    0,     0,     0, 0, 1, 0},
                                new float[] {    0,     0,     0, 0, 0, 1}
                            });
                        cm.Matrix33 = 0.5f;
                        break;
                }

                if (cm != null)
                {
                    attributes.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

                    // Slot 0 (Plain) is made to exist whenever a matrix variant is built, because
                    // the faded overlay below draws with variantAttributes[0].
                    if (variantAttributes[0] == null)
                        variantAttributes[0] = new ImageAttributes();
                }

                variantAttributes[(int)variant] = attributes;
            }

            Rectangle rcDraw = rc;
            // Only the destination size is scaled to screen units. The source cell stays cxImage
            // by cyImage pixels at the strip offset.
            rcDraw.Width = ScaleInfoBase.LogicalToScreen(rc.Width);
            rcDraw.Height = ScaleInfoBase.LogicalToScreen(rc.Height);

            g.DrawImage(imImage, rcDraw, cxSizeBmp, 0, cxImage, cyImage, GraphicsUnit.Pixel, attributes);

            if (variant == ImageVariant.Faded)
            {
                // The overlay bitmap is built once from the whole strip with the given color-key
                // range made transparent, then drawn over the faded image at the same cell.
                if (imageBmp == null)
                {
                    ImageAttributes colorKeyAttributes;
                    colorKeyAttributes = new ImageAttributes();
                    colorKeyAttributes.SetColorKey(Color.Black, Color.FromArgb(255, 255, 248));
                    this.imageBmp = ProcessImage(imImage, colorKeyAttributes);
                    colorKeyAttributes.Dispose();
                }

                g.DrawImage(this.imageBmp, rcDraw, cxSizeBmp, 0, cxImage, cyImage, GraphicsUnit.Pixel, variantAttributes[0]);
            }
        }


        /// <summary>
        /// Blends toward white: each channel becomes c*f/255 + (255 - f). With f = 128, 0 becomes
        /// 127 and 255 stays 255, and f = 255 leaves the color unchanged.
        /// </summary>
        private static Color Adjust(Color clr, int factor)
        {
            //adjust for a factor on a white scale
            return Color.FromArgb(
                (clr.R * factor) / 255 + (255 - factor),
                (clr.G * factor) / 255 + (255 - factor),
                (clr.B * factor) / 255 + (255 - factor)
                );
        }

        /// <summary>
        /// Returns a new solid brush in the Adjust color; the caller disposes it.
        /// </summary>
        private static SolidBrush Brush(Color clr, int factor)
        {
            return new SolidBrush(Adjust(clr, factor));
        }

        /// <summary>
        /// Returns the same color with alpha forced to fully opaque.
        /// </summary>
        private static Color RGB(Color clr)
        {
            int r = clr.R;
            int g = clr.G;
            int b = clr.B;
            return Color.FromArgb(r, g, b);
        }
        #endregion

        /// <summary>
        /// The values are indexes into variantAttributes.
        /// </summary>
        private enum ImageVariant
        {
            Plain = 0,
            Faded = 1,
            Grayscale = 2,
            Extra = 3,
        }
    }
}
