#region Using Directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

#endregion

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    public class UniformGridWithOrientation : UniformGrid
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets a value which determines as to whether a UniformGrid should arrange its children horizontally or vertically
        /// </summary>
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(UniformGridWithOrientation), new FrameworkPropertyMetadata(Orientation.Vertical, FrameworkPropertyMetadataOptions.AffectsMeasure));
        #endregion

        #region Layout Overrides
        /// <summary>
        /// Implements any custom measuring behavior for the UniformGrid
        /// </summary>
        /// <param name="constraint">A size</param>
        /// <returns>A Size that represents the size that is required to arrange child content</returns>
        protected override Size MeasureOverride(Size constraint)
        {
            if (Orientation == Orientation.Horizontal)
            {
                return base.MeasureOverride(constraint);
            }

            UpdateComputedValues();

            // Determine the width and height to accomodate for the children
            Size childConstraint = new Size(
                constraint.Width / _columns,
                constraint.Height / _rows);
            double maxWidth = 0;
            double maxHeight = 0;

            // Measure each of the Children
            var internalChildrenCount = InternalChildren.Count;
            for (int i = 0; i < internalChildrenCount; i++)
            {
                UIElement child = InternalChildren[i];
                child.Measure(childConstraint);
                Size childSize = child.DesiredSize;
                if (maxWidth < childSize.Width)
                    maxWidth = childSize.Width;

                if (maxHeight < childSize.Height)
                    maxHeight = childSize.Height;
            }

            // Return the size that is required to show all the children at their desired sizes.
            return new Size(maxWidth * _columns, maxHeight * _rows);
        }

        /// <summary>
        /// Arrange the children of the UniformGrid
        /// </summary>
        /// <param name="arrangeSize">The size that this Panel should use to arrange its children</param>
        /// <returns>A Size that represents the space that was required by children.               
        /// This may be different from arrangeSize
        /// </returns>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            if (Orientation == Orientation.Horizontal)
            {
                return base.ArrangeOverride(arrangeSize);
            }

            Rect finalRect = new Rect(0, 0,
                    arrangeSize.Width / _columns,
                    arrangeSize.Height / _rows);

            // the height of each row
            var diff = finalRect.Height;
            var max = arrangeSize.Height-1;
            finalRect.X += finalRect.Width * FirstColumn;

            // Arrange each of the children
            foreach (UIElement child in this.InternalChildren)
            {
                child.Arrange(finalRect);
                
                if (child.Visibility != Visibility.Collapsed)
                {
                    finalRect.Y += diff;
                    if (finalRect.Y >= max)
                    {
                        finalRect.X += finalRect.Width;
                        finalRect.Y = 0;
                    }
                }
            }

            // Return the space that was required
            return arrangeSize;
        }
        #endregion

        #region Private Methods
        private void UpdateComputedValues()
        {
            _columns = Columns;
            _rows = Rows;

            if (FirstColumn >= _columns)
            {
                FirstColumn = 0;
            }

            if (FirstColumn > 0)
            {
                throw new NotImplementedException("There is no support for seting the FirstColumn (nor the FirstRow).");
            }

            if ((_rows == 0) || (_columns == 0))
            {
                // determine the number of non-collapsed children
                int nonCollapsedChildren = 0;
                var internalChildrenCount = InternalChildren.Count;
                for (int i = 0; i < internalChildrenCount; i++)
                {
                    if (InternalChildren[i].Visibility != Visibility.Collapsed)
                    {
                        nonCollapsedChildren++;
                    }
                }

                if (nonCollapsedChildren == 0)
                {
                    nonCollapsedChildren = 1;
                }

                if (_rows == 0)
                {
                    if (_columns > 0)
                    {
                        // determine the number of rows
                        _rows = (nonCollapsedChildren + FirstColumn + _columns - 1) / _columns;
                    }
                    else
                    {
                        // determine the number of rows and columns
                        _rows = (int)Math.Sqrt(nonCollapsedChildren);
                        if ((_rows * _rows) < nonCollapsedChildren)
                        {
                            _rows++;
                        }

                        _columns = _rows;
                    }
                }
                else if (_columns == 0)
                {
                    // determine the number of columns
                    _columns = (nonCollapsedChildren + _rows - 1) / _rows;
                }
            }
        }
        #endregion

        #region Private Variables
        int _columns;
        int _rows;
        #endregion
    }
}
