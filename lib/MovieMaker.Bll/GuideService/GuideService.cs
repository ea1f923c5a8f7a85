using System.Windows;
using MovieMaker.Bll.Services;
using MovieMaker.Config;
using MovieMaker.GuideService.Interfaces;

namespace MovieMaker.GuideService.Interfaces
{
    /// <summary>
    /// The first-run guide: shows the guide overlay the shell hosts until the user has seen it.
    /// The host is the shell's guide control (any element).
    /// </summary>
    public interface IGuideService
    {
        void SetGuideContent(DependencyObject host, IUserConfig config);
    }
}

namespace MovieMaker.GuideService
{
    internal class GuideService : IGuideService
    {
        /// <summary>
        /// The guide is shown on the first run only: a config that has recorded it hides it.
        /// </summary>
        public void SetGuideContent(DependencyObject host, IUserConfig config)
        {
            var userConfig = config as UserConfig;
            bool show = userConfig != null && !userConfig.GuideShown;
            if (host != null)
            {
                host.SetValue(UIElement.VisibilityProperty, show ? Visibility.Visible : Visibility.Collapsed);
            }
            if (show)
            {
                userConfig.GuideShown = true;
            }
        }
    }
}
