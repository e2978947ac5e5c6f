/*
 * Trigger action that gives every column of the attached Grid the same minimum width, equal to the
 * widest child's desired width plus that child's left and right margins.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Ixtelin.Evnelia.Toolkit.Actions
{
    public class AverageGridColumnAction : TriggerAction<Grid>
    {
        protected override void Invoke(object parameter)
        {
            double maxWidth = 0;
            foreach (FrameworkElement child in this.AssociatedObject.Children)
            {
                // Measuring with unbounded space gives each child's natural width; e.g. desired
                // width 80 with margins 5 and 5 counts as 90.
                child.Measure(new Size(double.MaxValue, double.MaxValue));
                double width = child.DesiredSize.Width + child.Margin.Left + child.Margin.Right;
                if (width > maxWidth)
                {
                    maxWidth = width;
                }
            }

            foreach (ColumnDefinition column in this.AssociatedObject.ColumnDefinitions)
            {
                // Only MinWidth is set, so a column can still grow wider than the widest child.
                column.MinWidth = maxWidth;
            }
        }
    }
}
