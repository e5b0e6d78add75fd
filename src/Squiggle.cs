/*
 * Builds a thin zigzag underline as a Grid whose only child is a Polyline. The points alternate
 * above and below the start point at fixed steps. The constructor creates and adds the Polyline.
 * UpdateSquiggle later rebuilds its points and brush in place, so the Polyline must stay at
 * Children[0].
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Infragistics.Controls.Editors
{
    #pragma warning disable 1591
    /// <summary>
    /// Internal Squqiggle object
    /// </summary>
    internal class Squiggle : Grid
    {
        /// <summary>
        /// Internal constructor
        /// </summary>
        internal Squiggle(double length, double height = 5, double size = 2, Brush brush = null)
            : base()
        {
            Polyline squiggle = new Polyline();

            UpdatePolyline(squiggle, length, height, size, brush);

            this.Children.Add(squiggle);
            this.Height = height;
            // A Transparent brush, unlike a null background, makes the whole grid area
            // hit-testable, so a tooltip set on the squiggle responds anywhere inside it.
            this.Background = Brushes.Transparent;
        }
        /// <summary>
        /// Internal creation method
        /// </summary>
        internal void UpdateSquiggle(double length, double height = 5, double size = 2, Brush brush = null)
        {
            this.UpdatePolyline(this.Children[0] as Polyline, length, height, size, brush);
        }

        private void UpdatePolyline(Polyline polyLine, double length, double height = 5, double size = 2, Brush brush = null)
        {
            polyLine.StrokeThickness = .8;
            polyLine.StrokeEndLineCap = PenLineCap.Square;
            polyLine.StrokeStartLineCap = PenLineCap.Square;
            polyLine.StrokeLineJoin = PenLineJoin.Round;
            polyLine.StrokeMiterLimit = 10;
            polyLine.Stroke = brush == null ? Brushes.Red : brush;

            #region Using PointCollection to add points

            PointCollection points = new PointCollection();
            points.Add(new Point(0, 0));

            bool alt = true;
            // adding just a touch of padding so the squiggle ends when text would end
            double padding = size * .5;
            length -= padding;
            double current = padding;
            // Each pass adds one vertex at x = current, flipping between y = -size/2 and +size/2,
            // then advances by size or by whatever length is left. For length 7 and size 2:
            // padding 1 leaves length 6, giving vertices (1,-1), (3,1), (5,-1) after the start
            // point (0,0), and the loop ends with length 0.
            while (length > 0)
            {
                double add = size;
                if (length < add)
                    add = length;

                if (alt)
                {
                    points.Add(new Point(current, -(size * .5)));
                }
                else
                {
                    points.Add(new Point(current, size * .5));
                }
 
                alt = !alt;
                length -= add;
                current += add;
            }

            polyLine.Points = points;

            #endregion

            // Left/Top alignment keeps the polyline at the grid's origin instead of centring it
            // within the grid's height.
            polyLine.HorizontalAlignment = HorizontalAlignment.Left;
            polyLine.VerticalAlignment = VerticalAlignment.Top;
        }
    }
}
