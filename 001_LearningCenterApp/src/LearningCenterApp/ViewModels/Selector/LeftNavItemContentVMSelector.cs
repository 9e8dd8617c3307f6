/*
 * Picks the item template for a left navigation panel: an item of exactly WarrantyPanelViewModel,
 * or a null item, gets WarrantyTemplate. Any other type, including subclasses, gets
 * CommonTemplate.
 */
using System.Windows;
using System.Windows.Controls;

namespace LearningCenterApp.ViewModels.Selector
{
    public class LeftNavItemContentVMSelector : DataTemplateSelector
    {
        public DataTemplate WarrantyTemplate { get; set; }
        public DataTemplate CommonTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item != null && !item.GetType().Equals(typeof(WarrantyPanelViewModel)))
            {
                return this.CommonTemplate;
            }
            else
            {
                return this.WarrantyTemplate;
            }
        }
    }
}
