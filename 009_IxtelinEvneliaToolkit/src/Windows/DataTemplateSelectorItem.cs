/*
 * Pairs a data type with a template as one entry for the list-based selector, held in dependency
 * properties so both can be set and bound from XAML.
 */
using System;
using System.Windows;

namespace Ixtelin.Evnelia.Toolkit.Windows
{
    /// <summary>
    /// Lets XAML write the template as element content without naming the Template property.
    /// </summary>
    [System.Windows.Markup.ContentProperty("Template")]
    public class DataTemplateSelectorItem : DependencyObject
    {
        public const string DataTypePropertyName = "DataType";

        public const string TemplatePropertyName = "Template";


        public Type DataType
        {
            get { return (Type)GetValue(DataTypeProperty); }
            set { SetValue(DataTypeProperty, value); }
        }
        /// <summary>
        /// Defaults to null; the selector compares it to the exact runtime type of each item.
        /// </summary>
        public static readonly DependencyProperty DataTypeProperty =
            DependencyProperty.Register(DataTypePropertyName, typeof(Type), typeof(DataTemplateSelectorItem), new PropertyMetadata(null));



        public System.Windows.DataTemplate Template
        {
            get { return (DataTemplate)GetValue(TemplateProperty); }
            set { SetValue(TemplateProperty, value); }
        }
        public static readonly DependencyProperty TemplateProperty =
            DependencyProperty.Register(TemplatePropertyName, typeof(DataTemplate), typeof(DataTemplateSelectorItem), new PropertyMetadata(null));

    }
}
