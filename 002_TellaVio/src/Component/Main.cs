/*
 * Holds the drawing resources, period settings and show flags for the main price chart component,
 * a partial class derived from ChartComponentBase that also declares itself the delegate for eight
 * setting dialogs. The two-argument constructor turns an indicator string into a set of show
 * flags: it first clears the main series and the first three SMA lines, then switches on only what
 * that string selects. The one-argument constructor keeps the field defaults. Every Pen and brush
 * created by a field initializer is released by Dispose(true), group by group, before the call
 * passes on to the base class.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Newtonsoft.Json.Linq;
using TellaVio.Dialog;
using System.Windows.Forms;

namespace TellaVio.Component {
  public partial class Main : ChartComponentBase, ObjectListDialogDelegate, CandleStickSettingDialogDelegate, LineSettingDialogDelegate, BarSettingDialogDelegate, MovingAverageSettingDialogDelegate, ForSaleSettingDialogDelegate, ParabolicSARSettingDialogDelegate, IchimokuCloudSettingDialogDelegate {

    /// <summary>
    /// Colour pairs for rising and falling data: each colour has a Brush, a Pen and, for text, a
    /// SolidBrush. Dispose releases each one and sets it to null, so none may be used after
    /// disposal.
    /// </summary>
    private Brush brushUp = new SolidBrush(Color.RoyalBlue);
    private Brush brushDown = new SolidBrush(Color.Red);
    private Brush brushYellow = new SolidBrush(Color.Yellow);
    private Brush brushGreen = new SolidBrush(Color.Green);
    private Pen penUp = new Pen(Color.RoyalBlue);
    private Pen penDown = new Pen(Color.Red);
    private Pen penYellow = new Pen(Color.Yellow);
    private Pen penGreen = new Pen(Color.Green);
    private SolidBrush textUp = new SolidBrush(Color.RoyalBlue);
    private SolidBrush textDown = new SolidBrush(Color.Red);
    /// <summary>
    /// Both flags start false, the C# default for bool fields, and no code here sets them.
    /// </summary>
    private bool hollowUp;
    private bool hollowDown;

    /// <summary>
    /// showMain is the only flag initialised to true in this group; the SMA1 to SMA3 flags further
    /// down also start true, so the one-argument constructor shows the main series plus three SMA
    /// lines.
    /// </summary>
    private bool showMain = true;  
    private bool showCloseLine = false;
    private bool showBar = false;
    private bool showFlow = false;
    /// <summary>
    /// SMA4 and SMA5 start hidden and no constructor branch turns them on; only SMA1 to SMA3 are
    /// switched by indicator.
    /// </summary>
    private bool showSMA4 = false;
    private bool showSMA5 = false;
    private bool showEMA1 = false;
    private bool showEMA2 = false;
    private bool showEMA3 = false;
    private bool showEMA4 = false;
    private bool showEMA5 = false;
    private bool showWMA1 = false;
    private bool showWMA2 = false;
    private bool showWMA3 = false;
    private bool showWMA4 = false;
    private bool showWMA5 = false;
    private bool showBB = false;
    private bool showPSar = false;
    private bool showNet = false;
    private bool showIC = false;
    /// <summary>
    /// Starts null and gets no initializer, unlike the two fill brushes of the IC group, which are
    /// created with half alpha.
    /// </summary>
    private SolidBrush brushFillLS = null;
    private bool showEnv = false;
    private bool showForSale = false;

    /// <summary>
    /// Close line, bar and flow resources, each series with its own pen and text brush in one
    /// colour.
    /// </summary>
    private SolidBrush brushCloseLine = new SolidBrush(Color.DeepPink);
    private Pen penCloseLine = new Pen(Color.DeepPink);
    private Pen penBarUp = new Pen(Color.RoyalBlue);
    private Pen penBarDown = new Pen(Color.Red);
    private SolidBrush textBarUp = new SolidBrush(Color.RoyalBlue);
    private SolidBrush textBarDown = new SolidBrush(Color.Red);
    private Pen penFlow = new Pen(Color.ForestGreen);
    private SolidBrush brushFlow = new SolidBrush(Color.ForestGreen);
    /// <summary>
    /// Two point lists for the flow series; they start empty and are created once with the
    /// component.
    /// </summary>
    private List<PointF> flowUpBuffer = new List<PointF>();
    private List<PointF> flowDownBuffer = new List<PointF>();

    /// <summary>
    /// Each SMA line N has its own pen and brush of the same colour, and the EMA and WMA groups
    /// below reuse the same five colours in the same order.
    /// </summary>
    private Pen penSMA1 = new Pen(Color.Magenta);
    private Pen penSMA2 = new Pen(Color.RoyalBlue);
    private Pen penSMA3 = new Pen(Color.Red);
    private Pen penSMA4 = new Pen(Color.SeaGreen);
    private Pen penSMA5 = new Pen(Color.Violet);
    private SolidBrush brushSMA1 = new SolidBrush(Color.Magenta);
    private SolidBrush brushSMA2 = new SolidBrush(Color.RoyalBlue);
    private SolidBrush brushSMA3 = new SolidBrush(Color.Red);
    private SolidBrush brushSMA4 = new SolidBrush(Color.SeaGreen);
    private SolidBrush brushSMA5 = new SolidBrush(Color.Violet);
    /// <summary>
    /// Default periods for the five SMA lines are 5, 20, 60, 120 and 240. The EMA and WMA groups
    /// start from the same five numbers but keep their own fields, so changing one group leaves the
    /// others as they were.
    /// </summary>
    private int countSMA1 = 5;
    private int countSMA2 = 20;
    private int countSMA3 = 60;
    private int countSMA4 = 120;
    private int countSMA5 = 240;
    /// <summary>
    /// These three true defaults are what the constructor later clears and then sets again for
    /// indicators such as Main, SMA and Flow.
    /// </summary>
    private bool showSMA1 = true;
    private bool showSMA2 = true;
    private bool showSMA3 = true;

    /// <summary>
    /// EMA lines one to five, with the same colour order as the SMA lines.
    /// </summary>
    private Pen penEMA1 = new Pen(Color.Magenta);
    private Pen penEMA2 = new Pen(Color.RoyalBlue);
    private Pen penEMA3 = new Pen(Color.Red);
    private Pen penEMA4 = new Pen(Color.SeaGreen);
    private Pen penEMA5 = new Pen(Color.Violet);
    private SolidBrush brushEMA1 = new SolidBrush(Color.Magenta);
    private SolidBrush brushEMA2 = new SolidBrush(Color.RoyalBlue);
    private SolidBrush brushEMA3 = new SolidBrush(Color.Red);
    private SolidBrush brushEMA4 = new SolidBrush(Color.SeaGreen);
    private SolidBrush brushEMA5 = new SolidBrush(Color.Violet);
    private int countEMA1 = 5;
    private int countEMA2 = 20;
    private int countEMA3 = 60;
    private int countEMA4 = 120;
    private int countEMA5 = 240;

    /// <summary>
    /// WMA lines one to five, again with the same colour order.
    /// </summary>
    private Pen penWMA1 = new Pen(Color.Magenta);
    private Pen penWMA2 = new Pen(Color.RoyalBlue);
    private Pen penWMA3 = new Pen(Color.Red);
    private Pen penWMA4 = new Pen(Color.SeaGreen);
    private Pen penWMA5 = new Pen(Color.Violet);
    private SolidBrush brushWMA1 = new SolidBrush(Color.Magenta);
    private SolidBrush brushWMA2 = new SolidBrush(Color.RoyalBlue);
    private SolidBrush brushWMA3 = new SolidBrush(Color.Red);
    private SolidBrush brushWMA4 = new SolidBrush(Color.SeaGreen);
    private SolidBrush brushWMA5 = new SolidBrush(Color.Violet);
    private int countWMA1 = 5;
    private int countWMA2 = 20;
    private int countWMA3 = 60;
    private int countWMA4 = 120;
    private int countWMA5 = 240;

    /// <summary>
    /// BB uses Orange for the upper and lower pens and brushes and OrangeRed for the middle one, so
    /// the outer two look the same.
    /// </summary>
    private Pen penBBUpper = new Pen(Color.Orange);
    private Pen penBB = new Pen(Color.OrangeRed);
    private Pen penBBLower = new Pen(Color.Orange);
    private SolidBrush brushBBUpper = new SolidBrush(Color.Orange);
    private SolidBrush brushBB = new SolidBrush(Color.OrangeRed);
    private SolidBrush brushBBLower = new SolidBrush(Color.Orange);
    /// <summary>
    /// countBB defaults to 20 and multiBB to 2.0.
    /// </summary>
    private int countBB = 20;
    private float multiBB = 2.0f;
    /// <summary>
    /// accelPSar starts at 0.02 and accelPSarLimit at 0.2, ten times that value.
    /// </summary>
    private float accelPSar = 0.02f;
    private float accelPSarLimit = 0.2f;
    private SolidBrush brushPSarUp = new SolidBrush(Color.RoyalBlue);
    private SolidBrush brushPSarDown = new SolidBrush(Color.Red);
    /// <summary>
    /// Net resources and settings: countNet 5, durationNet 1, lengthNet 15.
    /// </summary>
    private Pen penNet = new Pen(Color.LightPink);
    private SolidBrush brushNet = new SolidBrush(Color.LightPink);
    private int countNet = 5;
    private int durationNet = 1;
    private int lengthNet = 15;
    /// <summary>
    /// Float values keyed by string, starting empty; the dictionary is created once with the
    /// component.
    /// </summary>
    private Dictionary<string, float> prevNet = new Dictionary<string, float>();

    /// <summary>
    /// IC pens and brushes for the CL, BL, LS, LSA and LSB series.
    /// </summary>
    private Pen penCL = new Pen(Color.RoyalBlue);
    private Pen penBL = new Pen(Color.Red);
    private Pen penLS = new Pen(Color.Green);
    private Pen penLSA = new Pen(Color.SeaGreen);
    private Pen penLSB = new Pen(Color.OrangeRed);
    private SolidBrush brushCL = new SolidBrush(Color.RoyalBlue);
    private SolidBrush brushBL = new SolidBrush(Color.Red);
    private SolidBrush brushLS = new SolidBrush(Color.Green);
    private SolidBrush brushLSA = new SolidBrush(Color.SeaGreen);
    private SolidBrush brushLSB = new SolidBrush(Color.OrangeRed);
    /// <summary>
    /// Alpha 128 out of 255 makes these two fill brushes about half transparent over their base
    /// colours.
    /// </summary>
    private SolidBrush brushFillLSA = new SolidBrush(Color.FromArgb(128, Color.SeaGreen));
    private SolidBrush brushFillLSB = new SolidBrush(Color.FromArgb(128, Color.OrangeRed));
    /// <summary>
    /// IC periods default to 9, 26 and 52.
    /// </summary>
    private int countCL = 9;
    private int countBL = 26;
    private int countLS = 52;
    /// <summary>
    /// Working lists for IC: JObject items and three point lists, all empty at construction.
    /// </summary>
    private List<JObject> icItems = new List<JObject>();
    private List<PointF> LSAPoints = new List<PointF>();
    private List<PointF> LSBPoints = new List<PointF>();
    private List<PointF> LSPoints = new List<PointF>();

    /// <summary>
    /// Env uses Magenta for the up and down pens and brushes and Red for the centre one.
    /// </summary>
    private Pen penEnvUp = new Pen(Color.Magenta);
    private Pen penEnvCenter = new Pen(Color.Red);
    private Pen penEnvDown = new Pen(Color.Magenta);
    private SolidBrush brushEnvUp = new SolidBrush(Color.Magenta);
    private SolidBrush brushEnvCenter = new SolidBrush(Color.Red);
    private SolidBrush brushEnvDown = new SolidBrush(Color.Magenta);
    /// <summary>
    /// countEnv defaults to 20 and multiEnv to 2.0, the same numbers as countBB and multiBB.
    /// </summary>
    private int countEnv = 20;
    private float multiEnv = 2.0f;

    /// <summary>
    /// ForSale pens are opaque, while the matching brushes are built with alpha 128.
    /// </summary>
    private Pen penForSaleMax = new Pen(Color.Red);
    private Pen penForSaleCurrent = new Pen(Color.RoyalBlue);
    private Pen penForSaleNormal = new Pen(Color.Green);
    private SolidBrush brushForSaleMax = new SolidBrush(Color.FromArgb(128, Color.Red));
    private SolidBrush brushForSaleCurrent = new SolidBrush(Color.FromArgb(128, Color.RoyalBlue));
    private SolidBrush brushForSaleNormal = new SolidBrush(Color.FromArgb(128, Color.Green));
    /// <summary>
    /// Maps a float key to a 64-bit count. Float keys only match on exact equality, so two values
    /// that differ in the last bit become separate entries.
    /// </summary>
    private Dictionary<Single, Int64> itemsForSale = new Dictionary<Single, Int64>();

    /// <summary>
    /// Leaves every field at its initializer, which means the main series and SMA1 to SMA3 are
    /// shown and all other overlays are hidden.
    /// </summary>
    public Main(StockChart parent) : base(parent) {
    }

    /// <summary>
    /// Picks the overlays from the indicator string. Each comparison calls Equals on the literal,
    /// so the match is case-sensitive, and a null or unknown string matches no branch and leaves
    /// everything cleared.
    /// </summary>
    public Main(StockChart parent, String indicator) : base(parent, indicator) {
      // These four flags are cleared first because they are the only show flags that start true.
      // Each branch then sets its own flags again, so for "EMA" the result is showMain and EMA1 to
      // EMA3 on with SMA1 to SMA3 off.
      showMain = false;
      showSMA1 = false;
      showSMA2 = false;
      showSMA3 = false;
      // "Main" restores the same set the one-argument constructor gives.
      if ("Main".Equals(indicator)) {
        showMain = true;
        showSMA1 = true;
        showSMA2 = true;
        showSMA3 = true;
      } else if ("CloseLine".Equals(indicator)) {
        // "CloseLine" draws the close line instead of the main series; showMain stays false from
        // the reset above.
        showCloseLine = true;
        // The three SMA lines are added only when the parent's type is not 7; when it is 7, the
        // close line is shown alone.
        if (parent.type != 7) {
          showSMA1 = true;
          showSMA2 = true;
          showSMA3 = true;
        }
      } else if ("Bar".Equals(indicator)) {
        // "Bar" follows the same rule as "CloseLine": a bar series without the main series, with
        // SMA1 to SMA3 added only when the parent's type is not 7.
        showBar = true;
        if (parent.type != 7) {
          showSMA1 = true;
          showSMA2 = true;
          showSMA3 = true;
        }
      } else if ("Flow".Equals(indicator)) {
        // "Flow" always adds SMA1 to SMA3, with no check on the parent's type.
        showFlow = true;
        showSMA1 = true;
        showSMA2 = true;
        showSMA3 = true;
      } else if ("Net".Equals(indicator)) {
        // From here on, every branch turns showMain back on and adds one overlay. "Net" adds no
        // SMA lines.
        showMain = true;
        showNet = true;
      } else if ("SMA".Equals(indicator)) {
        // "SMA" ends with the same flags as "Main".
        showMain = true;
        showSMA1 = true;
        showSMA2 = true;
        showSMA3 = true;
      } else if ("EMA".Equals(indicator)) {
        // Only the first three EMA lines are enabled; EMA4 and EMA5 keep their false defaults.
        showMain = true;
        showEMA1 = true;
        showEMA2 = true;
        showEMA3 = true;
      } else if ("WMA".Equals(indicator)) {
        // Only the first three WMA lines are enabled, just as with EMA.
        showMain = true;
        showWMA1 = true;
        showWMA2 = true;
        showWMA3 = true;
      } else if ("BB".Equals(indicator)) {
        // The BB flag covers the whole band group; BB has no separate per-line show flags.
        showMain = true;
        showBB = true;
      } else if ("ENV".Equals(indicator)) {
        showMain = true;
        showEnv = true;
      } else if ("PSAR".Equals(indicator)) {
        showMain = true;
        showPSar = true;
      } else if ("IC".Equals(indicator)) {
        showMain = true;
        showIC = true;
      } else if ("ForSale".Equals(indicator)) {
        // If none of the strings above matches, no flag is set again and the component starts with
        // nothing shown.
        showMain = true;
        showForSale = true;
      }
    }

    /// <summary>
    /// Releases the GDI+ objects only when disposing is true. With false, every guard fails and the
    /// call only forwards to base.Dispose.
    /// </summary>
    public override void Dispose(bool disposing) {
      // Each resource is disposed and then set to null, so a second Dispose(true) skips fields
      // that are already released instead of disposing them twice.
      if (disposing && brushUp != null) {
        brushUp.Dispose();
        brushUp = null;
      }
      if (disposing && brushDown != null) {
        brushDown.Dispose();
        brushDown = null;
      }
      if (disposing && penUp != null) {
        penUp.Dispose();
        penUp = null;
      }
      if (disposing && penDown != null) {
        penDown.Dispose();
        penDown = null;
      }
      if (disposing && textUp != null) {
        textUp.Dispose();
        textUp = null;
      }
      if (disposing && textDown != null) {
        textDown.Dispose();
        textDown = null;
      }
      if (disposing && brushYellow != null) {
        brushYellow.Dispose();
        brushYellow = null;
      }
      if (disposing && brushGreen != null) {
        brushGreen.Dispose();
        brushGreen = null;
      }
      if (disposing && penYellow != null) {
        penYellow.Dispose();
        penYellow = null;
      }
      if (disposing && penGreen != null) {
        penGreen.Dispose();
        penGreen = null;
      }

      // Close line, bar and flow resources are released in the order they are declared.
      if (disposing && brushCloseLine != null) {
        brushCloseLine.Dispose();
        brushCloseLine = null;
      }
      if (disposing && penCloseLine != null) {
        penCloseLine.Dispose();
        penCloseLine = null;
      }
      if (disposing && penBarUp != null) {
        penBarUp.Dispose();
        penBarUp = null;
      }
      if (disposing && penBarDown != null) {
        penBarDown.Dispose();
        penBarDown = null;
      }
      if (disposing && textBarUp != null) {
        textBarUp.Dispose();
        textBarUp = null;
      }
      if (disposing && textBarDown != null) {
        textBarDown.Dispose();
        textBarDown = null;
      }
      if (disposing && penFlow != null) {
        penFlow.Dispose();
        penFlow = null;
      }
      if (disposing && brushFlow != null) {
        brushFlow.Dispose();
        brushFlow = null;
      }

      // All ten SMA resources are released here, including SMA4 and SMA5, even though those lines
      // may never have been shown.
      if (disposing && penSMA1 != null) {
        penSMA1.Dispose();
        penSMA1 = null;
      }
      if (disposing && penSMA2 != null) {
        penSMA2.Dispose();
        penSMA2 = null;
      }
      if (disposing && penSMA3 != null) {
        penSMA3.Dispose();
        penSMA3 = null;
      }
      if (disposing && penSMA4 != null) {
        penSMA4.Dispose();
        penSMA4 = null;
      }
      if (disposing && penSMA5 != null) {
        penSMA5.Dispose();
        penSMA5 = null;
      }
      if (disposing && brushSMA1 != null) {
        brushSMA1.Dispose();
        brushSMA1 = null;
      }
      if (disposing && brushSMA2 != null) {
        brushSMA2.Dispose();
        brushSMA2 = null;
      }
      if (disposing && brushSMA3 != null) {
        brushSMA3.Dispose();
        brushSMA3 = null;
      }
      if (disposing && brushSMA4 != null) {
        brushSMA4.Dispose();
        brushSMA4 = null;
      }
      if (disposing && brushSMA5 != null) {
        brushSMA5.Dispose();
        brushSMA5 = null;
      }

      // The EMA group is released pen by pen and then brush by brush, in the same pattern as SMA.
      if (disposing && penEMA1 != null) {
        penEMA1.Dispose();
        penEMA1 = null;
      }
      if (disposing && penEMA2 != null) {
        penEMA2.Dispose();
        penEMA2 = null;
      }
      if (disposing && penEMA3 != null) {
        penEMA3.Dispose();
        penEMA3 = null;
      }
      if (disposing && penEMA4 != null) {
        penEMA4.Dispose();
        penEMA4 = null;
      }
      if (disposing && penEMA5 != null) {
        penEMA5.Dispose();
        penEMA5 = null;
      }
      if (disposing && brushEMA1 != null) {
        brushEMA1.Dispose();
        brushEMA1 = null;
      }
      if (disposing && brushEMA2 != null) {
        brushEMA2.Dispose();
        brushEMA2 = null;
      }
      if (disposing && brushEMA3 != null) {
        brushEMA3.Dispose();
        brushEMA3 = null;
      }
      if (disposing && brushEMA4 != null) {
        brushEMA4.Dispose();
        brushEMA4 = null;
      }
      if (disposing && brushEMA5 != null) {
        brushEMA5.Dispose();
        brushEMA5 = null;
      }

      // The WMA group is released in the same pattern.
      if (disposing && penWMA1 != null) {
        penWMA1.Dispose();
        penWMA1 = null;
      }
      if (disposing && penWMA2 != null) {
        penWMA2.Dispose();
        penWMA2 = null;
      }
      if (disposing && penWMA3 != null) {
        penWMA3.Dispose();
        penWMA3 = null;
      }
      if (disposing && penWMA4 != null) {
        penWMA4.Dispose();
        penWMA4 = null;
      }
      if (disposing && penWMA5 != null) {
        penWMA5.Dispose();
        penWMA5 = null;
      }
      if (disposing && brushWMA1 != null) {
        brushWMA1.Dispose();
        brushWMA1 = null;
      }
      if (disposing && brushWMA2 != null) {
        brushWMA2.Dispose();
        brushWMA2 = null;
      }
      if (disposing && brushWMA3 != null) {
        brushWMA3.Dispose();
        brushWMA3 = null;
      }
      if (disposing && brushWMA4 != null) {
        brushWMA4.Dispose();
        brushWMA4 = null;
      }
      if (disposing && brushWMA5 != null) {
        brushWMA5.Dispose();
        brushWMA5 = null;
      }

      // BB resources, followed by the two PSar brushes. The PSar acceleration values are plain
      // floats and need no release.
      if (disposing && penBBUpper != null) {
        penBBUpper.Dispose();
        penBBUpper = null;
      }
      if (disposing && penBB != null) {
        penBB.Dispose();
        penBB = null;
      }
      if (disposing && penBBLower != null) {
        penBBLower.Dispose();
        penBBLower = null;
      }
      if (disposing && brushBBUpper != null) {
        brushBBUpper.Dispose();
        brushBBUpper = null;
      }
      if (disposing && brushBB != null) {
        brushBB.Dispose();
        brushBB = null;
      }
      if (disposing && brushBBLower != null) {
        brushBBLower.Dispose();
        brushBBLower = null;
      }
      if (disposing && brushPSarUp != null) {
        brushPSarUp.Dispose();
        brushPSarUp = null;
      }
      if (disposing && brushPSarDown != null) {
        brushPSarDown.Dispose();
        brushPSarDown = null;
      }

      // Env resources are released centre first here, an order that does not matter because each
      // release is independent.
      if (disposing && penEnvCenter != null) {
        penEnvCenter.Dispose();
        penEnvCenter = null;
      }
      if (disposing && penEnvUp != null) {
        penEnvUp.Dispose();
        penEnvUp = null;
      }
      if (disposing && penEnvDown != null) {
        penEnvDown.Dispose();
        penEnvDown = null;
      }
      if (disposing && brushEnvCenter != null) {
        brushEnvCenter.Dispose();
        brushEnvCenter = null;
      }
      if (disposing && brushEnvUp != null) {
        brushEnvUp.Dispose();
        brushEnvUp = null;
      }
      if (disposing && brushEnvDown != null) {
        brushEnvDown.Dispose();
        brushEnvDown = null;
      }

      // Net has only one pen and one brush to release; its dictionary holds no disposable objects.
      if (disposing && penNet != null) {
        penNet.Dispose();
        penNet = null;
      }
      if (disposing && brushNet != null) {
        brushNet.Dispose();
        brushNet = null;
      }

      // IC pens and brushes, including the two half-transparent fill brushes, are released here.
      if (disposing && penCL != null) {
        penCL.Dispose();
        penCL = null;
      }
      if (disposing && penBL != null) {
        penBL.Dispose();
        penBL = null;
      }
      if (disposing && penLS != null) {
        penLS.Dispose();
        penLS = null;
      }
      if (disposing && penLSA != null) {
        penLSA.Dispose();
        penLSA = null;
      }
      if (disposing && penLSB != null) {
        penLSB.Dispose();
        penLSB = null;
      }
      if (disposing && brushCL != null) {
        brushCL.Dispose();
        brushCL = null;
      }
      if (disposing && brushBL != null) {
        brushBL.Dispose();
        brushBL = null;
      }
      if (disposing && brushLS != null) {
        brushLS.Dispose();
        brushLS = null;
      }
      if (disposing && brushLSA != null) {
        brushLSA.Dispose();
        brushLSA = null;
      }
      if (disposing && brushLSB != null) {
        brushLSB.Dispose();
        brushLSB = null;
      }
      if (disposing && brushFillLSA != null) {
        brushFillLSA.Dispose();
        brushFillLSA = null;
      }
      if (disposing && brushFillLSB != null) {
        brushFillLSB.Dispose();
        brushFillLSB = null;
      }

      // The ForSale pens and brushes are the last owned resources released.
      if (disposing && penForSaleMax != null) {
        penForSaleMax.Dispose();
        penForSaleMax = null;
      }
      if (disposing && penForSaleCurrent != null) {
        penForSaleCurrent.Dispose();
        penForSaleCurrent = null;
      }
      if (disposing && penForSaleNormal != null) {
        penForSaleNormal.Dispose();
        penForSaleNormal = null;
      }
      if (disposing && brushForSaleMax != null) {
        brushForSaleMax.Dispose();
        brushForSaleMax = null;
      }
      if (disposing && brushForSaleCurrent != null) {
        brushForSaleCurrent.Dispose();
        brushForSaleCurrent = null;
      }
      if (disposing && brushForSaleNormal != null) {
        brushForSaleNormal.Dispose();
        brushForSaleNormal = null;
      }

      // The call passes to the base class last, after every field of this class is released, with
      // the same disposing value.
      base.Dispose(disposing);
    }
  }
}
