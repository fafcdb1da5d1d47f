namespace DravoTec.WinForms
{
    using System.Drawing;

    /// <summary>
    /// Provides a generic abstraction of graphics buffer used for double buffering.
    /// </summary>
    public abstract class GraphicsBuffer : System.IDisposable
    {
        /// <summary>
        /// Returns an instance of <see cref="Graphics"/> which represents the buffer.
        /// </summary>
        public abstract Graphics RequestBuffer(Graphics dest, int width, int height);
        /// <summary>
        /// Returns the bitmap the buffer was rendered into. When ownership is taken, the buffer no longer keeps
        /// a reference to the bitmap and will not dispose it.
        /// </summary>
        public abstract Bitmap PaintBuffer(bool bTakeOwnership);
        /// <summary>
        /// Disposes of the drawing resources associated with the output of this class.  The graphics surface returned by 
        /// <see cref="RequestBuffer"/> is disposed, as well as any memory buffer created for the bitmap that was returned from
        /// <see cref="PaintBuffer"/> if the caller did not take ownership of it.
        /// </summary>
        public abstract void Dispose();
    }
    // Private graphics buffer class
    internal sealed class BitmapBuffer : GraphicsBuffer, System.IDisposable
    {
        Bitmap bitmap;
        Graphics graphics;

        /// <summary>
        /// Allocates a new bitmap of the given size and a Graphics that draws into it. This buffer
        /// keeps ownership of the Graphics and disposes it in Dispose. A width or height of zero or
        /// less makes the Bitmap constructor throw.
        /// </summary>
        public override Graphics RequestBuffer(Graphics dest, int width, int height)
        {
            this.bitmap = new Bitmap(width, height);
            this.graphics = Graphics.FromImage(this.bitmap);
            return this.graphics;
        }
        /// <summary>
        /// With takeOwnership the field is cleared, so Dispose leaves the bitmap alone and the
        /// caller must dispose it. Without ownership, the returned bitmap is invalid once this
        /// buffer is disposed.
        /// </summary>
        public override Bitmap PaintBuffer(bool takeOwnership)
        {
            Bitmap result;
            result = this.bitmap;
            if (takeOwnership)
            {
                this.bitmap = null;
            }
            return result;
        }
        public override void Dispose()
        {
            // The Graphics is released before the bitmap it draws on. Fields are nulled so
            // repeated calls do nothing.
            if (this.graphics != null)
            {
                this.graphics.Dispose();
                this.graphics = null;
            }
            if (this.bitmap != null)
            {
                this.bitmap.Dispose();
                this.bitmap = null;
            }
        }
        void System.IDisposable.Dispose()
        {
            this.Dispose();
        }
    }
}
