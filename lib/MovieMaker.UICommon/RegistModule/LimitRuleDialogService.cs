using MovieMaker.Models.Model.EnumType;
using MovieMaker.RegistModule.ITF;
using MovieMaker.UICommon.ITF;
using MVVMLight.Messaging;

namespace MovieMaker.RegistModule.Impl
{
    /// <summary>
    /// The registration and free-version limit prompts, shown through the modal-box service:
    /// Help > Enter licence key (LicenseKeyWindow) opens the licence-key window. The constructor
    /// does no UI work, so it can run on a worker thread.
    /// </summary>
    public class LimitRuleDialogService : ILimitRuleDialogService
    {
        private readonly IShowModalBox _ShowModalBox;

        public LimitRuleDialogService(IShowModalBox showModalBox)
        {
            _ShowModalBox = showModalBox;
            Messenger.Default.Register<object>(this, MessageTokenType.LicenseKeyWindow, ShowLicenseKeyWindow);
        }

        private void ShowLicenseKeyWindow(object param)
        {
            _ShowModalBox.ShowModalBoxAsync(new LicenseKeyWindow());
        }
    }
}
