// Stand-in for the Infragistics WinForms chart control (UltraChart): the appearance objects of a chart.
// They hold the values the PowerGUI view-model reads and writes, with their usual defaults; nothing is drawn.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using Infragistics.UltraChart.Shared.Styles;

namespace Infragistics.UltraChart.Resources.Appearance
{
    /// <summary>
    /// Plain value holders for a chart's appearance, each starting from a fixed default. Nested
    /// appearance objects are created once and exposed through getters only, so callers change them
    /// in place. CustomPalette and BrokenSlices copy their arrays in both directions. BreakSlice
    /// removes a slice number before it re-adds it, so each number appears at most once.
    /// </summary>
    public class ChartGridAppearance
    {
        internal ChartGridAppearance(IChartComponent chart)
        {
            X = new AxisAppearance(chart);
            Y = new AxisAppearance(chart);
        }

        public AxisAppearance X { get; }
        public AxisAppearance Y { get; }
    }

    public class AxisAppearance
    {
        internal AxisAppearance(IChartComponent chart)
        {
            ChartComponent = chart;
        }

        public IChartComponent ChartComponent { get; }
        public int Extent { get; set; } = 80;
        public Color LineColor { get; set; } = Color.Black;
        public LineDrawStyle LineDrawStyle { get; set; } = LineDrawStyle.Solid;
        public LineCapStyle LineEndCapStyle { get; set; } = LineCapStyle.Flat;
        public int LineThickness { get; set; } = 2;
        public double RangeMin { get; set; }
        public double RangeMax { get; set; }
        public AxisRangeType RangeType { get; set; } = AxisRangeType.Automatic;
        public double TickmarkInterval { get; set; }
        public AxisTickStyle TickmarkStyle { get; set; } = AxisTickStyle.Smart;
        public GridlinesAppearance MajorGridLines { get; } = new GridlinesAppearance { Visible = true };
        public GridlinesAppearance MinorGridLines { get; } = new GridlinesAppearance();
        public ScrollScaleAppearance ScrollScale { get; } = new ScrollScaleAppearance();
        public AxisLabelAppearance Labels { get; } = new AxisLabelAppearance();
    }

    public class GridlinesAppearance
    {
        public bool Visible { get; set; }
        public Color Color { get; set; } = Color.Gainsboro;
        public int Thickness { get; set; } = 1;
        public LineDrawStyle DrawStyle { get; set; } = LineDrawStyle.Solid;
        public byte AlphaLevel { get; set; } = 255;
    }

    public class ScrollScaleAppearance
    {
        public int Height { get; set; } = 10;
        public double Scale { get; set; } = 1.0;
        public double Scroll { get; set; }
        public bool Visible { get; set; }
        public int Width { get; set; } = 15;
    }

    public class AxisLabelAppearance
    {
        public Font Font { get; set; } = new Font("Microsoft Sans Serif", 7.8f);
        public Color FontColor { get; set; } = Color.Black;
        public TextOrientation Orientation { get; set; } = TextOrientation.Horizontal;
        public bool Visible { get; set; } = true;
        public AxisItemLabelFormat ItemFormat { get; set; } = AxisItemLabelFormat.ItemLabel;
        public string ItemFormatString { get; set; }
        public AxisSeriesLabelAppearance SeriesLabels { get; } = new AxisSeriesLabelAppearance();
    }

    public class AxisSeriesLabelAppearance
    {
        public Font Font { get; set; } = new Font("Microsoft Sans Serif", 7.8f);
        public Color FontColor { get; set; } = Color.Black;
        public TextOrientation Orientation { get; set; } = TextOrientation.VerticalRightFacing;
        public bool Visible { get; set; } = true;
        public AxisSeriesLabelFormat Format { get; set; } = AxisSeriesLabelFormat.SeriesLabel;
        public string FormatString { get; set; }
    }

    public class ColorAppearance
    {
        private Color[] customPalette = new Color[0];

        public byte AlphaLevel { get; set; } = 150;
        public ColorModels ModelStyle { get; set; } = ColorModels.CustomLinear;

        /// <summary>
        /// One colour per series; handed out and taken in as copies.
        /// </summary>
        public Color[] CustomPalette
        {
            get { return (Color[])customPalette.Clone(); }
            set { customPalette = (Color[])value.Clone(); }
        }
    }

    public class WinTooltipAppearance
    {
        public bool HighlightDataPoint { get; set; } = true;
        public Color HighlightFillColor { get; set; } = Color.Yellow;
        public Color HighlightOutlineColor { get; set; } = Color.Black;
    }

    public class DataAppearance
    {
        public bool SwapRowsAndColumns { get; set; }
    }

    public class LegendAppearance
    {
        public bool Visible { get; set; }
        public LegendLocation Location { get; set; } = LegendLocation.Right;
        public byte AlphaLevel { get; set; } = 150;
        public int SpanPercentage { get; set; } = 25;
        public Color BackgroundColor { get; set; } = Color.FloralWhite;
        public Color BorderColor { get; set; } = Color.Navy;
        public LineDrawStyle BorderStyle { get; set; } = LineDrawStyle.Solid;
        public int BorderThickness { get; set; } = 1;
        public Font Font { get; set; } = new Font("Microsoft Sans Serif", 7.8f);
        public Color FontColor { get; set; } = Color.Black;
        public MarginsAppearance Margins { get; } = new MarginsAppearance
        {
            Bottom = DefaultConstants.D_LegendMargins.Bottom,
            Left = DefaultConstants.D_LegendMargins.Left,
            Right = DefaultConstants.D_LegendMargins.Right,
            Top = DefaultConstants.D_LegendMargins.Top
        };
    }

    public class MarginsAppearance
    {
        public int Bottom { get; set; }
        public int Left { get; set; }
        public int Right { get; set; }
        public int Top { get; set; }
    }

    public class ScatterChartAppearance
    {
        public bool ConnectWithLines { get; set; }
        public SplineAppearance LineAppearance { get; } = new SplineAppearance();
        public SymbolIcon Icon { get; set; } = SymbolIcon.Pin;
        public SymbolIconSize IconSize { get; set; } = SymbolIconSize.Auto;
    }

    public class SplineAppearance
    {
        public LineDrawStyle DrawStyle { get; set; } = LineDrawStyle.Solid;
        public int Thickness { get; set; } = 3;
        public float SplineTension { get; set; } = 0.3f;
    }

    public class StackAppearance
    {
        public StackStyle StackStyle { get; set; } = StackStyle.Normal;
    }

    public class LineChartAppearance
    {
        internal LineChartAppearance(IChartComponent chart)
        {
            LineAppearances = new LineAppearanceCollection(chart);
        }

        public bool HighLightLines { get; set; }

        /// <summary>
        /// The lines of the chart, one per series.
        /// </summary>
        public LineAppearanceCollection LineAppearances { get; }
    }

    public class LineAppearanceCollection : Collection<LineAppearance>
    {
        internal LineAppearanceCollection(IChartComponent chart)
        {
            ChartComponent = chart;
        }

        public IChartComponent ChartComponent { get; }
    }

    public class LineAppearance
    {
        public LineAppearance(IChartComponent component)
        {
            ChartComponent = component;
        }

        public IChartComponent ChartComponent { get; }
        public LineStyle LineStyle { get; } = new LineStyle { DrawStyle = LineDrawStyle.Solid };
        public int Thickness { get; set; } = 1;
        public float SplineTension { get; set; }
        public IconAppearance IconAppearance { get; } = new IconAppearance();
    }

    public class IconAppearance
    {
        public SymbolIcon Icon { get; set; } = SymbolIcon.None;
        public SymbolIconSize IconSize { get; set; } = SymbolIconSize.NotSet;
    }

    public class ColumnChart3DAppearance
    {
        public int ColumnSpacing { get; set; }
    }

    public class ColumnChartAppearance : ColumnChart3DAppearance
    {
    }

    public class PieChartAppearance
    {
        private List<int> brokenSlices = new List<int>();

        public double ConcentricSpacing { get; set; } = 0.25;
        public bool ShowConcentricLegend { get; set; } = true;
        public int StartAngle { get; set; }
        public string OthersCategoryText { get; set; } = "Others";
        public double OthersCategoryPercent { get; set; } = 3.0;
        public PieLabelAppearance Labels { get; } = new PieLabelAppearance();

        /// <summary>
        /// The slices broken out by BreakSlice, kept with the preset.
        /// </summary>
        internal int[] BrokenSlices
        {
            get { return brokenSlices.ToArray(); }
            set { brokenSlices = new List<int>(value); }
        }

        public IList GetOnlyExplicitlyBrokenSlices()
        {
            return brokenSlices.ToArray();
        }

        public void BreakSlice(int sliceNumber, bool breakSlice)
        {
            brokenSlices.Remove(sliceNumber);
            if (breakSlice)
                brokenSlices.Add(sliceNumber);
        }

        public void BreakSliceReset()
        {
            brokenSlices.Clear();
        }
    }

    public class DoughnutChartAppearance : PieChartAppearance
    {
        public int InnerRadius { get; set; } = 50;
    }

    public class PieLabelAppearance
    {
        public Color BorderColor { get; set; } = Color.Black;
        public LineDrawStyle BorderDrawStyle { get; set; } = LineDrawStyle.Solid;
        public int BorderThickness { get; set; }
        public Color FillColor { get; set; } = Color.Transparent;
        public Font Font { get; set; } = new Font("Microsoft Sans Serif", 7.8f);
        public Color FontColor { get; set; } = Color.Black;
        public LineDrawStyle LeaderDrawStyle { get; set; } = LineDrawStyle.Dot;
        public LineCapStyle LeaderEndStyle { get; set; } = LineCapStyle.NoAnchor;
        public Color LeaderLineColor { get; set; } = Color.Black;
        public bool LeaderLinesVisible { get; set; } = true;
        public int LeaderLineThickness { get; set; } = 1;
        public bool Visible { get; set; } = true;
    }
}
