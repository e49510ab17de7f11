/*
 * A chart rectangle annotation that can draw a line from a given point to its X1/Y1 corner, and
 * keeps that line's end on the corner while the rectangle is dragged.
 */
using Syncfusion.UI.Xaml.Charts;
using System;

namespace ExcelAddIn1
{
    public class LineRectangleAnnotation : RectangleAnnotation, IEquatable<LineRectangleAnnotation>
    {
        LineAnnotation lineAnnotation;
        double centerX;
        double centerY;

        public LineRectangleAnnotation()
        {
        }

        protected override void OnDragDelta(AnnotationDragDeltaEventArgs args)
        {
            base.OnDragDelta(args);

            if (lineAnnotation != null)
            {
                lineAnnotation.X2 = (double)X1;
                
                lineAnnotation.Y2 = (double)Y1;
            }
        }

        /// <summary>
        /// Each call makes and adds a new line, and only the newest one follows later drags. X1 and
        /// Y1 must already hold double values.
        /// </summary>
        public void AddLine(SfChart sfChart, double startX, double startY)
        {
            lineAnnotation = new LineAnnotation();
          
            centerX = ((double)X2 - (double)X1) / 2;
            centerY = ((double)Y2 - (double)Y1) / 2;

            lineAnnotation.X1 = startX;
            lineAnnotation.Y1 = startY;

            lineAnnotation.X2 = (double)X1;
           
            lineAnnotation.Y2 = (double)Y1;

            sfChart.Annotations.Add(lineAnnotation);
                
        }

        public bool Equals(LineRectangleAnnotation other)
        {
            return Text.Equals(other.Text);
        }
    }


}
