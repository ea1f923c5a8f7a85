namespace MovieMaker.Infrastructure.Interfaces
{
    /// <summary>
    /// Records user operations for the usage statistics and uploads crash files.
    /// </summary>
    public interface IUserOperateData
    {
        void GeneralOperate(string operation, string description, bool flag = true);

        void ClearCommandList();

        void UploadCrashFile();
    }
}
