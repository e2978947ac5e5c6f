/*
 * Draws a small translucent green circle with a navy outline centred on each of the four corners
 * of the adorned element. The corners come from the element's current RenderSize.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    public class SimpleCircleAdorner : Adorner
    {
        public SimpleCircleAdorner(UIElement adornedElement)
            : base(adornedElement)
        {

        }

        // 重写 OnRender 方法
        protected override void OnRender(DrawingContext drawingContext)
        {
            // 要装饰的元素的尺寸
            Rect eleRect = new Rect(this.AdornedElement.RenderSize);

            // 使用 SolidColorBrush，设置不透明度为 0.2。
            SolidColorBrush renderBrush = new SolidColorBrush(Colors.Green);
            // The opacity is set on the fill brush alone, so only the circle interiors are
            // see-through and the navy outline stays fully opaque.
            renderBrush.Opacity = 0.2;

            Pen renderPen = new Pen(new SolidColorBrush(Colors.Navy), 1.5);
            // DrawEllipse takes this value as both radii, so each circle is 10 units across. For a
            // 100 by 40 element the centres are (0,0), (100,0), (0,40) and (100,40).
            double ptDiameter = 5;

            // 在四个顶点绘制椭圆
            drawingContext.DrawEllipse(renderBrush, renderPen, eleRect.TopLeft, ptDiameter, ptDiameter);
            drawingContext.DrawEllipse(renderBrush, renderPen, eleRect.TopRight, ptDiameter, ptDiameter);
            drawingContext.DrawEllipse(renderBrush, renderPen, eleRect.BottomLeft, ptDiameter, ptDiameter);
            drawingContext.DrawEllipse(renderBrush, renderPen, eleRect.BottomRight, ptDiameter, ptDiameter);

            base.OnRender(drawingContext);
        }
    }
}
