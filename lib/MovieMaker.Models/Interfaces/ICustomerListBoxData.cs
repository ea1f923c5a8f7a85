namespace MovieMaker.Models.Interfaces
{
    /// <summary>
    /// DataContext of a CustomerListBox.
    /// </summary>
    public interface ICustomerListBoxData
    {
        ICategory CurrentSelected { get; }
    }
}
