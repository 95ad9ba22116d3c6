// Stand-in for the host program's utility functions.
using System;
using System.Collections.Generic;
using System.Windows;

namespace Ixtelin.Synapse3.Common
{
    public static class UtilityFunctions
    {
        public static event Action LanguageChange;

        /// <summary>
        /// Menu name to plugin number.
        /// </summary>
        public static Dictionary<string, int> pluginListDictionary = new Dictionary<string, int>
        {
            { "HUE", 21 }
        };

        /// <summary>
        /// Searches the element tree under parent for a FrameworkElement of that name.
        /// </summary>
        public static T FindElementByName<T>(DependencyObject parent, string name) where T : FrameworkElement
        {
            if (parent == null) return null;
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                if (child is T element && element.Name == name) return element;
                T found = FindElementByName<T>(child as DependencyObject, name);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// Adds the model to the navigation history as its one current entry.
        /// </summary>
        public static void TraceAndUpdateUserNavigationHistory(UserNavigationModel model, int isBackForward)
        {
            List<UserNavigationModel> history = UserNavigationHistory.GetInstance().UserNavigation;
            history.ForEach(entry => entry.IsCurrent = false);
            model.IsCurrent = true;
            history.Add(model);
        }
    }
}
