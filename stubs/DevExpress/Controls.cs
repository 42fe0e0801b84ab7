// Stand-in for the DevExpress Windows Forms controls that the panel uses (XtraForm,
// XtraUserControl, LabelControl with its appearance, text options and tooltip), on plain Windows
// Forms: only the members the panel calls, each doing its job on the underlying control.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
  public enum HorzAlignment { Default, Near, Center, Far }

  public enum VertAlignment { Default, Top, Center, Bottom }

  public class TextOptions
  {
    private readonly Label owner;
    private HorzAlignment hAlignment;
    private VertAlignment vAlignment;

    internal TextOptions(Label owner)
    {
      this.owner = owner;
    }

    public HorzAlignment HAlignment
    {
      get { return hAlignment; }
      set { hAlignment = value; Align(); }
    }

    public VertAlignment VAlignment
    {
      get { return vAlignment; }
      set { vAlignment = value; Align(); }
    }

    /// <summary>
    /// ContentAlignment has one bit per cell of a 3 x 3 grid, four bits a row.
    /// </summary>
    private void Align()
    {
      int column = hAlignment == HorzAlignment.Center ? 1 : hAlignment == HorzAlignment.Far ? 2 : 0;
      int row = vAlignment == VertAlignment.Center ? 1 : vAlignment == VertAlignment.Bottom ? 2 : 0;
      owner.TextAlign = (ContentAlignment)(1 << (column + 4 * row));
    }
  }

  public class AppearanceObject
  {
    private readonly Label owner;

    internal AppearanceObject(Label owner)
    {
      this.owner = owner;
      TextOptions = new TextOptions(owner);
    }

    public TextOptions TextOptions { get; private set; }

    public Font Font
    {
      get { return owner.Font; }
      set { owner.Font = value; }
    }

    public Color BackColor
    {
      get { return owner.BackColor; }
      set { owner.BackColor = value; }
    }

    public Color ForeColor
    {
      get { return owner.ForeColor; }
      set { owner.ForeColor = value; }
    }
  }
}

namespace DevExpress.XtraEditors
{
  public class XtraForm : Form
  {
  }

  public class XtraUserControl : UserControl
  {
  }

  public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical }

  public class LabelControl : Label
  {
    private readonly ToolTip toolTip = new ToolTip();

    public LabelControl()
    {
      Appearance = new DevExpress.Utils.AppearanceObject(this);
    }

    public DevExpress.Utils.AppearanceObject Appearance { get; private set; }

    /// <summary>
    /// None keeps the size that is set; the other modes size the label to its text.
    /// </summary>
    public LabelAutoSizeMode AutoSizeMode
    {
      get { return AutoSize ? LabelAutoSizeMode.Default : LabelAutoSizeMode.None; }
      set { AutoSize = value != LabelAutoSizeMode.None; }
    }

    public string ToolTipTitle
    {
      get { return toolTip.ToolTipTitle; }
      set { toolTip.ToolTipTitle = value; }
    }

    public string ToolTip
    {
      get { return toolTip.GetToolTip(this); }
      set { toolTip.SetToolTip(this, value); }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        toolTip.Dispose();
      base.Dispose(disposing);
    }
  }
}
