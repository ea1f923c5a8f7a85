using System.Windows.Input;

namespace WelteTra
{
    /// <summary>
    /// 应用程序命令
    /// </summary>
    public static class AppCommands
    {
        /// <summary>
        ///  退出命令
        /// </summary>
        public static ICommand ExitCommand { get; set; }

        /// <summary>
        ///  手册命令
        /// </summary>
        public static ICommand ManualCommand { get; set; }

        /// <summary>
        ///  检查更新命令
        /// </summary>
        public static ICommand CheckForUpdateCommand { get; set; }

        /// <summary>
        ///  关于命令
        /// </summary>
        public static ICommand AboutCommand { get; set; }

        /// <summary>
        ///  反馈命令
        /// </summary>
        public static ICommand FeedbackCommand { get; set; }

        /// <summary>
        /// 更改皮肤命令
        /// </summary>
        public static ICommand ChangeSkinCommand { get; set; }

        /// <summary>
        /// 从PC导入资源
        /// </summary>
        public static ICommand ImportFromPCCommand { get; set; }

        /// <summary>
        /// 输入注册码
        /// </summary>
        public static ICommand EnterLicenseKeyCommand { get; set; }
    }
}
