/*
 * Keeps four integer margins that are saved and loaded by name with a default of zero. Each
 * setter, and Reset, asks the ambient object to repaint. All four at zero counts as automatic.
 */
namespace DravoTec.WinForms {
  using System.ComponentModel;
  using System.Drawing.Design;
  using System.Drawing.Drawing2D;
  using System.Drawing.Text;
  using System.Globalization;
  using System.Windows.Forms;
  using Internal;

  // Fundamental margin type
  [TypeConverter (typeof (ExpandableObjectConverter))]
  public class Margins : IPersistable, IRequiresAmbient {
    IAmbient ambient;

    int left, top, right, bottom;

    public Margins (IAmbient ambient) {
      this.ambient = ambient;
    }

    /// <summary>
    /// Passing each field by ref lets the same calls both write and read it, with 0 given as the
    /// default.
    /// </summary>
    void IPersistable.Serialize (bool saving, IPersistBase persist) {
      persist.Serialize ("Left", ref this.left, 0);
      persist.Serialize ("Top", ref this.top, 0);
      persist.Serialize ("Right", ref this.right, 0);
      persist.Serialize ("Bottom", ref this.bottom, 0);
    }

    /// <summary>
    /// True only when all four are zero; Left=5 with the rest at 0 is not Auto, so ToString prints
    /// the four values instead of "Auto".
    /// </summary>
    internal bool Auto {
      get {
        return this.left == 0 && this.right == 0 && this.top == 0 && this.bottom == 0;
      }
    }

    public override string ToString () {
      if (this.Auto) return "Auto" ;
      return string.Format (CultureInfo.InvariantCulture,
        "Left={0},Top={1},Right={2},Bottom={3}", this.left, this.top,
        this.right, this.bottom);
    }

    // public attributes

    [EldevexDescription ("Margins.Left")]
    [DefaultValue (0)]
    [NotifyParentProperty (true)]
    public int Left {
      get {
        return this.left;
      }
      // There is no range check and no equality test, so any value, negatives included, is stored,
      // and a layout repaint is requested even when the value did not change.
      set {
        this.left = value;
        this.ambient.Repaint (RepaintFlags.Layout | RepaintFlags.Left);
      }
    }

    [EldevexDescription ("Margins.Right")]
    [DefaultValue (0)]
    [NotifyParentProperty (true)]
    public int Right {
      get {
        return this.right;
      }
      set {
        this.right = value;
        this.ambient.Repaint (RepaintFlags.Layout | RepaintFlags.Right);
      }
    }

    [EldevexDescription ("Margins.Top")]
    [DefaultValue (0)]
    [NotifyParentProperty (true)]
    public int Top {
      get {
        return this.top;
      }
      set {
        this.top = value;
        this.ambient.Repaint (RepaintFlags.Layout | RepaintFlags.Top);
      }
    }

    [EldevexDescription ("Margins.Bottom")]
    [DefaultValue (0)]
    [NotifyParentProperty (true)]
    public int Bottom {
      get {
        return this.bottom;
      }
      set {
        this.bottom = value;
        this.ambient.Repaint (RepaintFlags.Layout | RepaintFlags.Bottom);
      }
    }

    public void Reset () {
      // Assigns the fields directly instead of through the setters, so only one Repaint is
      // requested; the XOR clears ControlsOnly from the All mask provided All contains that bit.
      this.left = this.right = this.top = this.bottom = 0;
      this.ambient.Repaint (RepaintFlags.All ^ RepaintFlags.ControlsOnly);
    }

    void IRequiresAmbient.SetAmbient (IAmbient value) {
      ambient = value;
    }
  }
}
