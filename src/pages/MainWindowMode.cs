namespace lorlatra.pages
{
    /// <summary>
    /// MainWindow 的 DataContext
    /// </summary>
    public class MainWindowMode
    {
    }
}
