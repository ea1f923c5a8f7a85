namespace MovieMaker.RegistModule.ITF
{
    /// <summary>
    /// The registration and free-version limit prompts.
    /// </summary>
    public interface ILimitRuleDialogService
    {
    }
}
