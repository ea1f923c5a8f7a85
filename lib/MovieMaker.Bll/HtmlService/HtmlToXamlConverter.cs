namespace MovieMaker.HtmlService
{
    /// <summary>The caption editor's HTML-to-XAML conversion service, as registered with the app's services.</summary>
    public interface IHtmlToXamlConverter
    {
    }

    public class HtmlToXamlConverter : IHtmlToXamlConverter
    {
    }
}
