/*
 * Keeps one process-wide map from region names to ContentControls and swaps their content by name.
 * XAML sets the RegionNameProperty attached property on a hosting control; OnNameChanged then
 * stores that control under the new name and ignores elements that are not ContentControls. The
 * map is static, so every RegionManager instance sees the same regions. A region's XAML must have
 * been loaded before AddViewToRegion or GetViewFromRegion can find it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MovieMaker.Infrastructure.Interfaces;

namespace WelteTra.Services
{
    /// <summary>
    /// Region manager to handle shell regions
    /// </summary>
    public class RegionManager : DependencyObject, IRegionManager
    {
        #region Fields

        /// <summary>
        /// A later control registered under the same name replaces the earlier one. When a control
        /// is renamed, its old key is not removed.
        /// </summary>
        private static readonly Dictionary<string, ContentControl> m_regions = new Dictionary<string, ContentControl>();

        #endregion

        #region DependencyObject

        /// <summary>
        /// The registered name is "RegionNameProperty". Its default is string.Empty, so assigning
        /// an empty name is no change and registers nothing.
        /// </summary>
        public static readonly DependencyProperty RegionNameProperty =
         DependencyProperty.RegisterAttached("RegionNameProperty", typeof(string), typeof(RegionManager), new PropertyMetadata(string.Empty, OnNameChanged));
        public static string GetRegionNameProperty(DependencyObject obj)
        {
            return (string)obj.GetValue(RegionNameProperty);
        }

        public static void SetRegionNameProperty(DependencyObject obj, string value)
        {
            obj.SetValue(RegionNameProperty, value);
        }

        private static void OnNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var region = d as ContentControl;

            if (region == null)
                return;

            // The indexer overwrites instead of throwing on a duplicate name.
            m_regions[e.NewValue.ToString()] = region;
            System.Console.WriteLine(">> {0}", e.NewValue.ToString());
        }

        #endregion

        #region IRegionManager Members

        /// <summary>
        /// Remove view from region
        /// </summary>
        /// <param name="regionName"></param>
        public bool RemoveViewFromRegion(string regionName)
        {
            if (!m_regions.ContainsKey(regionName))
                return false;

            // Only the content is cleared; the control stays registered, so the region can be
            // filled again.
            m_regions[regionName].Content = null;
            return true;
        }

        public bool AddViewToRegion(string regionName, object view)
        {
            ContentControl region;
            // An unknown region leaves everything unchanged and reports false.
            if (!m_regions.TryGetValue(regionName, out region))
                return false;

            {
                region.Content = view;
            }
            return true;
        }

        public object GetViewFromRegion(string regionName)
        {
            ContentControl region;
            // Null means either an unknown region or a registered region whose content is empty.
            if (!m_regions.TryGetValue(regionName, out region))
                return null;

            {
                return region.Content;
            }
        }

        #endregion

    }
}
