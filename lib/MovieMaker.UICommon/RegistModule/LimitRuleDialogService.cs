using MovieMaker.RegistModule.ITF;
using MovieMaker.UICommon.ITF;

namespace MovieMaker.RegistModule.Impl
{
    /// <summary>
    /// The registration and free-version limit prompts, shown through the modal-box service.
    /// The constructor does no UI work, so it can run on a worker thread.
    /// </summary>
    public class LimitRuleDialogService : ILimitRuleDialogService
    {
        private readonly IShowModalBox _ShowModalBox;

        public LimitRuleDialogService(IShowModalBox showModalBox)
        {
            _ShowModalBox = showModalBox;
        }
    }
}
