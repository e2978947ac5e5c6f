/*
 * Turns pointer, touch and manipulation input into a new size and position for a control that sits
 * directly on a Canvas. Every move and resize writes Canvas.Left, Canvas.Top, Width and Height. A
 * corner grip press records the pointer position, the current size and the opposite corner, which
 * stays fixed. Later moves rebuild the size from that press through CoerceSize and one of the four
 * Handle…Resize methods. The drag thumb and single-finger manipulation move the control through
 * DragToPosition, and a pinch scales it around its centre. When LimitBound is set, its four cached
 * corner points clamp every one of these paths.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    /// <summary>
    /// Names the template parts the control looks up in OnApplyTemplate: four ResizeGrip corners, a
    /// content element and a Thumb used as the drag handle.
    /// </summary>
    [TemplatePart(Name = NW_PART_GripName, Type = typeof(ResizeGrip))]
    [TemplatePart(Name = NE_PART_GripName, Type = typeof(ResizeGrip))]
    [TemplatePart(Name = SW_PART_GripName, Type = typeof(ResizeGrip))]
    [TemplatePart(Name = SE_PART_GripName , Type = typeof(ResizeGrip))]
    [TemplatePart(Name = PART_ContentName , Type = typeof(FrameworkElement))]
    [TemplatePart(Name = PART_DragName , Type = typeof(Thumb))]
    public class ResizeContent : ContentControl
    {
        #region Fields

        /// <summary>
        /// DetectDirection compares a grip's Name against these same strings, so the template names
        /// must match them exactly.
        /// </summary>
        private const string NW_PART_GripName = "NW_PART_Grip";
        private const string NE_PART_GripName = "NE_PART_Grip";
        private const string SW_PART_GripName = "SW_PART_Grip";
        private const string SE_PART_GripName = "SE_PART_Grip";
        private const string PART_ContentName = "PART_Content";
        private const string PART_DragName = "PART_Drag";
        private ResizeGrip _nwGrip;
        private ResizeGrip _neGrip;
        private ResizeGrip _swGrip;
        private ResizeGrip _seGrip;
        /// <summary>
        /// Taken from Parent in OnApplyTemplate; all pointer positions, corner points and
        /// Canvas.Left/Top values share this canvas's coordinate space.
        /// </summary>
        private Canvas _parentCanvas;
        private Thumb _moveThumb;
        /// <summary>
        /// Pointer position at the grip press in canvas coordinates; the point (0,0) marks that no
        /// grip resize is in progress, and the up handlers reset it to that.
        /// </summary>
        private Point _originPoint;
        /// <summary>
        /// ActualWidth and ActualHeight at the press; each move adds the total pointer travel to
        /// these, so a resize never builds up rounding from one move to the next.
        /// </summary>
        private double _originWidth;
        private double _originHeight;
        /// <summary>
        /// Set by DetectDirection from the grip that was pressed, not from the ResizeDirection
        /// property.
        /// </summary>
        private ResizeDirection _currentSizeDirection;
        /// <summary>
        /// Corners of LimitBound in canvas coordinates, cached by OnLimitBoundChanged; the ne and
        /// nw points share Y, and the se and sw points share X.
        /// </summary>
        private Point _nwLimitPoint;
        private Point _neLimitPoint;
        private Point _swLimitPoint;
        private Point _seLimitPoint;
        /// <summary>
        /// Corner opposite the pressed grip, fixed for the whole resize; each Handle…Resize method
        /// places the control so that this corner does not move.
        /// </summary>
        private Point _diagonalPoint;
        /// <summary>
        /// Last touch position handled, so TouchMove can drop repeated events that report the same
        /// point.
        /// </summary>
        private Point _lastMovePoint;

        #endregion
        #region Dependency Properties


        /// <summary>
        /// Chooses which corner grip is shown; the default SouthEast matches the default values of
        /// the four visibility properties, because the change callback does not run for a default
        /// value.
        /// </summary>
        public static readonly DependencyProperty ResizeDirectionProperty =
            DependencyProperty.Register("ResizeDirection", typeof(ResizeDirection), typeof(ResizeContent), new PropertyMetadata(ResizeDirection.SouthEast, OnResizeDirectionChanged));

        public ResizeDirection ResizeDirection
        {
            get { return (ResizeDirection)GetValue(ResizeDirectionProperty); }
            set { SetValue(ResizeDirectionProperty, value); }
        }

        /// <summary>
        /// Maps the new direction onto the four grip visibility properties; All shows every grip
        /// and each single direction shows only its own corner.
        /// </summary>
        private static void OnResizeDirectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ResizeDirection newDirection = (ResizeDirection)e.NewValue;
            ResizeContent content = (ResizeContent)d as ResizeContent;

            switch (newDirection)
            {

                case ResizeDirection.All:
                    content.SetGripVisibility(Visibility.Visible, Visibility.Visible, Visibility.Visible, Visibility.Visible);
                    break;
                case ResizeDirection.NorthEast:
                    content.SetGripVisibility(Visibility.Collapsed, Visibility.Collapsed, Visibility.Visible, Visibility.Collapsed);
                    break;
                case ResizeDirection.NorthWest:
                    content.SetGripVisibility(Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed, Visibility.Visible);
                    break;
                case ResizeDirection.SouthEast:
                    content.SetGripVisibility(Visibility.Visible, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed);
                    break;
                case ResizeDirection.SouthWest:
                    content.SetGripVisibility(Visibility.Collapsed, Visibility.Visible, Visibility.Collapsed, Visibility.Collapsed);
                    break;
            }
        }

        /// <summary>
        /// Parameter order is SE, SW, NE, NW, so the call sites pass the visible value in the slot
        /// of the matching corner.
        /// </summary>
        private void SetGripVisibility(Visibility southEastGripVisibility, Visibility southWestGripVisibility, Visibility northEastGripVisibility, Visibility northWestGripVisibility)
        {
            SetValue(SouthEastGripVisibilityProperty, southEastGripVisibility);
            SetValue(SouthWestGripVisibilityProperty, southWestGripVisibility);
            SetValue(NorthEastGripVisibilityProperty, northEastGripVisibility);
            SetValue(NorthWestGripVisibilityProperty, northWestGripVisibility);

        }


        /// <summary>
        /// Area the control must stay inside, in canvas coordinates; Rect.Empty, the default, turns
        /// off every bound check and lets CoerceSize use MaxWidth and MaxHeight.
        /// </summary>
        public static readonly DependencyProperty LimitBoundProperty =
            DependencyProperty.Register("LimitBound", typeof(Rect), typeof(ResizeContent), new PropertyMetadata(Rect.Empty, OnLimitBoundChanged));

        public Rect LimitBound
        {
            get { return (Rect)GetValue(LimitBoundProperty); }
            set { SetValue(LimitBoundProperty, value); }
        }

        /// <summary>
        /// Stores the four corners once per change so the drag and resize handlers can read them
        /// directly; for example a bound of (10,20,300,200) gives nw (10,20), ne (310,20), sw
        /// (10,220) and se (310,220).
        /// </summary>
        private static void OnLimitBoundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ResizeContent content = (ResizeContent)d as ResizeContent;
            Rect newBound = (Rect)e.NewValue;
            content._neLimitPoint = new Point(newBound.X + newBound.Width, newBound.Y);
            content._nwLimitPoint = new Point(newBound.X, newBound.Y);
            content._seLimitPoint = new Point(newBound.X + newBound.Width, newBound.Y + newBound.Height);
            content._swLimitPoint = new Point(newBound.X, newBound.Y + newBound.Height);
        }


        /// <summary>
        /// The four grip visibilities have private setters, so only the ResizeDirection callback
        /// changes them.
        /// </summary>
        public static readonly DependencyProperty SouthEastGripVisibilityProperty = DependencyProperty.Register("SouthEastGripVisibility", typeof(Visibility), typeof(ResizeContent), new PropertyMetadata(Visibility.Visible));

        public Visibility SouthEastGripVisibility
        {
            get { return (Visibility)GetValue(SouthEastGripVisibilityProperty); }
            private set { SetValue(SouthEastGripVisibilityProperty, value); }
        }

        public static readonly DependencyProperty SouthWestGripVisibilityProperty = DependencyProperty.Register("SouthWestGripVisibility", typeof(Visibility), typeof(ResizeContent), new PropertyMetadata(Visibility.Collapsed));

        public Visibility SouthWestGripVisibility
        {
            get { return (Visibility)GetValue(SouthWestGripVisibilityProperty); }
            private set { SetValue(SouthWestGripVisibilityProperty, value); }
        }

        public static readonly DependencyProperty NorthEastGripVisibilityProperty = DependencyProperty.Register("NorthEastGripVisibility", typeof(Visibility), typeof(ResizeContent), new PropertyMetadata(Visibility.Collapsed));

        public Visibility NorthEastGripVisibility
        {
            get { return (Visibility)GetValue(NorthEastGripVisibilityProperty); }
            private set { SetValue(NorthEastGripVisibilityProperty, value); }
        }

        public static readonly DependencyProperty NorthWestGripVisibilityProperty = DependencyProperty.Register("NorthWestGripVisibility", typeof(Visibility), typeof(ResizeContent), new PropertyMetadata(Visibility.Collapsed));

        public Visibility NorthWestGripVisibility
        {
            get { return (Visibility)GetValue(NorthWestGripVisibilityProperty); }
            private set { SetValue(NorthWestGripVisibilityProperty, value); }
        }


        /// <summary>
        /// Zero means width and height change freely; any other value locks height to width divided
        /// by this value, so 2 gives a 200×100 box.
        /// </summary>
        public static readonly DependencyProperty AspectRatioProperty =
            DependencyProperty.Register("AspectRatio", typeof(double), typeof(ResizeContent), new PropertyMetadata(0.0));

        public double AspectRatio
        {
            get { return (double)GetValue(AspectRatioProperty); }
            set { SetValue(AspectRatioProperty, value); }
        }

        #endregion

        /// <summary>
        /// Registers the default style and stretches the content so that it fills whatever Width
        /// and Height the resize code sets.
        /// </summary>
        static ResizeContent()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ResizeContent), new FrameworkPropertyMetadata(typeof(ResizeContent)));
            HorizontalContentAlignmentProperty.OverrideMetadata(typeof(ResizeContent), new FrameworkPropertyMetadata(HorizontalAlignment.Stretch));
            VerticalContentAlignmentProperty.OverrideMetadata(typeof(ResizeContent), new FrameworkPropertyMetadata(VerticalAlignment.Stretch));
        }

        /// <summary>
        /// Lets touch input raise manipulation events on this element, which bubble up to the
        /// handlers that OnApplyTemplate attaches to the parent canvas.
        /// </summary>
        public ResizeContent()
        {
            IsManipulationEnabled = true;
            Loaded += ResizeContent_Loaded;
            Unloaded += ResizeContent_Unloaded;
            
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            
            // All positioning goes through Canvas.SetLeft and SetTop, so any other parent makes
            // the control throw when its template is applied.
            if (Parent == null || !(Parent is Canvas))
            {
                throw new Exception("This control's parent must be a canvas control.");
            }

            #region apply parent canvase manipulation
            DetachCanvasHandlers();
            _parentCanvas = Parent as Canvas;
            // The handlers are attached to the canvas rather than to the control; each one acts
            // only on manipulations raised by its own control.
            _parentCanvas.ManipulationStarting += ResizeContent_ManipulationStarting;
            _parentCanvas.ManipulationDelta += ResizeContent_ManipulationDelta;
            _parentCanvas.ManipulationCompleted += ResizeContent_ManipulationCompleted;
            // Starts from an identity transform.
            RenderTransform = new MatrixTransform();
            #endregion

            #region get rescizegrip part
            //get north east part
            _neGrip = GetTemplateChild(NE_PART_GripName) as ResizeGrip;
            // Each part is used as soon as it is looked up, so the template must supply all four
            // ResizeGrip parts and the Thumb under the names above.
            _neGrip.MouseLeftButtonDown += ResizeGrip_MouseLeftButtonDown;
            _neGrip.MouseLeftButtonUp += ResizeGrip_MouseLeftButtonUp;
            _neGrip.MouseMove += ResizeGrip_MouseMove;

            //get north west part
            _nwGrip = GetTemplateChild(NW_PART_GripName) as ResizeGrip;
            _nwGrip.MouseLeftButtonDown += ResizeGrip_MouseLeftButtonDown;
            _nwGrip.MouseLeftButtonUp += ResizeGrip_MouseLeftButtonUp;
            _nwGrip.MouseMove += ResizeGrip_MouseMove;

            //get south east part
            _seGrip = GetTemplateChild(SE_PART_GripName) as ResizeGrip;
            _seGrip.MouseLeftButtonDown += ResizeGrip_MouseLeftButtonDown;
            _seGrip.MouseLeftButtonUp += ResizeGrip_MouseLeftButtonUp;
            _seGrip.MouseMove += ResizeGrip_MouseMove;

            //get south west part
            _swGrip = GetTemplateChild(SW_PART_GripName) as ResizeGrip;
            _swGrip.MouseLeftButtonDown += ResizeGrip_MouseLeftButtonDown;
            _swGrip.MouseLeftButtonUp += ResizeGrip_MouseLeftButtonUp;
            _swGrip.MouseMove += ResizeGrip_MouseMove;

            // Touch gets its own handlers on the same grips; the mouse handlers return early while
            // a grip holds a touch capture, so one finger is never handled twice.
            _neGrip.TouchMove += ResizeGrip_TouchMove;
            _neGrip.TouchDown += ResizeGrip_TouchDown;
            _neGrip.TouchUp += ResizeGrip_TouchUp;

            _nwGrip.TouchMove += ResizeGrip_TouchMove;
            _nwGrip.TouchDown += ResizeGrip_TouchDown;
            _nwGrip.TouchUp += ResizeGrip_TouchUp;

            _seGrip.TouchMove += ResizeGrip_TouchMove;
            _seGrip.TouchDown += ResizeGrip_TouchDown;
            _seGrip.TouchUp += ResizeGrip_TouchUp;


            _swGrip.TouchMove += ResizeGrip_TouchMove;
            _swGrip.TouchDown += ResizeGrip_TouchDown;
            _swGrip.TouchUp += ResizeGrip_TouchUp;

            #endregion

            #region get move thumb part          
            _moveThumb = GetTemplateChild(PART_DragName) as Thumb;
            _moveThumb.DragDelta += _moveThumb_DragDelta;
            #endregion
        }

        private void AttachCanvasHandlers()
        {
            DetachCanvasHandlers();
            if (_parentCanvas == null)
                return;
            _parentCanvas.ManipulationStarting += ResizeContent_ManipulationStarting;
            _parentCanvas.ManipulationDelta += ResizeContent_ManipulationDelta;
            _parentCanvas.ManipulationCompleted += ResizeContent_ManipulationCompleted;
        }

        private void DetachCanvasHandlers()
        {
            if (_parentCanvas == null)
                return;
            _parentCanvas.ManipulationStarting -= ResizeContent_ManipulationStarting;
            _parentCanvas.ManipulationDelta -= ResizeContent_ManipulationDelta;
            _parentCanvas.ManipulationCompleted -= ResizeContent_ManipulationCompleted;
        }

        private void ResizeContent_Loaded(object sender, RoutedEventArgs e)
        {
            if (_parentCanvas == null || !(Parent is Canvas))
                return;
            DetachCanvasHandlers();
            _parentCanvas = (Canvas)Parent;
            AttachCanvasHandlers();
        }

        private void ResizeContent_Unloaded(object sender, RoutedEventArgs e)
        {
            DetachCanvasHandlers();
        }

        private void ResizeContent_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            
        }

        /// <summary>
        /// Pinch or drag coming from the canvas manipulation; the control's top-left corner is read
        /// in canvas coordinates so it can be rewritten as Canvas.Left and Top.
        /// </summary>
        private void ResizeContent_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            if (e.Source != this)
                return;
            Point leftTopPoint = this.TransformToAncestor(_parentCanvas).Transform(new Point(0, 0));
            // A delta with no scale on either axis counts as a plain move and goes through the
            // same clamped path as the drag thumb.
            if (e.DeltaManipulation.Scale.X == 1 && e.DeltaManipulation.Scale.Y == 1)
            {
                DragToPosition(leftTopPoint, e.DeltaManipulation.Translation.X, e.DeltaManipulation.Translation.Y); 
                return;
            }
            

            // Only the X scale drives width; the Y scale is used only when no aspect ratio is
            // locked.
            double desireWidth = e.DeltaManipulation.Scale.X * ActualWidth;
            double desireHeight = 0;

            // With a ratio of 1.5 and a desired width of 300, the height becomes 200 whatever the
            // Y scale was.
            if (AspectRatio == 0)
                desireHeight = e.DeltaManipulation.Scale.Y * ActualHeight;
            else
                desireHeight = desireWidth / AspectRatio;

            // Applies the Min/Max sizes or the LimitBound size before any placement.
            CoerceSize(ref desireWidth, ref desireHeight);

            // Nothing is applied when the coerced width equals the current Width, even if the
            // height would have changed.
            if (desireWidth != Width)
            {
                if (LimitBound.IsEmpty)
                {
                    Canvas.SetLeft(this, leftTopPoint.X - ((desireWidth - ActualWidth) / 2));
                    Canvas.SetTop(this, leftTopPoint.Y - ((desireHeight - ActualHeight) / 2));
                }
                else
                {
                    double left = 0;
                    double top = 0;
                    // Half the growth goes on each side so the box scales around its centre:
                    // ActualWidth 40 scaled to 60 gives addX 10, so the left edge moves 10 to the
                    // left.
                    double addX =(desireWidth - ActualWidth) / 2;
                    double addY = (desireHeight - ActualHeight) / 2 ;

                    // The right-edge clamp runs first and the left-edge clamp runs second, so the
                    // left limit wins when both apply. With a bound of x 0 to 500, left 450 and a
                    // growth from 40 to 60, the right edge would reach 500, so left becomes 440.
                    if (leftTopPoint.X - addX + desireWidth >= _seLimitPoint.X)
                        left = _seLimitPoint.X - desireWidth;
                    else
                        left = leftTopPoint.X - addX;

                    if (leftTopPoint.X  - addX <= _nwLimitPoint.X)
                        left = _nwLimitPoint.X;

                    if (leftTopPoint.Y - addY + desireHeight >= _seLimitPoint.Y)
                        top = _seLimitPoint.Y - desireHeight;
                    else
                        top = leftTopPoint.Y - addY;

                    if (leftTopPoint.Y - addY <= _nwLimitPoint.Y)
                        top = _nwLimitPoint.Y;
                    

                    Canvas.SetLeft(this, left);
                    Canvas.SetTop(this, top);
                }
                // The size is written after the position, and both are based on values read before
                // any change.
                Width = desireWidth;
                Height = desireHeight;

                
            }
        }

        /// <summary>
        /// Using the canvas as the container puts every delta in canvas coordinates; all modes are
        /// allowed, but the delta handler reads only Translation and Scale.
        /// </summary>
        private void ResizeContent_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            if (e.Source != this)
                return;
            e.ManipulationContainer = _parentCanvas;
            e.Mode = ManipulationModes.All;
        }

        /// <summary>
        /// Handled is set at once so the touch does not also start a manipulation or a thumb drag.
        /// </summary>
        private void ResizeGrip_TouchMove(object sender, System.Windows.Input.TouchEventArgs e)
        {
            e.Handled = true;
            ResizeGrip grip = sender as ResizeGrip;


            // Acts only while this grip holds the touch and a press has been recorded in
            // _originPoint.
            if (grip.AreAnyTouchesCaptured && _originPoint != new Point(0, 0))
            {

                // Get the current touch position
                Point currentPoint = e.GetTouchPoint(_parentCanvas).Position;
                // Drops events that repeat the last position, so the resize work runs only when
                // the finger has really moved.
                if (_lastMovePoint.X == currentPoint.X && _lastMovePoint.Y == currentPoint.Y)
                    return;
                    
                _lastMovePoint = currentPoint;
                // Change the size by the amount the touch has moved
                UpdateSize(grip, currentPoint);
            }
        }

        /// <summary>
        /// Capturing the touch keeps TouchMove arriving at this grip even when the finger leaves
        /// it, so fast drags go on resizing.
        /// </summary>
        private void ResizeGrip_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            ResizeGrip grip = sender as ResizeGrip;
            // Capture comes before the position and size snapshot, which DetectDirection then
            // completes with the direction and the fixed corner.
            grip.CaptureTouch(e.TouchDevice);

            this._originPoint = e.GetTouchPoint(_parentCanvas).Position;
            this._originHeight = this.ActualHeight;
            this._originWidth = this.ActualWidth;

            DetectDirection(grip);
            e.Handled = true;
        }

        /// <summary>
        /// Ends a touch resize: the capture is released and the origin is set back to the no-resize
        /// marker.
        /// </summary>
        private void ResizeGrip_TouchUp(object sender, System.Windows.Input.TouchEventArgs e)
        {
            ResizeGrip grip = sender as ResizeGrip;
            grip.ReleaseTouchCapture(e.TouchDevice);

            _originPoint = new Point(0, 0);
            e.Handled = true;
        }

        /// <summary>
        /// Handled is set before any check, so mouse moves over a grip never reach parent elements,
        /// even when no resize runs.
        /// </summary>
        private void ResizeGrip_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            e.Handled = true;
            ResizeGrip grip = sender as ResizeGrip;

            // While a finger holds the grip, mouse events that the system raises from that touch
            // are ignored.
            if (grip.AreAnyTouchesCaptured)
                return; //not fire mouse event on manubulation

            if (grip.IsMouseCaptured && _originPoint != new Point(0, 0))
            {
                // Get the current mouse position
                Point currentPoint = e.GetPosition(_parentCanvas);
                // Change the size by the amount the mouse has moved
                UpdateSize(grip, currentPoint);
            }
        }

        /// <summary>
        /// Starts a mouse resize the same way TouchDown starts a touch one.
        /// </summary>
        private void ResizeGrip_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
            // The event is already marked handled, so double clicks are swallowed as well as
            // ignored.
            if (e.ClickCount != 1) // Accept only single clicks
                return;

            ResizeGrip grip = sender as ResizeGrip;
            if (grip.AreAnyTouchesCaptured)
                return;
                
            // Mouse capture keeps MouseMove coming to this grip while the pointer is dragged
            // outside it.
            grip.CaptureMouse();

            this._originPoint = e.GetPosition(_parentCanvas);
            this._originWidth = this.ActualWidth;
            this._originHeight = this.ActualHeight;


            DetectDirection(grip);

        }

        /// <summary>
        /// Releases the mouse only if this grip holds it, then clears the origin marker so later
        /// moves do nothing.
        /// </summary>
        private void ResizeGrip_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ResizeGrip grip = sender as ResizeGrip;

            if (grip.AreAnyTouchesCaptured)
                return;

            if (grip.IsMouseCaptured)
                grip.ReleaseMouseCapture();

            _originPoint = new Point(0, 0);
            e.Handled = true;
        }

        #region move thumb event handler
        /// <summary>
        /// The thumb reports the change since the last DragDelta, and it is applied to the
        /// control's current top-left corner, so each call moves the control a little further.
        /// </summary>
        private void _moveThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Point leftTopPoint = this.TransformToAncestor(_parentCanvas).Transform(new Point(0, 0));
            double addX = e.HorizontalChange;
            double addY = e.VerticalChange; 

            DragToPosition(leftTopPoint, addX, addY);
        }

        /// <summary>
        /// Moves the top-left corner by the given offsets. With a LimitBound, the direction of
        /// travel decides which edge is checked: moving right clamps the right edge, and moving
        /// left or not at all clamps the left edge.
        /// </summary>
        private void DragToPosition(Point leftTopPoint, double translationX, double translationY)
        {
            if (LimitBound.IsEmpty)
            {
                Canvas.SetLeft(this, leftTopPoint.X + translationX);
                Canvas.SetTop(this, leftTopPoint.Y + translationY);
            }
            else
            {
                double left = 0;
                double top = 0;
                // With the bound from x 0 to 500, width 100, left 380 and a move of +50, the right
                // edge would reach 530, so left becomes 400.
                if (translationX > 0)
                {
                    if (leftTopPoint.X + translationX + ActualWidth >= _neLimitPoint.X)
                        left = _neLimitPoint.X - ActualWidth;
                    else
                        left = leftTopPoint.X + translationX;
                }
                else
                {
                    if (leftTopPoint.X + translationX <= _nwLimitPoint.X)
                        left = _nwLimitPoint.X;
                    else
                        left = leftTopPoint.X + translationX;
                }


                // The vertical axis follows the same rule, checking the bottom edge against
                // _seLimitPoint when moving down and the top edge against _nwLimitPoint otherwise.
                if (translationY > 0)
                {
                    if (leftTopPoint.Y + translationY + ActualHeight >= _seLimitPoint.Y)
                        top = _seLimitPoint.Y - ActualHeight;
                    else
                        top = leftTopPoint.Y + translationY;
                }
                else
                {
                    if (leftTopPoint.Y + translationY <= _nwLimitPoint.Y)
                        top = _nwLimitPoint.Y;
                    else
                        top = leftTopPoint.Y + translationY;
                }

                Canvas.SetLeft(this, left);
                Canvas.SetTop(this, top);
            }
        }
        #endregion

        #region Size Calculate
        /// <summary>
        /// Builds the desired size from the total pointer travel since the press, coerces it, and
        /// then lets the direction handler place the control so that _diagonalPoint stays put.
        /// </summary>
        private void UpdateSize(ResizeGrip grip, Point offsetPoint)
        {

            double changeWidth = 0;
            double changeHeight = 0;

            // Change height & width according to the direction
            switch (_currentSizeDirection)
            {
                case ResizeDirection.NorthEast:
                    // Moving right and up grows a north-east resize. For north-west, a press at
                    // (100,100) and a pointer at (90,80) give +10 width and +20 height.
                    changeWidth = offsetPoint.X - this._originPoint.X;
                    changeHeight = this._originPoint.Y - offsetPoint.Y;
                    break;
                case ResizeDirection.NorthWest:
                    changeWidth = this._originPoint.X - offsetPoint.X;
                    changeHeight = this._originPoint.Y - offsetPoint.Y;
                    break;
                case ResizeDirection.SouthEast:
                    changeWidth = offsetPoint.X - this._originPoint.X;
                    changeHeight = offsetPoint.Y - this._originPoint.Y;
                    break;
                case ResizeDirection.SouthWest:
                    changeWidth = this._originPoint.X - offsetPoint.X;
                    changeHeight = offsetPoint.Y - this._originPoint.Y;
                    break;
                default:
                    break;
            }

            // Starts from the size captured at the press, so the result depends only on where the
            // pointer is now.
            double desireWidth = this._originWidth + changeWidth;
            double desireHeight = this._originHeight + changeHeight;
            if (AspectRatio != 0)
                desireHeight = desireWidth / AspectRatio;

            CoerceSize(ref desireWidth, ref desireHeight);

            // Without a bound the size is applied here and the handlers only reposition; with a
            // bound the handlers clamp and set the size themselves.
            if (LimitBound.IsEmpty)
            {
                this.Width = desireWidth;
                this.Height = desireHeight;
            }

            //handle resize direction
            switch (_currentSizeDirection)
            {
                // Each handler keeps the opposite corner fixed, so resizing toward the west or
                // north must also move Canvas.Left or Top.
                case ResizeDirection.NorthEast:
                    HandleNorthEastResize(desireWidth, desireHeight);
                    break;
                case ResizeDirection.NorthWest:
                    HandleNorthWestResize(desireWidth, desireHeight);
                    break;
                case ResizeDirection.SouthEast:
                    HandleSouthEastResize(desireWidth, desireHeight);
                    break;
                case ResizeDirection.SouthWest:
                    HandleSouthWestResize(desireWidth, desireHeight);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The top-right corner stays fixed, so the left edge equals the fixed X minus the new
        /// width and the top never moves.
        /// </summary>
        private void HandleSouthWestResize(double desireWidth, double desireHeight)
        {
            Point originPoint = new Point(0, 0);

            if (!LimitBound.IsEmpty)
            {
                if (AspectRatio == 0)
                {
                    // Without a ratio, width and height are clamped on their own: the width
                    // against the left limit and the height against the bottom limit.
                    if (_diagonalPoint.X - desireWidth < _swLimitPoint.X)
                    {
                        originPoint.X = _swLimitPoint.X;
                        this.Width = Math.Max(0, _diagonalPoint.X - _swLimitPoint.X);
                    }
                    else
                    {
                        originPoint.X = _diagonalPoint.X - desireWidth;
                        this.Width = Math.Max(0, desireWidth);
                    }

                    if (_diagonalPoint.Y + desireHeight > _swLimitPoint.Y)
                    {
                        originPoint.Y = _diagonalPoint.Y;
                        this.Height = Math.Max(0, _swLimitPoint.Y - _diagonalPoint.Y);
                    }
                    else
                    {
                        originPoint.Y = _diagonalPoint.Y;
                        this.Height = Math.Max(0, desireHeight);
                    }

                }
                else
                {
                    double adjustWidth = 0;
                    double adjustHeight = 0;

                    if (_diagonalPoint.X - desireWidth < _swLimitPoint.X)
                    {
                        originPoint.X = _swLimitPoint.X;
                        adjustWidth = _diagonalPoint.X - _swLimitPoint.X;
                    }
                    else
                    {
                        adjustWidth = desireWidth;
                        originPoint.X = _diagonalPoint.X - desireWidth;
                    }

                    // Width is clamped first and height follows from the ratio. If the height then
                    // passes the bottom limit, the height is clamped and the width is derived
                    // again from it. Ratio 2, fixed corner (400,100), bottom limit 200, desired
                    // width 400: height 200 would reach 300, so height becomes 100, width 200 and
                    // left 200.
                    adjustHeight = adjustWidth / AspectRatio;

                    if (_diagonalPoint.Y + adjustHeight > _swLimitPoint.Y)
                    {
                        originPoint.Y = _diagonalPoint.Y;
                        adjustHeight = _swLimitPoint.Y - _diagonalPoint.Y;
                        adjustWidth = adjustHeight * AspectRatio;
                        originPoint.X = _diagonalPoint.X - adjustWidth;
                    }
                    else
                        originPoint.Y = _diagonalPoint.Y;

                    this.Width = Math.Max(0, adjustWidth);
                    this.Height = Math.Max(0, adjustHeight);

                }
            }
            else
            {
                // Width and Height were already set in UpdateSize; only the left edge has to
                // follow the new width.
                originPoint.X = _diagonalPoint.X - desireWidth;
                originPoint.Y = _diagonalPoint.Y;
            }

            Canvas.SetLeft(this, originPoint.X);
            Canvas.SetTop(this, originPoint.Y);
        }

        /// <summary>
        /// The top-left corner stays fixed, so the position never changes and only Width and Height
        /// are clamped against _seLimitPoint.
        /// </summary>
        private void HandleSouthEastResize(double desireWidth, double desireHeight)
        {
            Point originPoint = new Point(0, 0);
            originPoint.X = _diagonalPoint.X;
            originPoint.Y = _diagonalPoint.Y;

            // With a ratio of zero and no LimitBound, nothing is done here, because UpdateSize has
            // already set the size.
            if (AspectRatio == 0)//not lock at aspect ratio...  
            {
                if (!LimitBound.IsEmpty)
                {
                    if (_diagonalPoint.X + (desireWidth) > _seLimitPoint.X)
                        Width = Math.Max(0, _seLimitPoint.X - _diagonalPoint.X);
                    else
                        Width = Math.Max(0, desireWidth);

                    if (_diagonalPoint.Y + (desireHeight) > _seLimitPoint.Y)
                        Height = Math.Max(0, _seLimitPoint.Y - _diagonalPoint.Y);
                    else
                        Height = Math.Max(0, desireHeight);

                }
            }
            else if (!LimitBound.IsEmpty)
            {
                double adjustWidth = 0;
                double adjustHeight = 0;

                // The right edge is clamped first and the height is derived from the ratio. Fixed
                // corner (100,50), se limit (600,450), ratio 1.5, desired width 600: width 500 and
                // height about 333.3, which ends at 383.3, inside the limit.
                if (_diagonalPoint.X + (desireWidth) > _seLimitPoint.X)
                {
                    adjustWidth = _seLimitPoint.X - _diagonalPoint.X;
                }
                else
                {
                    adjustWidth = desireWidth;
                }

                adjustHeight = adjustWidth / AspectRatio;

                if (_diagonalPoint.Y + adjustHeight > _seLimitPoint.Y)
                {
                    adjustHeight = Math.Abs(_seLimitPoint.Y - _diagonalPoint.Y);
                    adjustWidth = Math.Abs(adjustHeight * AspectRatio);
                }

                Width = Math.Max(0, adjustWidth);
                Height = Math.Max(0, adjustHeight);

            }

            Canvas.SetLeft(this, originPoint.X);
            Canvas.SetTop(this, originPoint.Y);
        }

        /// <summary>
        /// The bottom-right corner stays fixed, so both Canvas.Left and Top equal the fixed corner
        /// minus the new size.
        /// </summary>
        private void HandleNorthWestResize(double desireWidth, double desireHeight)
        {
            Point originPoint = new Point(0, 0);

            if (!LimitBound.IsEmpty)
            {
                if (AspectRatio == 0) //if not lock aspect ratio...
                {
                    if (_diagonalPoint.X - desireWidth < _nwLimitPoint.X)
                    {
                        originPoint.X = _nwLimitPoint.X;
                        this.Width = Math.Max(0, _diagonalPoint.X - _nwLimitPoint.X);
                    }
                    else
                    {
                        originPoint.X = _diagonalPoint.X - desireWidth;
                        this.Width = Math.Max(0, desireWidth);
                    }

                    // _neLimitPoint.Y and _nwLimitPoint.Y both equal LimitBound.Y, so this checks
                    // the top edge of the bound.
                    if (_diagonalPoint.Y - desireHeight < _neLimitPoint.Y)
                    {
                        originPoint.Y = _nwLimitPoint.Y;
                        this.Height = Math.Max(0, _diagonalPoint.Y - _nwLimitPoint.Y);
                    }
                    else
                    {
                        originPoint.Y = _diagonalPoint.Y - desireHeight;
                        this.Height = Math.Max(0, desireHeight);
                    }

                }
                else //if lock aspect ratio
                {
                    double adjustWidth = 0;
                    double adjustHeight = 0;

                    if (_diagonalPoint.X - desireWidth < _nwLimitPoint.X)
                    {
                        originPoint.X = _nwLimitPoint.X;
                        adjustWidth = _diagonalPoint.X - _nwLimitPoint.X;
                    }
                    else
                    {
                        adjustWidth = desireWidth;
                        originPoint.X = _diagonalPoint.X - adjustWidth;
                    }

                    adjustHeight = adjustWidth / AspectRatio;

                    // If the height derived from the ratio would cross the top limit, the height
                    // is taken from the space above the fixed corner, and the width and left edge
                    // are derived again from it.
                    if (_diagonalPoint.Y - adjustHeight < _neLimitPoint.Y)
                    {
                        originPoint.Y = _nwLimitPoint.Y;
                        adjustHeight = _diagonalPoint.Y - _nwLimitPoint.Y;
                        adjustWidth = adjustHeight * AspectRatio;
                        originPoint.X = _diagonalPoint.X - adjustWidth;
                    }
                    else
                        originPoint.Y = _diagonalPoint.Y - adjustHeight;

                    this.Width = Math.Max(0, adjustWidth);
                    this.Height = Math.Max(0, adjustHeight);

                }
            }
            else
            {
                // Uses the Width and Height that UpdateSize has just assigned from the coerced
                // size.
                originPoint.X = _diagonalPoint.X - this.Width;
                originPoint.Y = _diagonalPoint.Y - this.Height;
            }

            Canvas.SetLeft(this, originPoint.X);
            Canvas.SetTop(this, originPoint.Y);
        }

        /// <summary>
        /// The bottom-left corner stays fixed: the left edge never moves and the top edge moves up
        /// as the height grows.
        /// </summary>
        private void HandleNorthEastResize(double desireWidth, double desireHeight)
        {
            Point originPoint = new Point(0, 0);

            if (!LimitBound.IsEmpty)
            {
                
                if (AspectRatio == 0) //if not lock aspect ratio...
                {
                    originPoint.X = _diagonalPoint.X;

                    if (_diagonalPoint.X + desireWidth > _neLimitPoint.X)
                        this.Width = Math.Max(0, _neLimitPoint.X - _diagonalPoint.X);
                    else
                        this.Width = Math.Max(0, desireWidth);


                    // Clamps the top edge to LimitBound.Y, so the height can be at most the
                    // distance from the fixed bottom to the bound's top.
                    if (_diagonalPoint.Y - desireHeight < _neLimitPoint.Y)
                    {
                        originPoint.Y = _neLimitPoint.Y;
                        this.Height = Math.Max(0, _diagonalPoint.Y - _neLimitPoint.Y);
                    }
                    else
                    {
                        originPoint.Y = _diagonalPoint.Y - desireHeight;
                        this.Height = Math.Max(0, desireHeight);
                    }
                }
                else //if lock aspect ratio
                {
                    double adjustWidth = 0;
                    double adjustHeight = 0;


                    originPoint.X = _diagonalPoint.X;

                    if (_diagonalPoint.X + desireWidth > _neLimitPoint.X)
                        adjustWidth = _neLimitPoint.X - _diagonalPoint.X;
                    else
                        adjustWidth = desireWidth;

                    adjustHeight = adjustWidth / AspectRatio;

                    // Same order as the other locked-ratio paths: clamp the width, derive the
                    // height, and if the top limit is crossed, clamp the height and derive the
                    // width again.
                    if (_diagonalPoint.Y - adjustHeight < _neLimitPoint.Y)
                    {
                        adjustHeight = _diagonalPoint.Y - _neLimitPoint.Y;
                        adjustWidth = adjustHeight * AspectRatio;
                        originPoint.Y = _neLimitPoint.Y;
                    }
                    else
                        originPoint.Y = _diagonalPoint.Y - adjustHeight;

                    this.Width = Math.Max(0, adjustWidth);
                    this.Height = Math.Max(0, adjustHeight);


                }

            }
            else
            {
                // Only the top edge depends on the new Height, which UpdateSize has already set.
                originPoint.X = _diagonalPoint.X;
                originPoint.Y = _diagonalPoint.Y - this.Height;
            }

            Canvas.SetLeft(this, originPoint.X);
            Canvas.SetTop(this, originPoint.Y);
        }

        /// <summary>
        /// Raises each size to MinWidth and MinHeight first, then caps it. With MinWidth 50, a
        /// desired width of 30 becomes 50.
        /// </summary>
        private void CoerceSize(ref double desireWidth, ref double desireHeight)
        {
            desireWidth = Math.Max(MinWidth, desireWidth);
            desireHeight = Math.Max(MinHeight, desireHeight);

            if (LimitBound.IsEmpty)
            {
                // The Max caps apply only when both MaxWidth and MaxHeight are finite and both
                // sizes are positive; otherwise the sizes pass through uncapped.
                if (!double.IsInfinity(MaxWidth) && !double.IsInfinity(MaxHeight)
               && desireWidth > 0 && desireHeight > 0)
                {
                    desireWidth = Math.Min(MaxWidth, desireWidth);
                    desireHeight = Math.Min(MaxHeight, desireHeight);
                }
            }
            else
            {
                // With a bound, MaxWidth and MaxHeight are ignored and the bound's own width and
                // height are the caps. Position is checked later by the direction handlers.
                desireWidth = Math.Min(LimitBound.Width, desireWidth);
                desireHeight = Math.Min(LimitBound.Height, desireHeight);
            }
        }

        /// <summary>
        /// Records which corner is being dragged and the fixed opposite corner, both taken from the
        /// control's placement at the moment of the press.
        /// </summary>
        private void DetectDirection(ResizeGrip grip)
        {
            Point leftTopPointRelativeToCanvas = this.TransformToAncestor(_parentCanvas)    
            .Transform(new Point(0, 0));

            // A grip whose Name matches no part constant leaves the direction and fixed corner
            // from the previous press unchanged.
            switch (grip.Name)
            {
                case NW_PART_GripName:
                    _currentSizeDirection = ResizeDirection.NorthWest;
                    _diagonalPoint = new Point(leftTopPointRelativeToCanvas.X + this.ActualWidth, leftTopPointRelativeToCanvas.Y + this.ActualHeight);
                    break;
                case NE_PART_GripName:
                    _currentSizeDirection = ResizeDirection.NorthEast;
                    _diagonalPoint = new Point(leftTopPointRelativeToCanvas.X, leftTopPointRelativeToCanvas.Y + this.ActualHeight);
                    break;
                case SW_PART_GripName:
                    _currentSizeDirection = ResizeDirection.SouthWest;
                    _diagonalPoint = new Point(leftTopPointRelativeToCanvas.X + this.ActualWidth, leftTopPointRelativeToCanvas.Y);
                    break;
                case SE_PART_GripName:
                    _currentSizeDirection = ResizeDirection.SouthEast;
                    _diagonalPoint = new Point(leftTopPointRelativeToCanvas.X, leftTopPointRelativeToCanvas.Y);
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
