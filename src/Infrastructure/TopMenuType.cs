/*
 * Kinds of top menu entries; None is the enum's default value.
 */
namespace WelteTra.Infrastructure
{
    public enum TopMenuType
    {
        None,
        Main,
        Statistics,
        Exit,
        LeftMenu,
        RightMenu,
        Builtin,
        Item,
        Item2,
        System,
        SubSystemMenu,
        SYSTEMMENU,
    }
}
