// Stand-in for the third-party chart control: draws its one bar as HTML, a box of the chart's size
// and the bar as wide as the width less the plot area's right margin, in the item's fill colour.
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Charting;
using Telerik.Charting.Styles;

namespace Telerik.Charting.Styles
{
    public class Unit
    {
        public double Value { get; set; }

        public static Unit Pixel(int value)
        {
            return new Unit { Value = value };
        }
    }

    public enum ChartAxisVisibility
    {
        Auto,
        True,
        False
    }

    public enum FillType
    {
        Solid,
        Gradient
    }

    public class FillStyle
    {
        public Color MainColor { get; set; }

        public FillType FillType { get; set; }
    }

    public class Border
    {
        public bool Visible { get; set; } = true;

        public Color Color { get; set; }
    }

    public class Margins
    {
        public Unit Top { get; set; } = new Unit();

        public Unit Bottom { get; set; } = new Unit();

        public Unit Left { get; set; } = new Unit();

        public Unit Right { get; set; } = new Unit();
    }

    public class Dimensions
    {
        public Margins Margins { get; } = new Margins();
    }

    public class StyleChart
    {
        public Border Border { get; } = new Border();

        public FillStyle FillStyle { get; } = new FillStyle();

        public int BarWidthPercent { get; set; }
    }

    public class StylePlotArea
    {
        public Border Border { get; } = new Border();

        public FillStyle FillStyle { get; } = new FillStyle();

        public Dimensions Dimensions { get; } = new Dimensions();
    }

    public class StyleSeriesItem
    {
        public FillStyle FillStyle { get; } = new FillStyle();
    }
}

namespace Telerik.Charting
{
    public enum ChartSeriesOrientation
    {
        Vertical,
        Horizontal
    }

    public class ChartElement
    {
        public bool Visible { get; set; } = true;
    }

    public class ChartAxis
    {
        public ChartAxisVisibility Visible { get; set; }
    }

    public class ChartPlotArea
    {
        public StylePlotArea Appearance { get; } = new StylePlotArea();

        public ChartAxis XAxis { get; } = new ChartAxis();
    }

    public class ChartSeriesItem
    {
        public double YValue { get; set; }

        public StyleSeriesItem Appearance { get; } = new StyleSeriesItem();
    }

    public class ChartSeries
    {
        public List<ChartSeriesItem> Items { get; } = new List<ChartSeriesItem>();

        /// <summary>
        /// Gives the series' items these values, adding items where there are fewer.
        /// </summary>
        public void SetValues(double[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                if (i == this.Items.Count)
                    this.Items.Add(new ChartSeriesItem());
                this.Items[i].YValue = values[i];
            }
        }
    }
}

namespace Telerik.Web.UI
{
    public class RadChart : WebControl
    {
        public ChartElement Legend { get; } = new ChartElement();

        public ChartElement ChartTitle { get; } = new ChartElement();

        public ChartSeriesOrientation SeriesOrientation { get; set; }

        public bool UseSession { get; set; }

        public string TempImagesFolder { get; set; }

        public StyleChart Appearance { get; } = new StyleChart();

        public ChartPlotArea PlotArea { get; } = new ChartPlotArea();

        public List<ChartSeries> Series { get; } = new List<ChartSeries>();

        /// <summary>
        /// The real RadChart renders the chart as an image, using UseSession and TempImagesFolder.
        /// This stub ignores those, SeriesOrientation, every YValue and all items but the first,
        /// and writes two divs. Alpha is written as a fraction, so 128 gives 0.502, and Color.Empty
        /// gives rgba(0,0,0,0).
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            double width = this.Width.Value;
            double bar = width - this.PlotArea.Appearance.Dimensions.Margins.Right.Value;
            if (bar < 0)
                bar = 0;
            Color color = this.Series.Count > 0 && this.Series[0].Items.Count > 0 ? this.Series[0].Items[0].Appearance.FillStyle.MainColor : Color.Empty;

            writer.AddAttribute(HtmlTextWriterAttribute.Id, this.ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "chart");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, this.Width.ToString(CultureInfo.InvariantCulture));
            writer.AddStyleAttribute(HtmlTextWriterStyle.Height, this.Height.ToString(CultureInfo.InvariantCulture));
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "bar");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, bar.ToString(CultureInfo.InvariantCulture) + "px");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Height, "100%");
            writer.AddStyleAttribute(HtmlTextWriterStyle.BackgroundColor, string.Format(CultureInfo.InvariantCulture, "rgba({0},{1},{2},{3:0.###})", color.R, color.G, color.B, color.A / 255.0));
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            writer.RenderEndTag();
            writer.RenderEndTag();
        }
    }
}
