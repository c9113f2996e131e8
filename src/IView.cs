namespace proxy2
{
    /// <summary>
    /// ビューのインターフェース
    /// </summary>
    public interface IView
    {
    }
}
