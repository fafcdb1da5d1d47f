/*
 * Draws a thin scroll bar inside a container's own drawing surface and turns the mouse events that
 * the container forwards to it into scroll positions. Initialize sets the range, flags, thumb
 * length and page step. Paint stores the bar's rectangle and works out the thumb rectangle, and
 * the hit tests later read that rectangle, so mouse input matches the most recent paint. A mouse
 * down either starts a repeating step on an arrow or track region, or starts a thumb drag that
 * Track maps from pixels to positions. Each change is reported through the container's
 * UpdateScrollPosition, either at once or, with DelayMove, only when the mouse is released.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms;

namespace DravoTec.WinForms.Internal
{
    /// <summary>
    /// Embedded scrollbar.
    /// </summary>
    public sealed class EmbeddedScrollBar : IDisposable
    {
        // Fields...
        private Flags flags;
        /// <summary>
        /// Whole bar area, replaced on every Paint call; the thumb and both buttons are laid out
        /// inside it.
        /// </summary>
        private System.Drawing.Rectangle box;
        /// <summary>
        /// Thumb rectangle computed by InternalPaint; hit testing and the button track regions read
        /// the value from the last paint.
        /// </summary>
        private System.Drawing.Rectangle thumb;
        private double viewPercentage;
        /// <summary>
        /// Thumb length along the bar in pixels; InternalPaint raises it to at least 8 and writes
        /// that back, so Track uses the same value.
        /// </summary>
        private int thumbSize;
        /// <summary>
        /// Page step: how far one click in the track region beside the thumb moves the position;
        /// arrow clicks move by 1.
        /// </summary>
        private int pixelsPerScroll;
        /// <summary>
        /// Kept between 0 and size by Track and ScrollTrack; the Position setter does not clamp.
        /// </summary>
        private int position;
        private int size;
        private IScrollBarContainer container;
        private bool isTracking;
        /// <summary>
        /// Position when tracking began; drag offsets are added to it and CancelTrack restores it.
        /// </summary>
        private int oldPosition;
        private Point trackStart;
        /// <summary>
        /// Created for each button press in BeginTrack and disposed in EndTrack; it is null while
        /// nothing is pressed.
        /// </summary>
        private System.Windows.Forms.Timer repeatTimer;
        /// <summary>
        /// Set by IsHit; null after a thumb hit or a miss, which makes BeginTrack start a thumb
        /// drag.
        /// </summary>
        private ScrollButton pressedButton;
        /// <summary>
        /// The first repeat fires after 500 ms, and HandleAlarmClick then shortens the interval to
        /// 100 ms for later repeats.
        /// </summary>
        private const int StartDelayMS = 500; // 0.5 seconds
        private const int TrackDelayMS = 100; // 0.1 seconds
        public const int SizeInPixels = 8;

        // Flags...
        [FlagsAttribute]
        public enum Flags
        {
            None      = 0x0000,
            /// <summary>
            /// Horz lays the bar out left to right. Top2Bottom makes a vertical bar grow downward,
            /// where the default puts position 0 at the bottom. Hidden is driven by Visible.
            /// DelayMove holds back notification until EndTrack. DrawBox fills and outlines the
            /// background.
            /// </summary>
            Horz      = 0x0001,
            DrawBox   = 0x0002,
            Top2Bottom= 0x0004,
            Hidden    = 0x0008,
            DelayMove = 0x0010
        }

        /// <summary>Constructor.</summary>
        public EmbeddedScrollBar(IScrollBarContainer owner)
        {
            // Every position change is reported to this owner.
            this.container = owner;			
        }
		public void Dispose() 
        {
            // A timer exists here only if a button press was never ended.
            if (repeatTimer != null)
                repeatTimer.Dispose();
		}

        /// <summary>Determines whether a point hits us.</summary>
        public bool IsHit(int x, int y)
        {
            ScrollButton button = null;
            bool hitInSlot = false;
            int i = 0;

            // Cleared first so that a thumb hit or a miss leaves it null.
            this.pressedButton = null;
            // The loop body runs once; break leads to the true return, while falling out of the
            // button search returns false.
            for (;;) 
            {
                // Thumb?
                if (thumb.Contains(x, y)) break;

                // Buttons...
                ScrollButton[] parts = Parts;
                
                // The first part whose arrow or track region contains the point wins and is kept
                // as pressedButton.
                for (i = 0; i < parts.Length; i++)  
                {
                    button = parts[i];
                    if (button.HitTest(x, y))
                    {
                        this.pressedButton = button;
                        hitInSlot = true;					
                        break;
                    }
                }

                if (hitInSlot) break;

                // No hit...
                return false;
            }
            return true;
        }

        /// <summary>Delegate.</summary>		
        public bool OnMouseDown(int x, int y)
        {
            // Only the Hidden flag is checked here, so a bar with size 0 still takes clicks.
            if (!Visible)
            {
                return false;
            }

            if (IsHit(x, y))
            {
                BeginTrack(x, y);
                return true;
            }
            return false;
        }

        /// <summary>Delegate.</summary>		
        public bool OnMouseMove(int x, int y)
        {
            // A move counts only while a press that started here is being tracked.
            if (!isTracking) return false;			
			
            Track(x, y);

            return true;
        }

        /// <summary>Delegate.</summary>
        public bool OnMouseUp()
        {
            // Returning true tells the caller the release belonged to this bar.
            if (!isTracking) return false;			
	
            // Done...
            EndTrack();
            isTracking = false;
            
            return true;
        }
        
        /// <summary>
        /// Event handler for the alarm clock.
        /// </summary>
        private void HandleAlarmClick(object sender, EventArgs e)		
        {
            // A tick with no pressed button does nothing.
            if (pressedButton == null)
                return;

            // Check if the mouse in over the thumb...
            if (pressedButton.IsInTrackRegion && this.thumb.Contains(trackStart))
                return;

            // After the first step the interval drops from the start delay to the faster repeat
            // delay.
            ScrollTrack();
            repeatTimer.Interval = TrackDelayMS;
        }

        /// <summary>Starts tracking.</summary>	
        public UITrackDirection BeginTrack(int x, int y)
        {
            // Snapshot taken before any step, so a cancel can undo a button's first immediate step
            // too.
            this.oldPosition = position;
            this.isTracking = true;
            this.trackStart = new System.Drawing.Point(x, y);

            // Is it a button?
            if (pressedButton != null)       
            {
                // Yes, also set the timer...                
                repeatTimer = new System.Windows.Forms.Timer();
                repeatTimer.Interval = StartDelayMS;
                repeatTimer.Tick += new EventHandler(this.HandleAlarmClick);
                // One step happens at once on press, and the timer repeats it while the button is
                // held.
                ScrollTrack( );
                repeatTimer.Start();

                // Every button press returns Up; only thumb drags report their orientation.
                return UITrackDirection.Up;
            }

            // No, we are tracking the slider...
            if (Horizontal)
                return UITrackDirection.Horizontal;
            return UITrackDirection.Vertical;
        }

        /// <summary>Tracks mouse.</summary>
        public void Track(int x, int y)
        {
            int hwSize;
            bool horizontal;
            int newPosition;

            // Button?
            if (pressedButton != null)
                return;
            
            // Dragging only; button presses are driven by the timer instead.
            horizontal = (flags & Flags.Horz) != 0;
            hwSize = horizontal ? box.Width : box.Height;
            if (horizontal)
            {
                // The pixel offset from the press point is scaled by size over the free track
                // length. For example, width 100, thumb 20, size 200 gives a divisor of 77, so a
                // 10-pixel drag from 50 yields 50 + 2000/77 = 50 + 25 = 75 after integer
                // truncation.
                newPosition = oldPosition + (x - trackStart.X) * size / (hwSize - 3 - this.thumbSize);
            }
            else
            {
                // In the default bottom-up layout, dragging upward (smaller y) raises the
                // position; with Top2Bottom, dragging downward raises it.
                int dy = trackStart.Y - y;
                if ((flags & Flags.Top2Bottom) != 0) 
                    dy = -dy;
                newPosition = oldPosition + dy * size / (hwSize - 3 - this.thumbSize);
            }

            // Clamped to 0..size before the comparison, so dragging past either end does not
            // trigger a notification.
            newPosition = Math.Min(newPosition, size);
            newPosition = Math.Max(newPosition, 0);
            bool changed = newPosition != position;
            position = newPosition;

            // Notification happens only when the position actually changed.
            if (!changed) return;

            // Do we want immediate feedback?
            if ((flags & Flags.DelayMove) != 0) return;
            
            container.UpdateScrollPosition(this);
        }

        /// <summary>Ends tracking.</summary>
        public void EndTrack()
        {
            // Are we dragging the thumb?
            if ((flags & Flags.DelayMove) != 0) 
                if (position != oldPosition)
                    container.UpdateScrollPosition(this);

            this.isTracking = false;

            // Stop tracking?
            if (repeatTimer != null) 
            {
                repeatTimer.Stop();
                repeatTimer.Dispose();
                repeatTimer = null;
            }
        }

        /// <summary>Cancels tracking </summary>
        public bool CancelTrack()
        {
            // EndTrack runs first and, under DelayMove, can notify the moved position before it is
            // reverted here; the container is not told about the revert itself.
            EndTrack();
            bool moved = position != oldPosition;
            position = oldPosition;					
            return moved;
        }

        /// <summary>Returns true if tracking.</summary>
        public bool IsTracking()
        {
            return this.isTracking;
        }

        private void ScrollTrack()
        {
            int step;
            // Arrows?
            if (pressedButton == null) 
                return;

            // The sign comes from the button's side and the vertical direction; see
            // GetStepDirection.
            step = pressedButton.GetStepDirection(!((flags & Flags.Top2Bottom) == 0));
            // Clicks in the region beside the thumb page by pixelsPerScroll, while arrow clicks
            // step by 1.
            if (pressedButton.IsInTrackRegion)
                step *= pixelsPerScroll;

            // Clamped to 0..size after the step, so holding an arrow at an end leaves the position
            // unchanged but still notifies.
            position += step;
            position = Math.Max(position, 0);
            position = Math.Min(position,size);
            if (container != null)
                container.UpdateScrollPosition(this);
        }
        
        /// <summary>Position accessor</summary>
        public int Position
        {
            get {return position;}
            // Not clamped and not reported to the container.
            set {position = value;}
        }

        /// <summary>Size accessor</summary>
        public int Size
        {
            get {return size;}
        }

        /// <summary>Percent size accessor.</summary>
        public double ViewPercentage
        {
            get {return viewPercentage;}
        }

        /// <summary>Box accessor</summary>
        public System.Drawing.Rectangle Box
        {
            get {return box;}
        }

        /// <summary>Orientation flag.</summary>
        public bool Horizontal
        {
            get {return (flags & Flags.Horz) != 0;}
        }

        /// <summary>Visible flag.</summary>
        public bool Visible
        {
            set 
            {                
                if (value)
                    flags &= ~Flags.Hidden;
                else
                    flags |= Flags.Hidden;
            }
            get 
            {
                return (flags & Flags.Hidden) == 0;
            }
        }

        // Returns enabled...
        public bool IsActive
        {
            // Painting needs size > 0 because InternalPaint divides by size.
            get {return ((size>0) && Visible);}
        }

        // Returns/Sets the scroll flags
        public Flags ScrollFlags
        {
            set{flags = value;}
            get{return flags;}
        }

        // Button sides..
        private enum ScrollArrowSide
        {
            Top,
            Bottom,
            Left,
            Right
        }	
		
        // Internal paint
        private void InternalPaint(IGraphicsEx gx, System.Drawing.Color colorBox, System.Drawing.Color colorThumb)
        {
            System.Drawing.Pen pen;
            System.Drawing.Brush brush;
            int trackSpace;
            int offset;
            int thumbX;
            int thumbY;
            
            // Nothing is painted when disabled or hidden...
            if (!IsActive)
                return;

            bool isHoriz,topToBottom;
                
            isHoriz = (flags & Flags.Horz) != 0;
            topToBottom = (flags & Flags.Top2Bottom) != 0;

            // The minimum thumb length is stored back into the field, which also changes the drag
            // divisor in Track.
            if (this.thumbSize < 8)
                this.thumbSize = 8;

            if (isHoriz) 
            {
                // Twenty pixels are reserved for the arrow ends, and the thumb starts 10 pixels
                // in. For example, width 120, thumb 20, size 100, position 50 gives trackSpace 100
                // and offset 10 + 80·50/100 = 50.
                trackSpace = box.Width - 18 - 2;
                offset = 10 + (trackSpace - this.thumbSize) * this.position / size;
                thumbX = box.X + offset;
                this.thumb = new System.Drawing.Rectangle(thumbX, box.Y + 2, this.thumbSize, 5);
            }
            else 
            {
                trackSpace = box.Height - 18 - 2;
                offset = 10 + (trackSpace - this.thumbSize) * this.position / size;
                // Without Top2Bottom the offset is measured up from the bottom, so position 0 puts
                // the thumb nearest the bottom arrow.
                if (topToBottom)
                    thumbY = box.Top + offset;
                else
                    thumbY = box.Bottom - this.thumbSize - offset;
                this.thumb = new System.Drawing.Rectangle(box.X + 2, thumbY, 5, this.thumbSize);
            }

            // Smoothing is switched off so the rectangles stay pixel-aligned, then restored before
            // the arrows are drawn.
            SmoothFlags smoothFlags = gx.Smooth;
            gx.Smooth = 0;

            // Draw the complete box...            
            if ((flags & Flags.DrawBox) != 0) 
            {
                using (brush = new System.Drawing.SolidBrush(colorBox)) 
                    gx.FillRectangle(brush,box.X,box.Y,box.Width, box.Height);
                using (pen = MakePen(colorThumb, 1.0f)) 
                    gx.DrawRectangle(pen,box.X,box.Y,box.Width, box.Height); 
            }

            // Thumb...
            brush = new System.Drawing.SolidBrush(colorThumb);
            gx.FillRectangle(brush,thumb.X,thumb.Y,thumb.Width,thumb.Height);
            gx.Smooth = smoothFlags;

            ScrollButton[] parts = Parts;
            for (int i=0;i<parts.Length;i++)
                parts[i].Draw(gx, brush);
            brush.Dispose();
        }

        // Call this after an "initialize"...
        public void Paint(IGraphicsEx gx, System.Drawing.Color colorBox, System.Drawing.Color colorThumb, ref System.Drawing.Rectangle rBox)
        {
            // The rectangle is replaced on every paint, and the thumb is recomputed from it with
            // the current position.
            this.box = rBox;
            InternalPaint(gx,colorBox,colorThumb);
        }

        // Sets up the internal boxes...
        public void Initialize(int windowSize, double viewPercentage, int scrollSize, Flags flags)
        {
            this.size = scrollSize;
            // Only the upper bound is clamped to the new size.
            this.position = Math.Min(size, position);
            this.viewPercentage = viewPercentage;
            this.flags = flags;
            // Full content length in pixels, computed before the arrow space is removed. For
            // example, window 200 at 0.5 visible gives 400.
            int fullSize = (int)(windowSize / this.viewPercentage);

            // Subtract the arrows...
            windowSize -= 16;

            // Content that fits gives no page step. Otherwise, for example, 184 usable pixels,
            // full length 400 and size 300 give 184·300/216 = 255 after truncation.
            if (fullSize <= windowSize)
                this.pixelsPerScroll = 0;			
            else 
                this.pixelsPerScroll = windowSize*this.size / (fullSize - windowSize);            

            // See whats needed...
            this.thumbSize = (int)(this.viewPercentage*windowSize);
            
            // Override if above the max...
            if (this.thumbSize > windowSize)            
                this.thumbSize = windowSize;
        }

        // Returns the buttons...
        private ScrollButton[] Parts
        {
            get 
            {
                ScrollButton[] parts;

                // Two new buttons are built from the current box and thumb on each access;
                // pressedButton keeps the instance that was hit, together with its hit state.
                parts = new ScrollButton[2];
                if ((flags & Flags.Horz) == 0)
                {
                    parts[0] = new ScrollButton(box, thumb, ScrollArrowSide.Top);
                    parts[1] = new ScrollButton(box, thumb, ScrollArrowSide.Bottom);
                }
                else
                {
                    parts[0] = new ScrollButton(box, thumb, ScrollArrowSide.Left);
                    parts[1] = new ScrollButton(box, thumb, ScrollArrowSide.Right);
                }

                return parts;
            }
        }

        // Makes a pen of the given color...
        static System.Drawing.Pen MakePen(System.Drawing.Color color, float width)
        {
            return new System.Drawing.Pen(color,width);
        }
        
        /// <summary>
        /// A button in the scroll-bar
        /// </summary>
        class ScrollButton
        {
            /// <summary>
            /// Pixels reserved at each end of the bar for an arrow.
            /// </summary>
            public const int ButtonSize = 9;

            // Fields...
            private System.Drawing.Rectangle arrow;
            /// <summary>
            /// Track region between the arrow end and the thumb; clicks here page rather than step.
            /// </summary>
            private System.Drawing.Rectangle box;
            private ScrollArrowSide part;
            /// <summary>
            /// True only when the last HitTest matched the track region rather than the arrow.
            /// </summary>
            private bool hit;

            /// <summary>Constructor</summary>		
            public ScrollButton(System.Drawing.Rectangle scrollbox, System.Drawing.Rectangle thumb, ScrollArrowSide part)
            {
                this.part = part;                                
                        
                switch (this.part)
                {
                case ScrollArrowSide.Bottom:
                {
                    // The track region runs from just past the thumb to just before the arrow.
                    // When the thumb sits against the arrow its length is zero or negative, and
                    // Contains then never matches, so only the arrow responds.
                    this.arrow = new System.Drawing.Rectangle(scrollbox.X+1, scrollbox.Bottom-8+1, 6, 6);
                    this.box = new System.Drawing.Rectangle(thumb.X, thumb.Bottom+1, thumb.Width,scrollbox.Bottom-ButtonSize-thumb.Bottom-2);
                    return;
                }
                case ScrollArrowSide.Top:
                {
                    this.arrow = new System.Drawing.Rectangle(scrollbox.X+1, scrollbox.Y+1, 6, 6);
                    this.box = new System.Drawing.Rectangle(thumb.X, scrollbox.Y + ButtonSize+1, thumb.Width, thumb.Y - (scrollbox.Y+ButtonSize) - 2);
                    return;
                }
                case ScrollArrowSide.Left:
                {
                    this.arrow = new System.Drawing.Rectangle(scrollbox.X+1, scrollbox.Y+1, 5, 6);
                    this.box = new System.Drawing.Rectangle(scrollbox.X+ButtonSize+1, thumb.Y, thumb.X - (scrollbox.X+ButtonSize)-2, thumb.Height);
                    return;
                }
                case ScrollArrowSide.Right:
                {
                    this.arrow = new System.Drawing.Rectangle(scrollbox.Right-8+2, scrollbox.Y+1, 6, 6);
                    this.box = new System.Drawing.Rectangle(thumb.Right+1, thumb.Y, scrollbox.Right-ButtonSize-thumb.Right-2,thumb.Height);
                    return;
                }
                default: return;
                }               
            }

            /// <summary>Side accessor</summary>
            public ScrollArrowSide Side
            {
                get {return part;}
            }

            /// <summary>
            /// Returns the sign (1 or -1)
            /// </summary>
            public int GetStepDirection(bool was2Bottom)
            {
                // Default vertical: Top gives +1 and Bottom −1. With Top2Bottom: Top gives −1 and
                // Bottom +1. Left is −1 and Right +1 in both cases.
                int i = 1;
                if (!was2Bottom)
                {
                    if (part == ScrollArrowSide.Bottom || part == ScrollArrowSide.Left) i = -i;						
                }
                else
                {
                    if (part == ScrollArrowSide.Top || part == ScrollArrowSide.Left) i = -i;
                }
                return i;
            }

            // Paints it
            public void Draw(IGraphicsEx gx, System.Drawing.Brush brush)
            {   
                System.Drawing.Point[] pts = null;
                System.Drawing.Rectangle r = System.Drawing.Rectangle.Empty;
                switch (part)
                {
                    case ScrollArrowSide.Top:
                    {
                        // A one-pixel bar is drawn beside the triangle's base, and the triangle's
                        // apex points toward this button's end of the bar.
                        r = new System.Drawing.Rectangle(arrow.X, arrow.Bottom+1, 8, 1);
                        pts = new System.Drawing.Point[]
                        {
                            new System.Drawing.Point((arrow.X+arrow.Right)/2,arrow.Y),
                            new System.Drawing.Point(arrow.Right,arrow.Bottom),
                            new System.Drawing.Point(arrow.X,arrow.Bottom)
                        };
                        break;
                    }
                    case ScrollArrowSide.Bottom:
                    {                        
                        r = new System.Drawing.Rectangle(arrow.X,arrow.Y-2, 8, 1);
                        pts = new System.Drawing.Point[]
                        {
                            new System.Drawing.Point((arrow.X+arrow.Right)/2,arrow.Bottom),
                            new System.Drawing.Point(arrow.Right,arrow.Y),
                            new System.Drawing.Point(arrow.X,arrow.Y)
                        };                    
                        break;
                    }
                    case ScrollArrowSide.Left:
                    {
                        r = new System.Drawing.Rectangle(arrow.Right+1, arrow.Y, 1, 8);
                        pts = new System.Drawing.Point[]
                        {
                            new System.Drawing.Point(arrow.X,(arrow.Y+arrow.Bottom)/2),
                            new System.Drawing.Point(arrow.Right,arrow.Y),
                            new System.Drawing.Point(arrow.Right,arrow.Bottom)
                        };
                        break;
                    } 
                    case ScrollArrowSide.Right:
                    {
                        r = new System.Drawing.Rectangle(arrow.X-2, arrow.Y, 1, 8);
                        pts = new System.Drawing.Point[]
                        {
                            new System.Drawing.Point(arrow.Right,(arrow.Y+arrow.Bottom)/2),
                            new System.Drawing.Point(arrow.X,arrow.Y),
                            new System.Drawing.Point(arrow.X,arrow.Bottom),
                        };
                        break;
                    }
                }                
                // The bar is filled with smoothing off for crisp pixels, and the triangle with the
                // caller's smoothing setting.
                SmoothFlags smoothFlags = gx.Smooth;
                gx.Smooth = 0;
                gx.FillRectangle(brush,r);                
                gx.Smooth = smoothFlags;
                gx.FillPolygon(brush,pts);
            }

            /// <summary>
            /// Determines if this button is hit.
            /// </summary>
            public bool HitTest(int x, int y)
            {
                // An arrow hit returns true but leaves hit false, which is how IsInTrackRegion
                // tells a single step from a page step.
                this.hit = false;
                if (arrow.Contains(x, y))
                    return true;
                this.hit = box.Contains(x,y);
                return this.hit;                                    
            }
            
            /// <summary>Accessor</summary>
            public System.Drawing.Rectangle GetArrowBounds
            {
                get{return arrow;}
            }

            /// <summary>Accessor</summary>
            public System.Drawing.Rectangle GetTrackBounds
            {		
                get {return box;}
            }

            /// <summary>
            /// Indicates if the trackStart hit was in the pressedButton region beside the thumb.
            /// </summary>
            public bool IsInTrackRegion
            {
                get {return hit;}
            }
        }
    }
}
