using System.Windows;
using Xunit;

namespace WelteTra.Tests
{
    /// <summary>
    /// Rules the user-facing jobs rely on, reached through the program's own calls.
    /// </summary>
    public class JobsTests
    {
        /// <summary>
        /// J3: the start screen's ratio picker (ItemsSource AspectRatioList, SelectedItem
        /// SelectedAspectRatio) shows the default ratio only if it is an item of the list.
        /// </summary>
        [Fact]
        public void DefaultAspectRatioIsAnItemOfTheOfferedList()
        {
            var list = ApiClient.GetAspectRatioModelList();
            Assert.Contains(ApiClient.GetAspectRatioModel(Size.Empty), list);
            Assert.Contains(ApiClient.GetAspectRatioModel(new Size(720, 1280)), list);
        }
    }
}
