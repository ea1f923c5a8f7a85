using System.Windows.Input;

namespace WelteTra
{
    /// <summary>
    /// 项目命令
    /// </summary>
    public static class ProjectCommands
    {
        /// <summary>
        ///  新建项目命令
        /// </summary>
        public static ICommand NewProjectCommand { get; set; }

        /// <summary>
        ///  打开项目命令
        /// </summary>
        public static ICommand OpenProjectCommand { get; set; }

        /// <summary>
        /// 保存项目命令
        /// </summary>
        public static ICommand SaveProjectCommand { get; set; }

        /// <summary>
        ///  另存为项目命令
        /// </summary>
        public static ICommand SaveProjectAsCommand { get; set; }
    }
}
