/*
 * Chooses a data template by looking up the item's runtime type in an ordered list of
 * type-template entries, which XAML fills as the selector's content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Ixtelin.Evnelia.Toolkit.Windows
{
    [ContentProperty("Selectors")]
    public class ListDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplateSelectorCollection Selectors
        {
            get
            {
                return this._selectors;
            }
            set
            {
                this._selectors = value;
            }
        }

        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            // A null list, item or container yields no template.
            if (this.Selectors == null || item == null || container == null)
            {
                return null;
            }

            Type itemType = item.GetType();

            // Matching is exact and first-wins: a derived type does not match an entry for its
            // base type, and with duplicate types the earliest entry is used.
            var selector = Selectors.FirstOrDefault(p => p.DataType.Equals(itemType));

            if(selector == null)
            {
                return null;
            }
            return selector.Template;
        }

        private DataTemplateSelectorCollection _selectors = new DataTemplateSelectorCollection();
    }

    public class DataTemplateSelectorCollection : List<DataTemplateSelectorItem>
    {

    }
}
