// Stand-in for the Infragistics WinForms chart control (UltraChart): the style types its appearance objects use.
// Only the values the PowerGUI view-model names, and a few plain ones to choose from in a property grid.

namespace Infragistics.UltraChart.Shared.Styles
{
    public class LineStyle
    {
        public LineDrawStyle DrawStyle { get; set; }
    }

    public enum LineDrawStyle { Solid, Dash, Dot, DashDot }

    public enum LineCapStyle { NoAnchor, Flat, Round, ArrowAnchor }

    public enum SymbolIcon { None, Circle, Square, Triangle, Diamond, Pin, Character }

    public enum SymbolIconSize { NotSet, Auto, Small, Medium, Large }

    public enum StackStyle { Normal, Complete }

    public enum LegendLocation { Left, Right, Top, Bottom }

    public enum TextOrientation { Horizontal, VerticalLeftFacing, VerticalRightFacing, Custom }

    public enum AxisRangeType { Automatic, Custom }

    public enum AxisTickStyle { Smart, DataInterval }

    public enum AxisItemLabelFormat { ItemLabel, Custom }

    public enum AxisSeriesLabelFormat { SeriesLabel, Custom }

    public enum ColorModels { CustomLinear, CustomRandom, PureRandom }

    /// <summary>
    /// Only these five chart kinds exist here; the library's ChartType also has bar, area, pie and
    /// others.
    /// </summary>
    public enum ChartType { ColumnChart, LineChart, StackColumnChart, DoughnutChart, ScatterChart }
}
