using MVVMLight.Messaging;
using WelteTra.Modules.PlayerMainModel;
using Xunit;

namespace WelteTra.Tests
{
    public class PlayersTests
    {
        /// <summary>
        /// Full screen: without a text edit open, the button's save hands on to the view's
        /// FullScreen_Token at once; with one open, only the editor is asked to close.
        /// </summary>
        [Fact]
        public void FullScreenButtonAsksForFullScreenOnceNoTextIsEdited()
        {
            var vm = new PlayerMainVM();
            var receiver = new object();
            int asked = 0;
            Messenger.Default.Register<bool>(receiver, TimeLineTokenType.FullScreen_Token, t => asked += t ? 1 : 100);
            try
            {
                vm.IsFullScreen = true;
                vm.SaveEditFont();
                Assert.Equal(1, asked);

                vm.IsEditFont = true;
                vm.SaveEditFont();
                Assert.Equal(1, asked);
            }
            finally
            {
                Messenger.Default.Unregister(receiver);
                Messenger.Default.Unregister(vm);
            }
        }
    }
}
